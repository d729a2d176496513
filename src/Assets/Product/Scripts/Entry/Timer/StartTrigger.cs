/*
 * Posts EVENT_PLAYER_TRIGGER_START, with the constant also as the event argument, every time a
 * Player enters the trigger. CamStartPatrol subscribes to this event.
 */
using Spark;
using UnityEngine;

//初始化镜头f
public class StartTrigger : SparkBehaviour
{
    public const string EVENT_PLAYER_TRIGGER_START = "onPlayerTriggerStart";

    public void OnTriggerEnter2D(Collider2D other)
    {
        Player player = other.GetComponent<Player>();
        if (player != null)
        {
            SparkNotificationExtension.PostEvent(this, EVENT_PLAYER_TRIGGER_START, EVENT_PLAYER_TRIGGER_START);
        }
    }
}
