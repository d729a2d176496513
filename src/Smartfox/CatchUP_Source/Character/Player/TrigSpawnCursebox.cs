/*
 * When the first Player enters the trigger, spawns a black hole at SpawnPos and, half a second
 * later, a curse box there. The box first moves sideways at the player's x velocity with gravity
 * off, then after 0.3 seconds gets a gravity scale of 3.5 and falls.
 */
using UnityEngine;
using System.Collections;

public class TrigSpawnCursebox : MonoBehaviour
{
    public Transform SpawnPos;

    private Hero trigHero;

    string blackHole = "Client/Props/BlackHole";
    string curseBox = "Client/Props/PickupCurseBox";

    void OnTriggerEnter2D(Collider2D other)
    {
        Player player = other.GetComponent<Player>();
        // Once trigHero is set, every later entry is ignored, so the spawn happens only once.
        if(player == null || trigHero != null)
        {
            return;
        }
        trigHero = player;
        Resources.Load<GameObject>(blackHole).Clone(SpawnPos.position, Quaternion.identity);
        StartCoroutine(SpawnBox(player));
    }

    IEnumerator SpawnBox(Player hero)
    {
        yield return new WaitForSeconds(0.5f);
        GameObject box = Resources.Load<GameObject>(curseBox).Clone(SpawnPos.position, Quaternion.identity);
        box.GetComponent<Rigidbody2D>().gravityScale = 0;
        box.GetComponent<Rigidbody2D>().velocity = new Vector2(hero.cachedRigidBody2D.velocity.x,0);
        yield return new WaitForSeconds(0.3f);
        box.GetComponent<Rigidbody2D>().gravityScale = 3.5f;
    }
}
