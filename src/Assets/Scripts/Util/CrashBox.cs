/*
 * Breakable item box: the first hit by a BreakCrashBox that has an owner marks it crashed and
 * posts BOX_CRASH. It then disables its collider, plays "break" and is destroyed after
 * DESTROY_TIME.
 */
using UnityEngine;

/// <summary>
/// 关卡里的道具箱: 宠物、机器人、雪球、黑人身上的 BreakCrashBox 撞到时碎掉, 发出 BOX_CRASH (EvtCrashData, 撞碎它的角色)。
/// </summary>
public class CrashBox : SparkBehaviour
{
    public static string BOX_CRASH = "onBoxCrashed";

    private const float DESTROY_TIME = 0.5f;

    private bool crashed = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        // Contacts during the half second before destruction are ignored, so the event goes out
        // once.
        if (crashed)
        {
            return;
        }
        BreakCrashBox breaker = other.GetComponent<BreakCrashBox>();
        if (breaker == null)
        {
            return;
        }
        Hero owner = breaker.GetOwner();
        if (owner == null)
        {
            return;
        }
        crashed = true;
        breaker.BreakBoxBegin();

        EvtCrashData data = new EvtCrashData();
        data.owner = owner;
        //玩家以外的人撞, 图标全不碎
        data.crashType = owner is Player ? 2 : 0;
        SparkNotificationExtension.PostEvent(this, BOX_CRASH, BOX_CRASH, data);

        Collider2D box = GetComponent<Collider2D>();
        if (box != null)
        {
            box.enabled = false;
        }
        Animator anim = GetComponentInChildren<Animator>();
        if (anim != null)
        {
            anim.Play("break");
        }
        breaker.BreakBoxEnd();
        // The delay leaves time for the break animation before the object goes.
        Invoke("DestroyObject", DESTROY_TIME);
    }
}
