/*
 * Moves a pet toward a point offset from its follow target on every physics step. It also nudges
 * the pet vertically away from Ground surfaces found by short raycasts. Turning PowerOn off zeroes
 * the velocity and skips the updates. followTarget is read every step, so it must be set while
 * power is on; Pet.Master sets it.
 */
using UnityEngine;

public class PetMotor : SparkBehaviour 
{
    public bool powerOn = true;

    public bool PowerOn
    {
        get 
        {
            return powerOn;
        }
        set
        {
            powerOn = value;
            if (!value)
            {
                this.cachedRigidBody2D.velocity = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// Ray lengths: the up and down rays reach 100 units when the front is blocked, otherwise 5.
    /// The front ray always points along +x.
    /// </summary>
    static float CHECK_DISTANCE_BLOCKED = 100f;
    static float CHECK_DISTANCE_NONBLOCKED = 5f;
	
	static float PET_DISTANCE_X = -1f;
	static float PET_DISTANCE_Y = 1f;
    static float PET_ADJUST_SPEED = 2f;
    static float PET_FOLLOW_SPEED = 3f;

    static int CHECK_LAYER_MASK = 1 << LayerMask.NameToLayer("Ground");

    public Hero followTarget;

    bool frontBlocked;

    /// <summary>
    /// Holds a single result, so only the first hit of each ray is used.
    /// </summary>
    RaycastHit2D[] hitResults = new RaycastHit2D[1];

    void FixedUpdate()
    {
        if (!PowerOn)
            return;

        float adjustment = 0;

        Vector2 curPosition = this.cachedTransform.position;
        
        //check front obstacle
        int res = Physics2D.RaycastNonAlloc(curPosition, Vector2.right, hitResults, CHECK_DISTANCE_NONBLOCKED, CHECK_LAYER_MASK);
        frontBlocked = (res != 0);

        // With no hit above while blocked, the pet is pushed down by 2. A hit at distance d pushes
        // it down by 4/d, e.g. a ceiling 2 units away gives -2. The downward ray mirrors this
        // upward.
        res = Physics2D.RaycastNonAlloc(curPosition, Vector2.up, hitResults, frontBlocked ? CHECK_DISTANCE_BLOCKED : CHECK_DISTANCE_NONBLOCKED, CHECK_LAYER_MASK);
        if (res == 0)
        {
            if(frontBlocked)
            {
                adjustment -= PET_ADJUST_SPEED;
            }
        }
        else
        {
            RaycastHit2D hit = hitResults[0];
            float distance = (hit.point - curPosition).magnitude;
            if (distance != 0)
            {
                adjustment -= PET_ADJUST_SPEED / (distance / 2);
            }
        }
        res = Physics2D.RaycastNonAlloc(curPosition, -Vector2.up, hitResults, frontBlocked ? CHECK_DISTANCE_BLOCKED : CHECK_DISTANCE_NONBLOCKED, CHECK_LAYER_MASK);
        if (res == 0)
        {
            if (frontBlocked)
            {
                adjustment += PET_ADJUST_SPEED;
            }
        }
        else
        {
            RaycastHit2D hit = hitResults[0];
            float distance = (hit.point - curPosition).magnitude;
            if (distance != 0)
            {
                adjustment += PET_ADJUST_SPEED / (distance / 2);
            }
        }

        //follow target
        Vector2 followTargetPosition = (Vector2)followTarget.cachedTransform.position;
        followTargetPosition.x += PET_DISTANCE_X;
        followTargetPosition.y += PET_DISTANCE_Y;

        Vector2 followVelocity = followTargetPosition - curPosition;
        // Normalized times magnitude is the offset itself, so speed is 3 per unit of distance;
        // e.g. 2 units away gives a speed of 6.
        followVelocity = followVelocity.normalized * followVelocity.magnitude * PET_FOLLOW_SPEED;
		
        followVelocity.y += adjustment;
        
        this.cachedRigidBody2D.velocity = followVelocity;
    }
}
