/*
 * When the player enters, sets target's active state to targetActive; a null target is ignored.
 */
using UnityEngine;

public class TrigSetTargetActive : MonoBehaviour
{
	public GameObject target;
	public bool targetActive;


	public void OnTriggerEnter2D(Collider2D collision)
	{
		Player player=collision.GetComponent<Player>();
		if (player!=null&&target!=null) {
			target.SetActive(targetActive);
		}
	}
}
