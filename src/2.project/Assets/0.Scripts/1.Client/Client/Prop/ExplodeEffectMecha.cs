/*
 * A missile hit that skips the reflect check and the hit event and applies MissileMechaHitEffect
 * for a fixed 1.5 seconds with a zero attack, ignoring the configured attack values; the
 * explosion, sound and destruction come from ExplodeEffect1.
 */
using UnityEngine;

public class ExplodeEffectMecha : ExplodeEffect1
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
            string hitEffect = "MissileMechaHitEffect";
            AttackSt attack = new AttackSt(0, 0, track.missileOwner);
            hero.setPropEffect(hitEffect, attack, 1.5f);

            PlaySound(hero);
        }
    }
}
