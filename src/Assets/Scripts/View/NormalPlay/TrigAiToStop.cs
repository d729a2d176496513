/*
 * Disables the assigned AIFollow when the player's game object enters this trigger.
 */
using UnityEngine;

public class TrigAiToStop : MonoBehaviour {

    public AIFollow Follower;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject == Player.Instance.gameObject)
        {
            Follower.enabled = false;
        }
    }
}
