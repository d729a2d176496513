/*
 * Drops a trap at the prop's position that carries a slow-down and attack values taken from the
 * owner's attributes. useProp computes the values, writes them into a stream on the server or in
 * PvP, and instantiates the trap. The server clones the server prefab locally and broadcasts the
 * client prefab, while a client instantiates through prefabInstantiate and shows the owner's happy
 * face, drop sound and log. The Octopus1 component on the created object then receives the owner
 * and values directly.
 */
using UnityEngine;
using Spark;

public class propOctopus1 : PropBase
{
	public const string EVENT_USE_OCTOPUS = "onPlayerUseOctopus";
	protected SpeedDownSt 	speedDown;
	/// <summary>
	/// Only subclass calculations set this; the base calculation leaves it at its current value,
	/// zero before any assignment.
	/// </summary>
	protected float 		attackValue;
	protected string 		prefabPath = "Client/Props/trap1";
	protected string 		serverPrefab = "Server/Props/trap1";
	
	public float StaAttackValue
	{
		get{
            return owner.heroAttr.OctopusAttackValue;
		}
	}

	public override void useProp ()
	{		
		base.useProp ();
		if (owner == Player.Instance)
			this.PostEvent(EVENT_USE_OCTOPUS, EVENT_USE_OCTOPUS, null);
		CalcAttackValue();
		uLink.BitStream bitstream = null;
		// PvE clients skip the stream and pass null.
		if (SparkNetwork.isServer ||! ClientBattleManager.Instance.IsPVE)
		{
			 // Readers must take attack, duration, ration, StaAttackValue and owner ID in this
			 // order.
			 bitstream = new uLink.BitStream(true);
			 bitstream.Write<float>(attackValue);
			 bitstream.Write<float>(speedDown.duration);
			 bitstream.Write<float>(speedDown.ration);
			 bitstream.Write<float>(StaAttackValue);
             bitstream.Write<uLink.NetworkViewID>(owner.networkView.viewID);
		}

		GameObject go;
		if (SparkNetwork.isServer)
		{
			go = Resources.Load<GameObject>(serverPrefab).Clone(this.cachedTransform.position, Quaternion.identity);
			owner.battleManager.serverBattleManger.ServerInstantiatePrefab(prefabPath, this.cachedTransform.position, owner.networkView.viewID, PrefabType.Octopus1, bitstream);
		} 
		else 
		{
			go = RMDEMO_Client.Instance.prefabInstantiate(prefabPath, serverPrefab, 
				this.cachedTransform.position, owner.networkView.viewID, null, PrefabType.Octopus1, bitstream);
			if (owner.faceManager != null)
				owner.faceManager.SetHeroFace(HeroFaceManager.FaceType.Happy);

			if (owner is Player)
			{
				AudioManager.Instance.PlaySound(AudioManager.SoundType.drop);
			}
			SparkLog.Log(owner + " use " + this + ",speed down duration=" + speedDown.duration + " ration=" + speedDown.ration + " StaAttackValue = " + StaAttackValue);
		}
		
		// Configured in both branches, so the local object holds the values even without the
		// stream.
		Octopus1 octo = go.GetComponent<Octopus1>();   
		octo.owner = owner;
		octo.speedDown = speedDown;
		octo.attackValue = attackValue;
		octo.StaAttackValue = StaAttackValue;
	}
	
	/// <summary>
	/// Fills speedDown only: duration scales element 1 and ration reads arry1[0].
	/// </summary>
	protected virtual void CalcAttackValue()
	{
		double[] attackArray = new double[7];
		double[] arry1 = new double[7];
        owner.heroAttr.GetOctopusAttackValue(ref attackArray, ref arry1);
		speedDown.duration = owner.heroAttr.GetPropAttackByAddtion((float)attackArray[1],propType);
		speedDown.ration = (float)arry1[0];
	}

	public override PropType propType 
    {
		get
		{
			return PropType.Octopus;
		}
	}
}
