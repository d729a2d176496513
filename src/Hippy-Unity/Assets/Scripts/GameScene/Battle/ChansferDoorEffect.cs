/*
 * Moves a hero to the Vector2 in ps[0] after ps[1] seconds, or 0 if that parameter is missing.
 * init disables control, items and pets and hides the hero through StartTransfer. When DestroyMe
 * fires, onRemoveEffect places the hero through EndTransfer and re-enables the flags. Subclasses
 * can override StartTransfer and EndTransfer to change how the hero leaves and arrives.
 */
using UnityEngine;

/// <summary>
/// 传送: 角色消失 time 秒后出现在目标点, 传送中不可操作、不受攻击 (也不会被击倒)。参数: 目标点, 时间。
/// </summary>
public class ChansferDoorEffect : HitLessEffect
{
    protected Hero owner;
    protected Vector2 targetPos;
    protected float moveTime;

    public override void init(params object[] ps)
    {
        owner = GetComponent<Hero>();
        targetPos = (Vector2)ps[0];
        moveTime = ps.Length > 1 ? (float)ps[1] : 0f;

        owner.Controllable = false;
        owner.CanUseItem = false;
        owner.CanMountPet = false;
        StartTransfer();

        Invoke("DestroyMe", moveTime);
    }

    protected virtual void StartTransfer()
    {
        owner.HideView();
    }

    protected virtual void EndTransfer()
    {
        // Keeps the hero's current z so that only x and y move to the target.
        owner.cachedTransform.position = new Vector3(targetPos.x, targetPos.y, owner.cachedTransform.position.z);
        owner.ShowView();
    }

    protected override void onRemoveEffect()
    {
        if (owner == null)
        {
            return;
        }
        EndTransfer();
        owner.Controllable = true;
        owner.CanUseItem = true;
        owner.CanMountPet = true;
    }

    public override PropEffectType EffectType
    {
        get
        {
            return PropEffectType.Buff;
        }
    }
}
