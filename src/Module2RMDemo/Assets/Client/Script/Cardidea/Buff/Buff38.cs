/*
 * Adds a percentage to EnergyAddRation when attached. At each trigger start it posts
 * OnBuffEffectInit with argument 6, but only when the owner is a Player.
 */
using UnityEngine;

public class Buff38 : BattleBuffBase
{
    private float addValuePer = 0;

    private Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
        // Uses addValuePer as it stands at attach time, so initValues must run first.
        hero.heroAttr.EnergyAddRation += addValuePer;
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }

    public override void initValues(float val)
    {
        addValuePer += val*0.01f;
    }

    public void onPlayerTriggerStart()
    {
        if (owner is Player) { 
            this.PostEvent(EvtType.OnBuffEffectInit, ClientBattleManager.Evt2String[EvtType.OnBuffEffectInit],6);
        }

    }

}
