/*
 * Clamps the hit hero to the trap: it cannot steer or stand for duration seconds (ps[1], default
 * 2), and when a trap Transform is given (ps[2]), each physics step holds the hero at the trap's
 * x.
 */
using UnityEngine;

//章鱼5: 被夹子夹在陷阱 (ps[2]) 的位置 duration 秒
public class OctopusEffect5 : DebuffEffect
{
    Hero target;
    Transform trap;

    public override void init(params object[] ps)
    {
        base.init(new object[] { });

        float duration = ps.Length > 1 ? (float)ps[1] : 2f;
        // Without a trap, FixedUpdate does nothing, and the only thing stopping the hero is the
        // velocity reset below.
        trap = ps.Length > 2 ? (Transform)ps[2] : null;
        target = GetComponent<Hero>();
        target.Controllable = false;
        target.CanStand = false;
        target.cachedRigidBody2D.velocity = Vector2.zero;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "hit", false);
        Invoke("DestroyMe", duration);

        Hero attacker = ((AttackSt)ps[0]).owner;
        if (attacker != null)
        {
            attacker.BestUsePropAddEnergy((int)DebuffType);
        }

        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }
    }

    void FixedUpdate()
    {
        // Skips before init and after removal, so a released hero is no longer pinned.
        if (!isInited || removed || trap == null) return;
        Vector3 pos = target.cachedTransform.position;
        target.cachedTransform.position = new Vector3(trap.position.x, pos.y, pos.z);
        // Vertical speed is kept, so the hero can still fall or be pushed up while pinned.
        target.cachedRigidBody2D.velocity = new Vector2(0, target.cachedRigidBody2D.velocity.y);
    }

    protected override void onRemoveEffect()
    {
        if (!isInited) return;
        base.onRemoveEffect();
        target.CanStand = true;
        target.Controllable = true;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
    }

    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is OctopusEffect5)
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
