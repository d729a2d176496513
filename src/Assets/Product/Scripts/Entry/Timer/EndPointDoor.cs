/*
 * When the first Player enters, hides its view by scaling it to zero, turns off its tail and
 * standing, stops its body and plays the door's fly animation. Later entries are ignored.
 */
using UnityEngine;

public class EndPointDoor : SparkBehaviour {

    Player _colliderPlayer;
    public Animator m_PlayAnim;

	private void OnTriggerEnter2D(Collider2D other){
        Player player = other.GetComponent<Player>();
        if (player == null || _colliderPlayer != null)
        {
            return;
        }
        _colliderPlayer = player;
        player.currentView.cachedTransform.localScale = Vector3.zero;
        player.EnableTail(false);
        player.CanStand = false;
        player.cachedRigidBody2D.velocity = Vector2.zero;
        m_PlayAnim.Play("fly");
	}

}
