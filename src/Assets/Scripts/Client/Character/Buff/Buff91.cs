/*
 * Periodically hands the owner a prop. After the trigger starts, a Player or AI owner runs
 * trySetPropPre every time seconds. That method posts an active event for a Player and grants the
 * prop 5 seconds later. Subclasses change only propBaseId and buffId. PVE stages whose first task
 * is TaskStudy, and PVP reward type 5, are skipped.
 */
using UnityEngine;

public class Buff91 : BattleBuffBase 
{
	protected Hero owner;
	protected float time;
	
	protected virtual int propBaseId{
		get{return (int)PropBaseId.Missile;}
	}
	
	protected virtual int buffId{
		get{return 91;}
	}
	
	public override void addToHero(Hero hero)
	{
		owner = hero;
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
	}

	public override void initValues(float val)
	{
		time = val;
	}

	public void onPlayerTriggerStart()
	{
		//单机游戏《教学关》没有道具
		if(SparkSingleton<ClientBattleManager>.Instance.IsPVE)
		{
			int index = SparkSingleton<PVELevelConfig>.Instance.level;
			var types = RalbeTia.GameConfig.UserConfig.Instance.IsHardMode() ? RalbeTia.GameConfig.StageConfig.Instance[index].hardMode : RalbeTia.GameConfig.StageConfig.Instance[index].mainTask;
			if(types[0] == (int)PVETaskId.TaskStudy)
				return;
		}
		else if(PVPPrepareMenu.rewardPVPType == 5)
			return;
		
		if(owner is Player || owner is AI)
		{
			// Example: time 30 posts at 25 s, 55 s and so on, and grants at 30 s, 60 s and so on.
			InvokeRepeating("trySetPropPre",time - 5f,time);
		}
		
	}
	
	void trySetPropPre()
	{
		if(owner is Player)
		{
			BuffActiveData data;
			data.buffId = buffId;
			// Buff96's propBaseId is random on every read, so the value posted here could differ
			// from the one trySetProp later reads; for that buff, 0 is posted instead.
			if(buffId != 96)
				data.param = propBaseId;
			else
				data.param = 0;
			this.PostEvent(EvtType.OnBuffEffectActive,ClientBattleManager.Evt2String[EvtType.OnBuffEffectActive],data);
		}
		Invoke("trySetProp",5f);
	}
	
	void trySetProp()
	{
		int baseId = propBaseId;
		// 999 marks the unique prop, which trySetUniqueProp handles. Any other id has the owner's
		// battle prop level added; for example, base id plus level 2.
		if(baseId == 999)
			owner.trySetUniqueProp();//特殊道具直接另外处理
		else
		{
			int level = owner.heroAttr.GetBattlePropLevel(baseId);
			owner.trySetProp(baseId + level);
		}
	}
}
