/*
 * Unique debuff with MissileHitEffect5's behaviour, registered under its own name in
 * PropEffect.Effect2Comp.
 */
using UnityEngine;

public class HitBySnowBallQueenEffect : MissileHitEffect5
{
    public override void init(params object[] ps)
    {
        base.init(ps);
        Hero owner = ((AttackSt)ps[0]).owner;
    }

    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.Unique; }
    }

}
