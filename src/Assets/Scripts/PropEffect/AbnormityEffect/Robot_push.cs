/*
 * Adds a robot-hit reaction on top of the stumble from StumbleEffect. After the base locks control
 * and schedules removal, it sets a surprised face, spawns a hit effect on clients, credits the
 * attacker with energy and plays a hit sound for a Player target. Removal also destroys the
 * spawned effect.
 */
using UnityEngine;

/// <summary>
/// 机器人的球状武器像人身上推动的效果
/// </summary>
public class PushEffect1 : StumbleEffect
{
    private GameObject effect;
    private string effectName = "Client/Props/PropEffect/robotAttackEffect";

    public PushEffect1()
        : base()
    { }

    public override void init(params object[] ps)
    {
        base.init(ps);

        //脸部效果通知
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }

        //生成受击特效
        if (!SparkNetwork.isServer)
        {
            effect = Resources.Load<GameObject>(effectName).Clone();
            effect.SetPosition(target.cachedTransform.position);
        }

        // ps[0] must be an AttackSt; its owner, when present, is credited with energy keyed by the
        // Robot debuff type.
        Hero sender = ((AttackSt)ps[0]).owner;
        if (sender != null)
        {
            sender.BestUsePropAddEnergy((int)DebuffType);
        }

        //播放击中音效
        if (target is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.hit);
        }
    }

    protected override void onRemoveEffect()
    {
        base.onRemoveEffect();
        Destroy(effect);
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Robot;
        }
    }
}
