using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The homing flight of a missile prefab (missiles, the broom's pumpkin shot): startTrack lets it rise for the given
/// delay, then it flies at the target faster than any hero runs until it reaches it and hands it to
/// missileExplodeEffect (set by the missile's explode component; a null hero when the target is gone).
/// ResetTrack sends it on to another target (a reflected missile); TargetHit and Explode end the flight.
/// </summary>
public class AutoTrackHero : SparkBehaviour
{
    private const float LAUNCH_SPEED = 4f;
    private const float HIT_DISTANCE = 1f;
    private const float TRACK_SPEED = 25f;
    private const float TURN_RATION = 0.4f;

    public Hero missileOwner;
    public Hero missileTarget;
    public Action<Hero> missileExplodeEffect;

    private bool tracking;
    private Vector3 lookVec = new Vector3(0, 0, 1);
    private Vector3 upVec = new Vector3(0, 1, 0);

    public IEnumerator startTrack(float delay = 0)
    {
        if (delay > 0)
        {
            float ownerSpeed = missileOwner != null ? missileOwner.cachedRigidBody2D.velocity.x : 0f;
            cachedRigidBody2D.velocity = new Vector2(ownerSpeed, LAUNCH_SPEED);
            yield return new WaitForSeconds(delay);
        }
        tracking = true;
    }

    void FixedUpdate()
    {
        if (!tracking)
        {
            return;
        }
        if (missileTarget == null)
        {
            HitTarget(null);
            return;
        }

        Vector2 toTarget = missileTarget.cachedTransform.position - cachedTransform.position;
        if (toTarget.magnitude <= HIT_DISTANCE)
        {
            HitTarget(missileTarget);
            return;
        }

        // faster than the target, whatever its speed
        float speed = TRACK_SPEED + missileTarget.cachedRigidBody2D.velocity.magnitude;
        Vector2 velVec = cachedRigidBody2D.velocity;
        Vector2 direction = Vector2.Lerp(velVec.normalized, toTarget.normalized, TURN_RATION).normalized;
        if (direction == Vector2.zero)
        {
            direction = toTarget.normalized;
        }
        cachedRigidBody2D.velocity = direction * speed;

        upVec.Set(-direction.y, direction.x, 0);
        cachedTransform.rotation = Quaternion.LookRotation(lookVec, upVec);
    }

    void HitTarget(Hero hero)
    {
        tracking = false;
        if (missileExplodeEffect != null)
        {
            missileExplodeEffect(hero);
        }
    }

    public void ResetTrack(Hero newTarget, Hero owner)
    {
        missileTarget = newTarget;
        missileOwner = owner;
        tracking = true;
    }

    public void TargetHit()
    {
        tracking = false;
    }

    public void Explode()
    {
        tracking = false;
        cachedRigidBody2D.velocity = Vector2.zero;
    }
}
