/*
 * Returns stamina to the owner when an effect they applied lands on a target. For EFFECT_ADD data
 * naming the owner with a non-null target that is not a mount, it recomputes the effect's value
 * from attack, target defense and level balance, then adds addValuePer of that value.
 */
using UnityEngine;

public class Buff46 : BattleBuffBase
{
    private float addValuePer = 0;

    private Hero owner;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }

    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        if (data.owner == owner && data.target != null)
        {
            if (data.isMount) return;
            float attack = data.attack;
            float[] defenseValue = data.target.defenseAddValue((DebuffEffectType)data.debuffType);
            // Example: attack 100, defense [0.2, 10] and balance 1 give 100*1.2+10 = 130, so
            // addValuePer 0.1 adds 13.
            float value = (attack * (1 + defenseValue[0]) + defenseValue[1])*data.target.heroAttr.GetHeroLevelBalanceParam(owner.heroAttr.HeroLevel);
            float addValue = addValuePer * value;
            owner.Stamina += addValue;
        }  
    }

    public override void initValues(float val)
    {
        addValuePer +=val*0.01f;
    }
}
