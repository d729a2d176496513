/*
 * Rock missile explosion: after the shared aim clearing and hit reporting, it applies a rock
 * effect carrying only the attack. It then stops the missile, shows its effect and destroys it 0.3
 * s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uLink;
 
public class ExplodeEffectRockMissile : ExplodeEffect1
{
    public GameObject ExplodeEffect;
 
    protected override void explodeEffect(Hero hero)
    {
        if (track.missileTarget is Player)
        {
            (track.missileTarget as Player).RemoveMissileAim();
        }
        if (hero != null && hero.networkView.isOwner)
        {
            track.TargetHit();
        }
        StartCoroutine(explode());
 
        if (hero != null)
        {
            AttackSt attackSt = new AttackSt(StaAttackValue, attValueRation, track.missileOwner);
            hero.setPropEffect("MissileRockEffect", new object[] { attackSt });
        }
    }
 
    IEnumerator explode()
    {
        // Stopping the body keeps the explosion effect at the impact point.
        cachedRigidBody2D.velocity = Vector3.zero;
 
        if (ExplodeEffect != null)
        {
            ExplodeEffect.SetActive(true);
        }
        yield return new WaitForSeconds(0.3f);
        DestroyMissile();
 
    }
}
