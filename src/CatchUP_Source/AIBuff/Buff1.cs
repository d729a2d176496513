/*
 * Converts its init value from percent (20 becomes 0.2) and adds it to the hero's hitValueAdd[0]
 * when attached.
 */
using UnityEngine;

public class Buff1 : BattleBuffBase 
{
    float addValuePer = 0;

    public override void addToHero(Hero hero)
    {
        hero.heroAttr.hitValueAdd[0] += addValuePer;
    }

    public override void initValues(float val)
    {
        addValuePer += val * 0.01f;
    }
}
