/*
 * Takes a caught runner out of play. init ignores its parameters, turns off control, items, pets,
 * grabbing and standing, stops the body and hides the hero. Nothing is scheduled and
 * onRemoveEffect restores nothing, so the hero stays hidden and stopped even after the effect is
 * removed.
 */
using UnityEngine;

/// <summary>
/// 跑者被黑人抓住 (EscapeBlackMan.HeroCatched): 停下并消失, 不能再操作, 直到比赛结束。
/// </summary>
public class CatchedByBlackManEffect : PropEffect
{
    private Hero owner;

    public override void init(params object[] ps)
    {
        owner = GetComponent<Hero>();

        owner.Controllable = false;
        owner.CanUseItem = false;
        owner.CanMountPet = false;
        owner.CanGrab = false;
        owner.CanStand = false;
        owner.cachedRigidBody2D.velocity = Vector2.zero;
        owner.HideView();
    }

    protected override void onRemoveEffect()
    {
    }

    //不是道具攻击, 护盾不算抵挡
    public override PropEffectType EffectType
    {
        get
        {
            return PropEffectType.Buff;
        }
    }

    //被抓住总能加上
    public override bool canApplyWith(PropEffect otherEffect)
    {
        return true;
    }

    //被抓住以后别的效果都没有了
    public override bool canStackWith(PropEffect otherEffect)
    {
        return false;
    }
}
