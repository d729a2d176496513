/*
 * Knocks the hit hero upward and keeps it out of control until it lands again, or for at most
 * MAX_DURATION seconds; onRemoveEffect gives control back and returns it to the run animation.
 */
using UnityEngine;

//章鱼3: 被章鱼拍飞 (力度 ps[1]), 落地后结束. ps[0] 是 AttackSt, 宠物技能直接给施放者 (MonkekThrow)
public class OctopusEffect3 : DebuffEffect
{
    private const float MAX_DURATION = 3f;

    protected Hero target;
    protected bool startCheckGround = false;

    public override void init(params object[] ps)
    {
        base.init(new object[] { });

        // With no ps[1] the force is 0, which stops vertical motion instead of launching the hero.
        float force = ps.Length > 1 ? (float)ps[1] : 0f;
        target = GetComponent<Hero>();
        target.Controllable = false;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "RocketHit", false);
        AddForce(force);
        Invoke("DestroyMe", MAX_DURATION);

        // Energy is granted only when ps[0] is an AttackSt with an owner; a caster passed directly
        // gets no reward.
        if (ps.Length > 0 && ps[0] is AttackSt)
        {
            Hero attacker = ((AttackSt)ps[0]).owner;
            if (attacker != null)
            {
                attacker.BestUsePropAddEnergy((int)DebuffType);
            }
        }

        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }
    }

    //向上拍飞
    public virtual void AddForce(float getForce)
    {
        Vector2 velocity = target.cachedRigidBody2D.velocity;
        // Horizontal speed is kept, so the hero still drifts while airborne; subclasses override
        // this to change the launch.
        target.cachedRigidBody2D.velocity = new Vector2(velocity.x, getForce);
    }

    //离开地面以后才检查落地
    void OnOffGround()
    {
        startCheckGround = true;
    }

    protected virtual void OnStepGround()
    {
        // A landing reported before the hero has left the ground is ignored, so a hit on a
        // standing hero does not end at once; the MAX_DURATION timer still ends it.
        if (!startCheckGround) { return; }

        DestroyMe();
    }

    protected override void onRemoveEffect()
    {
        if (!isInited) return;
        base.onRemoveEffect();
        target.Controllable = true;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
    }

    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is OctopusEffect3)
        {
            return false;
        }
        return true;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Octopus;
        }
    }
}
