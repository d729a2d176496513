using UnityEngine;

/// <summary>
/// Runs a prop creature (a robot, a spore) to the right along the track by itself: it keeps MoveSpeed on the ground,
/// climbs the walls its ClimbCheck touches and falls no faster than MoveSpeed. EnableRunMotor off leaves its body
/// alone (a robot attacking); DisableAutoClimb keeps it off the walls for a while (TrigAiToDisableJump).
/// </summary>
public class AutoRunMotor : SparkBehaviour
{
    private float MoveSpeed = 15;
    public bool EnableRunMotor = true;

    bool climbing = false;
    bool falling = false;
    bool onGround = true;
    bool isClimbEnable = true;

    protected void FixedUpdate()
    {
        if (!EnableRunMotor)
        {
            return;
        }
        Vector2 vel = cachedRigidBody2D.velocity;
        if (onGround || !falling)
        {
            vel.x = MoveSpeed;
        }
        if (climbing)
        {
            vel.y = MoveSpeed;
        }
        else if (vel.y < -MoveSpeed)
        {
            vel.y = -MoveSpeed;
        }
        cachedRigidBody2D.velocity = vel;
    }

    public void DisableAutoClimb(float time)
    {
        isClimbEnable = false;
        climbing = false;
        CancelInvoke("EnableAutoClimb");
        Invoke("EnableAutoClimb", time);
    }

    void EnableAutoClimb()
    {
        isClimbEnable = true;
    }

    void ClimbBegin()
    {
        if (isClimbEnable)
        {
            climbing = true;
            falling = false;
        }
    }

    void ClimbEnd()
    {
        climbing = false;
    }

    void OnStepGround()
    {
        onGround = true;
        falling = false;
    }

    void OnOffGround()
    {
        onGround = false;
        falling = !climbing;
    }
}
