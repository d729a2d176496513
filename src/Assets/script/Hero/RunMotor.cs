/*
 * Drives a hero forward with physics forces each step. OnStepGround and OnOffGround messages
 * switch it between ground and air modes. On the ground the push shrinks as speed rises and slopes
 * get partial gravity compensation; in the air a small rightward force is applied.
 */
using UnityEngine;
using Spark;

public class RunMotor : SparkBehaviour
{



    private float moveForce;
    bool isOnGround = true;
    private Vector2 moveForceVector;
    private Vector2 airForceVector;
    public float BasePower;
    public float Power = 9f;

    int failsafeCount;
    Hero owner;
    void Start()
    {
        moveForceVector = Vector2.right * moveForce;
        owner = GetComponent<Hero>();

        BasePower = Power;
    }

    void FixedUpdate()
    {
        //limit x speed
        float speedX = cachedRigidBody2D.velocity.x;
        // Clamping keeps the divisions below bounded, since any speed at or under 1 counts as 1.
        speedX = Mathf.Clamp(speedX, 1, 30f);
        if (isOnGround)//on the ground
        {
            // With Power 9, speedX 1 gives 8.053, speedX 9 gives 0.053, and speedX 10 or more
            // gives 0.
            moveForce = Mathf.Clamp(Power / speedX - 0.947f, 0, 10f);
            Vector2 velocity = cachedRigidBody2D.velocity.normalized;

            if (velocity == Vector2.zero 
                || velocity.x <= 0 || owner.Climbing)
            {
                moveForceVector = Vector2.right * moveForce;
            }
            else
            {
                moveForceVector = velocity * moveForce;
            }

            if (cachedRigidBody2D.velocity.x < owner.MaxSpeed)
            {
                cachedRigidBody2D.AddForce(moveForceVector);
            }
            //add resistance for going up
            if (velocity.y > 0)
            {
                // Dot(-velocity, weight) times velocity is minus the weight's component along the
                // motion. So this cancels 75% of gravity's pull against an uphill run, and
                // downhill the factor 0.5 cancels half of gravity's pull along the descent.
                Vector2 force = Vector2.Dot(-velocity,
                    cachedRigidBody2D.mass * Physics2D.gravity * cachedRigidBody2D.gravityScale) * 0.75f * velocity;
                cachedRigidBody2D.AddForce(force);
            }
            //add impact for going down
            else if (velocity.y < 0)
            {
                Vector2 force = Vector2.Dot(-velocity,
                    cachedRigidBody2D.mass * Physics2D.gravity * cachedRigidBody2D.gravityScale) * 0.5f * velocity;
                cachedRigidBody2D.AddForce(force);
            }
        }
        else//in the air
        {
            // This force is not clamped: speedX 1 gives 1.8, 10 gives 0, and 30 gives about -0.13.
            moveForce = 2f / speedX - 0.2f;
            airForceVector = Vector2.right * moveForce;
            Vector2 velocity = this.cachedRigidBody2D.velocity;
            if (velocity == Vector2.zero)
            {
                failsafeCount++;
            }
            else
            {
                failsafeCount = 0;
            }
            cachedRigidBody2D.AddForce(airForceVector);
        }
    }
    void OnStepGround()
    {
        isOnGround = true;
    }
    void OnOffGround()
    {
        isOnGround = false;
    }
}
