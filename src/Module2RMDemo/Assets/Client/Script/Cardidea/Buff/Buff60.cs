/*
 * After trigger start, applies a ShieldEffectBreak prop effect with argument 5.0 to the owner
 * every addTime seconds. For a Player owner it also posts OnBuffEffectActive carrying buff id 60
 * and the same 5.0.
 */
using UnityEngine;

public class Buff60 : BattleBuffBase
{
    private float addTime = 0;

    private Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }

    public override void initValues(float val)
    {
        addTime = val;
    }

    public void onPlayerTriggerStart()
    {
        // A zero or negative addTime leaves the repeating shield unscheduled.
        if (addTime > 0)
        {
            InvokeRepeating("AutoUseShiled", addTime, addTime);
        }
    }


    private void AutoUseShiled()
    {
        owner.setPropEffect("ShieldEffectBreak", new object[]{ 5.0f });

        if (owner is Player)
        {
            BuffActiveData buffData = new BuffActiveData();
            buffData.buffId = 60;
            buffData.param = 5.0f;
            this.PostEvent(EvtType.OnBuffEffectActive, ClientBattleManager.Evt2String[EvtType.OnBuffEffectActive], buffData);
        }
    }
}
