/*
 * When the player enters, tops the scene's EscapeBlackMan energy up to 21 if it is below 20, then
 * fires its unique skill.
 */
using UnityEngine;

public class TrigForceBlackManLaunchMissile : MonoBehaviour
{
	public void OnTriggerEnter2D(Collider2D collision)
	{
		Player player=collision.GetComponent<Player>();
		if (player!=null) {
			EscapeBlackMan black=FindObjectOfType<EscapeBlackMan>();
			Hero heroData=black.GetComponent<Hero>();
			if (heroData.Energy<20f) {
				heroData.Energy=21f;
			}
			black.UseUniqueSkill();
		}
	}
}
