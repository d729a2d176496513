using UnityEngine;

/// <summary>
/// Lets a hero run up the walls it meets without jumping (added for the time of a dash: SpeedUpEffect1,
/// UniqueFlyAppear): while the hero touches a wall it rises at ClimbForce (units per second).
/// DisableAutoClimb stops it for a while (TrigAiToDisableJump).
/// </summary>
public class AutoClimb : SparkBehaviour
{
    public float ClimbForce = 6f;

    private Hero hero;
    private bool climbEnabled = true;

    void Start()
    {
        hero = GetComponent<Hero>();
    }

    void FixedUpdate()
    {
        if (hero == null || !climbEnabled || !hero.Climbing)
        {
            return;
        }
        Vector2 velocity = cachedRigidBody2D.velocity;
        if (velocity.y < ClimbForce)
        {
            velocity.y = ClimbForce;
            cachedRigidBody2D.velocity = velocity;
        }
    }

    public void DisableAutoClimb(float time)
    {
        climbEnabled = false;
        CancelInvoke("EnableAutoClimb");
        Invoke("EnableAutoClimb", time);
    }

    void EnableAutoClimb()
    {
        climbEnabled = true;
    }
}
