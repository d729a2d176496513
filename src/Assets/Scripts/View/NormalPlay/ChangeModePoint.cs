/*
 * When a player hero enters this trigger, it pops the countdown menu, initializes it with the
 * inspector-set time and signals that the player's trigger has started.
 */
using UnityEngine;

public class ChangeModePoint : MonoBehaviour {

    public int time;

    public void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
            return;
        if (hero is Player)
        {
            CountDownMenu game = SparkSingleton<UIManager>.Instance.popMenu<CountDownMenu>("CountDownMenu", true);
            game.Init(time);
            game.onPlayerTriggerStart();

        }
    }
	
}
