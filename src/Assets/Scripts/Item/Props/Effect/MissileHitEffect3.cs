/*
 * Missile hit that briefly hides the target. init reads the duration from ps[1] and keeps the
 * ExplodeEffect3 from ps[2]. It schedules DestroyMe, takes away all controls, stops and hides the
 * hero, and rewards the owner like the other missile hits. Removal restores controls and the view,
 * then lets the explode component destroy itself.
 */
using UnityEngine;

/// <summary>
/// 导弹击中效果3 利刃
/// </summary>
public class MissileHitEffect3 : DebuffEffect
{
    Hero target;
    float duration;
    ExplodeEffect3 explodeCom;
    private bool isBestUseMissile;
    public override void init(params object[] ps)
    {
        base.init();
        duration = (float)ps[1];
        // Example: -1 becomes 0.5, while 0 stays 0 and ends the effect immediately.
        duration = duration < 0 ? 0.5f : duration;
        explodeCom = (ExplodeEffect3)ps[2];
        Invoke("DestroyMe", duration);
        target = this.GetComponent<Hero>();
        target.CanGrab = false;
        target.CanStand = false;
        target.Controllable = false;
        target.CanUseItem = false;
        target.cachedRigidBody2D.velocity = Vector3.zero;
        // The hero's view stays hidden until onRemoveEffect shows it again.
        target.ShowHeroView(false);
        Hero ower = ((AttackSt)ps[0]).owner;
        if (ower != null && isBestUseMissile)
        {
            ower.BestUsePropAddEnergy((int)DebuffType);
        }
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }
    }

    protected override void onRemoveEffect()
    {
        if (!isInited) return;
        base.onRemoveEffect();
        target.CanGrab = true;
        target.CanStand = true;
        target.Controllable = true;
        target.CanUseItem = true;//只有能站立的时候才能拿，不拿的话会导致不能进行道具交换
        target.ShowHeroView(true);
        if (explodeCom != null)
        {
            // Started on explodeCom itself, so the coroutine belongs to that component rather than
            // to this effect.
            explodeCom.StartCoroutine(explodeCom.DelayDestroy(0f));
        }
    }

    public override bool canStackWith(PropEffect otherEffect)
    {
        // Sets the flag init reads to reward the owner.
        if (otherEffect is SpeedUpEffect1)
        {
            isBestUseMissile = true;
        }
        return base.canStackWith(otherEffect);
    }

    /// <summary>
    /// 导弹击中效果
    /// </summary>
    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.Missile; }
    }
}
