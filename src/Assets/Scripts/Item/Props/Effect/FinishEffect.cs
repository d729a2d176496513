/*
 * Freezes a hero's control after finishing. It disables control, item use and pet mounting, pushes
 * the body right at 7 units per second, and sets an attached RunMotor's base and current power to
 * 9. Removal restores none of this. The effect applies alongside any other effect but stacks with
 * none.
 */
using UnityEngine;


/// <summary>
/// 通关以后效果。
/// </summary>
public class FinishEffect : PropEffect
{
    private Hero hero;
    public override void init(params object[] ps)
    {
        hero = this.GetComponent<Hero>();
        hero.Controllable = false;
        hero.CanUseItem = false;
        hero.CanMountPet = false;
        hero.cachedRigidBody2D.velocity = Vector3.right * 7;
        RunMotor runMotor = this.GetComponent<RunMotor>();
        if (runMotor != null)
        {
            runMotor.BasePower = runMotor.Power = 9f;
        }
    }

    protected override void onRemoveEffect()
    {

    }

    #region IPropEffect 成员

    public override PropEffectType EffectType
    {
        get { return PropEffectType.Buff; }
    }


    public override bool canApplyWith(PropEffect otherEffect)
    {
        return true;
    }

    public override bool canStackWith(PropEffect otherEffect)
    {
        return false;
    }

    #endregion
}
