/*
 * On attach, raises the owner's critical[0] by 0.1 and critical[1] by 0.5; initValues ignores its
 * argument and keeps the first at 0.1.
 */
using UnityEngine;

public class Buff1004 : BattleBuffBase
{
    protected Hero owner;
    protected float addValuePer1 = 0.1f;
    protected float addValuePer2 = 0.5f;

    public override void addToHero(Hero hero)
    {
        owner = hero;   
        owner.heroAttr.critical[0] += addValuePer1;
        owner.heroAttr.critical[1] += addValuePer2;
    }

    public override void initValues(float val)
    {
        addValuePer1 = 0.1f;
    }
}
