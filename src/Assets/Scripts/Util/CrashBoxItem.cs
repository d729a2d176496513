/*
 * Treasure box inside an item box: the first Player or AI to touch it posts EVENT_GET_TREASUREBOX
 * with that hero, and the box is destroyed at once.
 */
using UnityEngine;

/// <summary>
/// 道具箱里的宝箱: 角色捡到时发出 EVENT_GET_TREASUREBOX (参数为捡到的角色)。
/// </summary>
public class CrashBoxItem : SparkBehaviour
{
    public static string EVENT_GET_TREASUREBOX = "onPlayerGetTreasureBox";

    private bool picked = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (picked)
        {
            return;
        }
        Hero hero = other.GetComponent<Hero>();
        // Other heroes and non-hero colliders pass through without picking it up.
        if (hero == null || (!(hero is Player) && !(hero is AI)))
        {
            return;
        }
        picked = true;
        SparkNotificationExtension.PostEvent(this, EVENT_GET_TREASUREBOX, EVENT_GET_TREASUREBOX, hero);
        DestroyObject();
    }
}
