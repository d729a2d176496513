/// <summary>
/// 追踪飞弹，使角色摔倒
/// </summary>
public class PushEffect4 : MissileHitEffect5
{
    public PushEffect4()
        : base()
    {
    }

    public override void init(params object[] ps)
    {
        base.init(ps);

        // After the base setup, credits the owner of the AttackSt in ps[0] with energy; ps[0] must
        // be an AttackSt.
        Hero sender = ((AttackSt)ps[0]).owner;
        if (sender != null)
        {
            sender.BestUsePropAddEnergy((int)DebuffType);
        }
    }

    /// <summary>
    /// Refuses stacking with every other effect, whatever its type.
    /// </summary>
    public override bool canStackWith(PropEffect otherEffect)
    {
        return false;
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.Robot;
        }
    }
}
