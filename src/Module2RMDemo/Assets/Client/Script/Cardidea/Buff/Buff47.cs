/*
 * Adds a flat amount of stamina to the owner for each EFFECT_ADD event whose data names the owner,
 * whatever the target or mount flag.
 */
using UnityEngine;

public class Buff47 : BattleBuffBase
{
    private float addValueAbs = 0;

    private Hero owner;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }

    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        if (data.owner == owner)
        {
            owner.Stamina += addValueAbs;
        }
    }

    public override void initValues(float val)
    {
        addValueAbs += val;
    }
}
