/*
 * Robot that throws a cloned bomb every half second for its lifetime, alternating sides, and plays
 * the attack animation for each throw.
 */
using UnityEngine;

public class Robot4 : Robot
{
    public GameObject Bomb;

    public Animator robotAnim;

    int count = 0;

    protected override void onStart()
    {
        base.onStart();
        InvokeRepeating("SpawnBomb", 0.5f, 0.5f);
    }

    void SpawnBomb()
    {
        if (robotAnim != null)
        {
            robotAnim.Play("attack");
        }

        count++;
        GameObject go = SparkExtensions.Clone(Bomb, Bomb.transform.position, Quaternion.identity);

        go.SetActive(true);

        // Odd counts throw left and even counts throw right; 4.5 × (±1, 2) gives a velocity of
        // (±4.5, 9).
        int vx = count % 2 == 0 ? 1 : -1;

        go.GetComponent<Rigidbody2D>().velocity = 4.5f*new Vector2(vx, 2);

        // Each bomb is given this robot and its owner.
        go.GetComponent<RobotPush4>().InitBomb(this, owner);
    }
}
