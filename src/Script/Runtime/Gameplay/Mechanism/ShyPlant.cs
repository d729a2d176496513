/*
 * Plant that shrinks when a hero's check collider touches it and grows back about five seconds
 * later. HideIn plays the shrink animation and marks the plant hidden. After 0.3 seconds it turns
 * the edge colliders into triggers one at a time. colliderObj tracks which check colliders are
 * still touching. After the wait and the grow animation, isHide clears and the edges turn solid
 * again; a stand-on event is posted each time the plant starts to hide.
 */
using System;
using System.Collections.Generic;
using SparkGen = Spark;
using UnityEngine;
using System.Collections;

public class ShyPlant : SparkBehaviour {
    public Animator anim;
    bool isHide;

    public List<EdgeCollider2D> trigs;

    List<Collider2D> colliderObj = new List<Collider2D>();

    public static object EVENT_ON_STANDON_SHYPLANT = new object();

    void OnTriggerEnter2D(Collider2D other) {

        if (CanTrig(other))
        {
            if (!colliderObj.Contains(other))
            {
                colliderObj.Add(other);
            }

            // isHide stops a second contact from restarting the cycle while one is running.
            if (!isHide)
            {
                StartCoroutine(HideIn());
                // Check colliders sit on child objects, so the hero is looked up among the
                // parents.
                Hero hero = other.GetComponentInParent<Hero>();
                if (hero != null)
                {
                    this.PostEvent(EVENT_ON_STANDON_SHYPLANT, "onStandOnShyPlant", hero);
                }
            }
        }
       
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (CanTrig(other))
        {
            colliderObj.Remove(other);
        }
    }

    bool CanTrig(Collider2D other)
    {
        // Only colliders with these exact object names count; other parts of a hero are ignored.
        if (other.name.Equals("GroundCheck") 
            || other.name.Equals("ClimbCheck") 
            || other.name.Equals("PhysicalAttribute1") 
            || other.name.Equals("PhysicalAttribute2")
            || other.name.Equals("PhysicalAttribute3"))
        {
            return true;
        }

        return false;
    }

    IEnumerator HideCollider()
    {
        // Polls each frame until every tracked check collider has exited, then waits one more
        // frame.
        while (colliderObj.Count > 0)
        {
            yield return null;
        }

        yield return null;

        EnableTrig(false);
    }

    IEnumerator HideIn() {
        if (anim != null)
        {
            anim.Play("beSmall");
        }
        isHide = true;
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(BeTrig());

        if (colliderObj.Count == 0)
        {
            EnableTrig(false);
        }
        else
        {
            StartCoroutine(HideCollider());
        }
      
        yield return new WaitForSeconds(5f);
        if (anim != null) {
            anim.Play("beBig");
            // Waits one length of the animator's current state before the edges are restored.
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length);
        }

        isHide = false;
        EnableTrig(true);
    }

    IEnumerator BeTrig()
    {
        // Example: with three edges, they become triggers at 0, 0.15 and 0.3 seconds.
        for (int i = 0; i < trigs.Count; i++)
        {
            trigs[i].isTrigger = true;
            yield return new WaitForSeconds(0.15f);
        }
    }

    void EnableTrig(bool enable)
    {
        for (int i = 0; i < trigs.Count; i++)
        {
            trigs[i].enabled = true;
            // Passing true makes each edge solid again; passing false leaves isTrigger as it is.
            if (enable)
            {
                trigs[i].isTrigger = false;
            }
        }
    }
}
