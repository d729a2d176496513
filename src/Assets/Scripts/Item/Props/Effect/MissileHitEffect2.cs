/*
 * Missile stun that floats the target up, holds it, then hands over to a slowdown. init reads the
 * duration from ps[1], the SpeedDownSt from ps[2] and the owner from the AttackSt in ps[0]. It
 * gives the owner energy when isBestUseMissile is set. DurationEffect spawns the stun prefab,
 * takes away grab, stand, control and item use, and removes gravity with a gentle upward velocity.
 * After the duration it restores all of these, applies SlowDownEffect with the SpeedDownSt values
 * and calls DestroyMe. onRemoveEffect repeats the restore steps.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 导弹击中眩晕效果
/// </summary>
public class MissileHitEffect2 : DebuffEffect
{
    float duration;
    SpeedDownSt speedDown;
    Hero target;
    GameObject force;
    private bool isBestUseMissile;
    /// <summary>
    /// -1 means no server prefab was created. DestroyForce relies on it.
    /// </summary>
    int forceId = -1;
    public override void init(params object[] ps)
    {
        base.init();
        duration = (float)ps[1];
        speedDown = (SpeedDownSt)ps[2];
        target = this.GetComponent<Hero>();
        StartCoroutine(DurationEffect());
        Hero ower = ((AttackSt)ps[0]).owner;
        // Reads the flag set in canStackWith, so energy is awarded only when that check saw a
        // SpeedUpEffect1 before init.
        if (ower != null && isBestUseMissile)
        {
            // Passes the Missile debuff type as an int.
            ower.BestUsePropAddEnergy((int)DebuffType);
        }
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }
    }

    IEnumerator DurationEffect()
    {
        Vector3 pos = new Vector3(0, 0, 0);
        Transform stunHolder = this.GetComponent<Hero>().currentView.ShieldHolder;
        string prefab = "Client/Props/PropEffect/MissileEffect2";
        if (SparkNetwork.isServer)
        {
            forceId = target.battleManager.serverBattleManger.ServerInstantiatePrefab(prefab, pos, networkView.viewID, 1);
        }
        else
        {
            force = RMDEMO_Client.Instance.prefabInstantiate(prefab, string.Empty, pos, networkView.viewID, stunHolder, 1);
        }
        target.CanGrab = false;
        target.CanStand = false;
        target.Controllable = false;
        target.CanUseItem = false;
        target.cachedRigidBody2D.velocity = Vector3.zero;
        // With gravity at zero, the body rises at 2 units per second. For a 1.5-second duration
        // that is about 3 units, before other forces.
        target.cachedRigidBody2D.gravityScale = 0;
        target.cachedRigidBody2D.velocity = Vector2.up * 2;
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "Restrict");
        yield return new WaitForSeconds(duration);
        DestroyForce();
        // Puts back the hero's own gravity scale rather than a fixed value.
        target.cachedRigidBody2D.gravityScale = target.InitGravityScale;
        target.CanGrab = true;
        target.CanStand = true;
        target.Controllable = true;
        target.CanUseItem = true;//只有能站立的时候才能拿，不拿的话会导致不能进行道具交换
        // The slowdown starts only after the stun ends, using the duration and ration from ps[2].
        target.setPropEffect("SlowDownEffect", speedDown.duration, speedDown.ration);
        DestroyMe();
    }

    void DestroyForce()
    {
        if (force != null)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(force);

        }
        if (forceId != -1)
        {
            target.battleManager.serverBattleManger.serverDestroyGO(forceId);
        }
    }

    protected override void onRemoveEffect()
    {
        // Skips cleanup when init never ran, because target would be null.
        if (!isInited) return;
        base.onRemoveEffect();
        DestroyForce();
        target.cachedRigidBody2D.gravityScale = target.InitGravityScale;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run");
        // Also re-enables all four control flags, so removal before the timer ends leaves the hero
        // usable.
        target.HeroGetUp();
        target.CanUseItem = true;
        target.CanGrab = true;
        target.CanStand = true;
        target.Controllable = true;
    }

    public override bool canStackWith(PropEffect otherEffect)
    {
        // Besides answering the stack check, records that the hit landed while a SpeedUpEffect1
        // was active, for the energy reward in init.
        if (otherEffect is SpeedUpEffect1)
        {
            isBestUseMissile = true;
        }
        return base.canStackWith(otherEffect);
    }

    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.Missile; }
    }
}
