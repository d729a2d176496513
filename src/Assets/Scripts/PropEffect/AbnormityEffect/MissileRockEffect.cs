/// <summary>
/// 导弹效果
/// </summary>
public class MissileRockEffect : DebuffEffect
{
    public MissileRockEffect()
        : base()
    { }

    /// <summary>
    /// Runs the base setup with the same arguments, then schedules DestroyMe half a second later,
    /// so the effect is a brief, fixed-length hit.
    /// </summary>
    public override void init(params object[] ps)
    {
        base.init(ps);
        Invoke("DestroyMe", 0.5f);
    }

    protected override void onRemoveEffect()
    {
        base.onRemoveEffect();
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.None;
        }
    }
}
