/*
 * When an EscapeBlackMan enters, pushes its Rigidbody2D along +x by impulse through ApplyImpulse.
 */
using UnityEngine;

public class TrigAccelerateBlackMan : MonoBehaviour {

	public float impulse=10;

	public void OnTriggerEnter2D(Collider2D collision)
	{
		EscapeBlackMan black = collision.GetComponent<EscapeBlackMan>();
		if (black!=null) {
			Rigidbody2D r=black.GetComponent<Rigidbody2D>();
			r.ApplyImpulse(new Vector2(impulse,0));
		}
	}
}
