/*
 * Lowers hitValueAdd[0] by a percentage: initValues subtracts, so val 20 stores -0.2.
 */
using UnityEngine;

public class Buff3 : BattleBuffBase
{
    private float addValuePer;

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.hitValueAdd[0] += addValuePer;   
    }

    public override void initValues(float val)
    {
        addValuePer -= val*0.01f;
    }
}
