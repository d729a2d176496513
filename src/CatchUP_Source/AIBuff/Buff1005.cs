/*
 * Listens for effects added to any hero and, when one targets its owner with isDie set, sets the
 * owner's prop to 1060 plus its current battle-prop level for 1060, so level 2 gives prop 1062.
 */
using UnityEngine;

public class Buff1005 : BattleBuffBase
{
    protected Hero owner;
    protected float addValue;

    public override void addToHero(Hero hero)
    {
        owner = hero;

        SparkNotification.Instance.AddListener(this,Hero.EFFECT_ADD);
    }

    public override void initValues(float val)
    {
        addValue = 0;
    }

    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData debuff = (DebuffEffectData)e.arg;
        if(debuff.owner == owner && debuff.isDie)
        {
            int level = owner.heroAttr.GetBattlePropLevel(1060);
            owner.trySetProp(1060 + level);
        }
    }
}
