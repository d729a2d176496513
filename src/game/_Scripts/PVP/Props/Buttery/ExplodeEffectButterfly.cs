/*
 * Butterfly variant of the missile explosion: it clears the player's missile aim, reports the hit
 * when this client owns the struck hero, starts the explode coroutine and applies a hit effect
 * that combines attack and slowdown.
 */
using UnityEngine;
using uLink;
 
public class ExplodeEffectButterfly : ExplodeEffect1
{
    protected override AudioManager.SoundType explodeSound
    {
        get
        {
            return base.explodeSound;
        }
    }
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
 
            string strEffectName = "ButterflyHitEffect";
            SpeedDownSt speedDwonSt;
            // The slow duration is adjusted by the hero's attributes for unique props; the slow
            // ratio passes through unchanged.
            speedDwonSt.duration = hero.heroAttr.GetPropDefenceByAddtion(SpeedDown.duration, PropType.Unique);
            speedDwonSt.ration = SpeedDown.ration;
            AttackSt attackSt = new AttackSt(StaAttackValue, attValueRation, track.missileOwner);
            hero.setPropEffect(strEffectName, new object[] { attackSt, speedDwonSt });
            PlaySound(hero);
        }
 
 
 
    }
}
