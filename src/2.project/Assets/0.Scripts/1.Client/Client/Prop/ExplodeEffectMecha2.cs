/*
 * A slowing missile built on ExplodeEffect2 that skips the reflect and the hit event. It applies
 * MissileMechaHitEffect2 for a fixed 1 second with a zero attack, plus a hard-coded slow of ratio
 * 0.25 lasting 2 instead of the inspector SpeedDown. The explosion is ExplodeEffect2's half-second
 * one, and base.PlaySound resolves to ExplodeEffect1's.
 */
using UnityEngine;

public class ExplodeEffectMecha2 : ExplodeEffect2
{
    protected override void explodeEffect(Hero hero)
    {
        Player target = track.missileTarget as Player;
        if (target != null)
        {
            target.RemoveMissileAim();
        }
        if (hero != null && hero.networkView.isOwner)
        {
            track.TargetHit();
        }

        StartCoroutine(explode());

        if (hero != null)
        {
            string hitEffect = "MissileMechaHitEffect2";
            SpeedDownSt speedDown = new SpeedDownSt();
            speedDown.duration = 2;
            speedDown.ration = 0.25f;
            AttackSt attack = new AttackSt(0, 0, track.missileOwner);
            hero.setPropEffect(hitEffect, attack, 1f, speedDown);

            base.PlaySound(hero);
        }
    }
}
