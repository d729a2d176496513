/*
 * While the player is inside the trigger, the battle menu's ControlHero is set to target; leaving
 * resets it to null.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TrigSwitchControl : MonoBehaviour
{
    public Hero target;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        Player hero = collision.GetComponent<Player>();
        // The is test is false for a null component, so this also skips colliders that have no
        // Player.
        if (hero is Player)
        {
            SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().ControlHero = target;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        Player hero = collision.GetComponent<Player>();
        if (hero is Player)
        {
            SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().ControlHero = null;
        }
    }
}
