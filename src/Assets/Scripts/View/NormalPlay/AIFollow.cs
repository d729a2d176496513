using UnityEngine;

/// <summary>
/// Makes a hero (follower, by default the hero it is on) run along with another (target): from the moment it is
/// enabled the follower keeps its place beside the target and its speed, whatever the ground does. Scripted scenes
/// use it (TrigAiToFollow / TrigAiToStop switch it, TrigFollowerTarget adds and removes it).
/// </summary>
public class AIFollow : SparkBehaviour
{
    public Hero target;
    public Hero follower;

    private bool following;
    private Vector3 offset;

    void OnEnable()
    {
        following = false;
    }

    void FixedUpdate()
    {
        if (follower == null)
        {
            follower = GetComponent<Hero>();
        }
        if (target == null || follower == null)
        {
            return;
        }
        if (!following)
        {
            offset = follower.cachedTransform.position - target.cachedTransform.position;
            following = true;
        }
        follower.cachedTransform.position = target.cachedTransform.position + offset;
        follower.cachedRigidBody2D.velocity = target.cachedRigidBody2D.velocity;
    }
}
