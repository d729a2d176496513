/*
 * Short Missile-type debuff that ends itself after half a second. Its removal only runs the base
 * removal. Its Missile type is one of the kinds MagnetEffect1.canApplyWith returns false for.
 */
using UnityEngine;

/// <summary>
/// 防护罩抵挡后的效果。
/// </summary>
public class Missile4SKillHitEffect : DebuffEffect
{
    public override void init(params object[] ps)
    {
        base.init();
        Invoke("DestroyMe", 0.5f);
    }
    #region IPropEffect 成员
    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.Missile; }
    }
    protected override void onRemoveEffect()
    {
        base.onRemoveEffect();
    }
    #endregion
}
