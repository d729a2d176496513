/*
 * Magnet hit followed by a slowdown. init does not call the base init, so there is no black-man
 * check and no one-second DestroyMe. It reads the SpeedDownSt from ps[2] and scales both the force
 * and the slowdown time by the magnet defence, then pulls, animates, logs, plays the hit sound and
 * zooms. DurationEffect waits one second, then scales max speed and current velocity by 1 -
 * ration, keeps that for the scaled duration and calls DestroyMe. onRemoveEffect undoes the
 * slowdown only if it started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 磁铁带减速
/// </summary>
public class MagnetEffect3 : MagnetEffect1
{
    SpeedDownSt speedDown;
    private bool speedChanged;
    public override void init(params object[] ps)
    {
        float force = (float)ps[1];
        speedDown = (SpeedDownSt)ps[2];
        target = this.GetComponent<Hero>();
        force = target.heroAttr.GetPropDefenceByAddtion(force, PropType.Magnet);
        // The slowdown time is scaled by the same magnet defence rule as the force.
        float duration = target.heroAttr.GetPropDefenceByAddtion(speedDown.duration, PropType.Magnet); //对防御属性的减速效果的时间乘以一个倍率


        AddForce(force);

        PlayAnim(force);
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }
        Spark.SparkLog.Log(target + " attacked by magnet,force=" + force + ",speedDown duration=" + duration);
        PlayHitSound(target);
        CamZommIn();
        StartCoroutine(DurationEffect(duration));
    }

    IEnumerator DurationEffect(float duration)
    {
        yield return new WaitForSeconds(1);
        // Example: a ration of 0.3 leaves 0.7 of max speed and of the current velocity.
        target.changeMaxSpeed(1 - speedDown.ration);//用setmax影响rungotion就不用setvelocity
        target.cachedRigidBody2D.velocity = target.cachedRigidBody2D.velocity * (1 - speedDown.ration);//网络同步速度
        // Marks that the speed was changed, so removal knows there is something to undo.
        speedChanged = true;
        if (target.effectManger != null)
        {
            target.effectManger.PlaySpeedDown();
        }

        target.animationBroadcaster.SetAnimationBool("ViewHolder", target.playerAnimator, "isRunSlow", true);
        yield return new WaitForSeconds(duration);


        DestroyMe();

    }

    protected override void onRemoveEffect()
    {
        base.onRemoveEffect();
        // If the effect is removed within the first second, the slowdown never started and nothing
        // is restored.
        if (speedChanged)
        {
            target.restoreMaxSpeed(1 - speedDown.ration);
            if (target.effectManger != null)
            {
                target.effectManger.StopSpeedDown();
            }
            target.animationBroadcaster.SetAnimationBool("ViewHolder", target.playerAnimator, "isRunSlow", false);
        }
    }

}
