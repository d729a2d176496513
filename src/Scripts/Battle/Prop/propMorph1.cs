/*
 * Turns opposing heroes into sheep for a computed duration; subclasses only change the hit effect
 * name. useProp shows the overhead trigger on clients, computes speedDown, takes morphHeros when
 * set or else all heroes, drops friends and posts EVENT_CAST_MORPH. The server calls sheeped on AI
 * heroes and sends castSheeped RPCs to the others. A PvE client calls sheeped on each hero, while
 * a PvP client sends a single castSheep RPC through this prop's networkView with no hero list.
 */
using UnityEngine;
using System.Collections.Generic;
using Spark;

public class propMorph1 : PropBase
{
	public SpeedDownSt 	speedDown;
	/// <summary>
	/// Optional fixed target set; when null or empty, all heroes from the battle manager are used.
	/// </summary>
	public Hero[]		morphHeros;

	public static string EVENT_CAST_MORPH = "onCastMorph";

	protected string	heroHitEffect	= "MorphEffect1";
	
	public float StaAttackValue
	{
		get{
            return owner.heroAttr.MorphAttackValue;
		}
	}

	public override void useProp( )
	{

        base.useProp();

		List<Hero> heros;
		//网络同步炫耀动作
		string trigPath = "Client/Props/Morph/SheepTrig";
		if (!SparkNetwork.isServer)
		{
			owner.StartCoroutine(owner.TrigOverHead(trigPath));
		}

		
		//攻击值计算，并存储值
		CalcAttackValue();
		
        if (morphHeros != null && morphHeros.Length != 0)
            heros = new List<Hero>(morphHeros);
        else if (SparkNetwork.isServer)
            heros = new List<Hero>(owner.battleManager.Heros);
        else
            heros = new List<Hero>(ClientBattleManager.Instance.Heros);
		
		heros = owner.RemoveFriends(heros);
		this.PostEvent(EVENT_CAST_MORPH,EVENT_CAST_MORPH, null);
		if (SparkNetwork.isServer)
		{
			for (int i = 0; i < heros.Count; i++)
			{
				if (heros[i] is AI)
				{
					heros[i].sheeped(speedDown.duration, heroHitEffect, speedDown.ration, StaAttackValue, owner);
				}
				else
				{
					SparkNetworkView.serverCallRPC(heros[i].networkView, "castSheeped", uLink.RPCMode.All, speedDown.duration, heroHitEffect, speedDown.ration, StaAttackValue, owner.networkView.viewID);
				}
			}
		} 
		else
		{
			if (ClientBattleManager.Instance.IsPVE)
			{
				foreach (Hero hero in heros)
				{
					hero.sheeped(speedDown.duration, heroHitEffect, speedDown.ration, StaAttackValue, owner);
				}
			}
			else
			{
				SparkNetworkView.clientCallRPC(networkView, "castSheep", speedDown.duration, heroHitEffect, speedDown.ration, StaAttackValue, owner.networkView.viewID);
			}
		}
		
		// Camera, face and sound run when any non-friendly hero was found, whichever branch
		// applied the effect.
		if(heros!= null && heros.Count > 0)
		{
			if(owner is Player){
				MiniCameraManager.Instance.requsetExceptEnemys(heros);
			}

			if (owner.faceManager != null)
				owner.faceManager.SetHeroFace(HeroFaceManager.FaceType.Laugh);

			if (owner is Player)
			{
				AudioManager.Instance.PlaySound(AudioManager.SoundType.magic);
			}
		}
		
		SparkLog.Log(owner + " morph attack duration=" + speedDown.duration + ", ration = " + speedDown.ration +
			"sta attack value=" + StaAttackValue);
	}

	protected virtual void CalcAttackValue()
	{
		double[] attackArray = new double[7];
		double[] arry1 = new double[7];
        owner.heroAttr.GetMorphAttackValue(ref attackArray, ref arry1);
		// Duration scales element 1 of the filled array; ration reads arry1[0], so arry1 is
		// allocated.
		speedDown.duration = owner.heroAttr.GetPropAttackByAddtion((float)attackArray[1],propType);
		speedDown.ration = (float)arry1[0];
	}
	
	public override PropType propType {
		get{
			return PropType.Morph;
		}
	}
}
