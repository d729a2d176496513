/*
 * Moves the owner to targetPos over moveTime with gravity off: StartTransfer records the start and
 * sets a matching velocity, FixedUpdate pins the position to the straight line by elapsed time,
 * and EndTransfer snaps to the target and restores gravity and standing.
 */
using UnityEngine;

/// <summary>
/// 黑人追踪 (EscapeBlackMan.Track, TrigForSuperTrack): time 秒里直线飞到目标点 (不受重力), 途中不受攻击。参数: 目标点, 时间。
/// </summary>
public class ChansferMoveEffect : ChansferDoorEffect
{
    private Vector2 startPos;
    private float startTime;

    protected override void StartTransfer()
    {
        startPos = owner.cachedTransform.position;
        startTime = Time.time;
        owner.CanStand = false;
        owner.cachedRigidBody2D.gravityScale = 0;
        // Distance over time: from (0,0) to (6,3) in 3 s gives (2,1) per second; a moveTime of
        // zero or less gives no velocity.
        owner.cachedRigidBody2D.velocity = moveTime > 0 ? (targetPos - startPos) / moveTime : Vector2.zero;
    }

    void FixedUpdate()
    {
        if (owner == null || removed || moveTime <= 0)
        {
            return;
        }
        // Lerp clamps its fraction to 1, so once moveTime has passed the owner stays at targetPos
        // until EndTransfer.
        Vector2 pos = Vector2.Lerp(startPos, targetPos, (Time.time - startTime) / moveTime);
        owner.cachedTransform.position = new Vector3(pos.x, pos.y, owner.cachedTransform.position.z);
    }

    protected override void EndTransfer()
    {
        owner.cachedTransform.position = new Vector3(targetPos.x, targetPos.y, owner.cachedTransform.position.z);
        owner.cachedRigidBody2D.velocity = Vector2.zero;
        owner.cachedRigidBody2D.gravityScale = owner.InitGravityScale;
        owner.CanStand = true;
    }
}
