/*
 * Turns Ground contacts into ClimbBegin and ClimbEnd messages sent up the hierarchy. Trigger
 * events only record solid Ground colliders and mark a change. LateUpdate then compares the list
 * with the last reported state, so several enters and exits in one frame produce at most one
 * message. A sweep every second drops colliders that are destroyed, disabled or triggers. Any
 * GrabGround touched is attached to or detached from the parent Hero.
 */
using UnityEngine;
using System.Collections.Generic;
using Spark;

public class ClimbCheck : MonoBehaviour
{

    public List<Collider2D> contactColliders = new List<Collider2D>();
    bool climbingLastFrame = false;
    bool contactChanged = false;
    private Hero hero;

    public void Start()
    {
        hero = GetComponentInParent<Hero>();
        InvokeRepeating("CheckCollider", 1, 1);
    }

    public void Reset()
    {
        // Reset always sends ClimbEnd, even if no climb was reported.
        contactColliders.Clear();
        SendMessageUpwards("ClimbEnd");
        this.climbingLastFrame = false;
    }

    void CheckCollider()
    {
        for (int i = 0; i < contactColliders.Count; i++)
        {
            if (contactColliders[i] == null || !contactColliders[i].enabled || contactColliders[i].isTrigger)
            {
                contactColliders.RemoveAt(i);
                // Emptying the list here reports ClimbEnd directly, because LateUpdate only acts
                // on changes made by trigger events.
                if (contactColliders.Count == 0)
                {
                    SendMessageUpwards("ClimbEnd");
                    this.climbingLastFrame = false;
                }
                SparkLog.LogWarning("Climb Check remove destroyed Ground!remain count=" + contactColliders.Count);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ground" && !other.isTrigger && !contactColliders.Contains(other))
        {
            contactColliders.Add(other);
            contactChanged = true;
        }

        GrabGround ground = other.GetComponent<GrabGround>();
        if (ground != null)
        {
            ground.attach(this.hero);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Ground" && contactColliders.Contains(other))
        {
            contactColliders.Remove(other);
            contactChanged = true;
        }

        GrabGround ground = other.GetComponent<GrabGround>();
        if (ground != null)
        {
            ground.detach(this.hero);
        }
    }
    public void LateUpdate()
    {
        if (contactChanged)
        {
            // Example: leaving collider A and touching collider B in the same frame keeps the
            // count at 1, so no message is sent.
            if (climbingLastFrame && contactColliders.Count == 0)
            {
                SendMessageUpwards("ClimbEnd");
                this.climbingLastFrame = false;
            }
            else if (!climbingLastFrame && contactColliders.Count > 0)
            {
                SendMessageUpwards("ClimbBegin");
                this.climbingLastFrame = true;
            }
            contactChanged = false;
        }
    }
}
