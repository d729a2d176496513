/// <summary>
/// 撞人所眩晕（BOSS战）
/// </summary>
public class PushEffect5 : StunEffect
{
    public PushEffect5()
        : base()
    { }

    /// <summary>
    /// Skips StunEffect.init and repeats its steps with a 1.5 s default duration. It then credits
    /// the attacker, zooms the camera in, plays the hit sound and sets isInited itself.
    /// </summary>
    public override void init(params object[] ps)
    {
        float time = ps.Length > 1 ? (float)ps[1] : 1.5f;
        Invoke("DestroyMe", time);

        target = GetComponent<Hero>();

        StartCoroutine(playAnimation());

        Stun();

        Hero sender = ((AttackSt)ps[0]).owner;
        if (sender != null)
        {
            sender.BestUsePropAddEnergy((int)DebuffType);
        }

        CamZommIn();
        PlayHitSound(target);
        isInited = true;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Robot;
        }
    }
}
