/*
 * Breakable jellyfish. When a JellyfishBreaker hits it, it leaves its holder, shows its break
 * objects, disables its collider and flies to the breaker's owner over half a second. On arrival
 * it hides afterBreakObj and reports once to the breaker, which counts arrivals. Reset puts it
 * back under initHolder in its unbroken state and clears owner and breaker.
 */
using UnityEngine;

public class Jellyfish : SparkBehaviour, IResetBreakObj
{   
    private const float TRACK_TIME = 0.5f;

    public GameObject jellyFishObj;
    public GameObject breakEffect;
    public GameObject afterBreakObj;

    public Transform initHolder;

    private bool trackHero = false;
    private bool reached = false;

    private Hero owner;
    private Vector3 fromPos;
    private JellyfishBreaker fishBreaker;
    private float t;

    /// <summary>
    /// Restores the fields that JellyBreak changed, so the same object can be broken again.
    /// </summary>
    public void Reset()
    {
        cachedTransform.SetParent(initHolder);
        if (jellyFishObj != null)
        {
            jellyFishObj.SetActive(true);
        }
        if (breakEffect != null)
        {
            breakEffect.SetActive(false);
        }
        if (afterBreakObj != null)
        {
            afterBreakObj.SetActive(false);
        }

        trackHero = false;
        reached = false;
        t = 0;
        GetComponent<BoxCollider2D>().enabled = true;

        owner = null;
        fishBreaker = null;
    }

    public bool JellyBreak(JellyfishBreaker breaker)
    {
        // trackHero doubles as the broken flag; a second breaker gets false and does not count
        // this jellyfish.
        if (!trackHero)
        {
            trackHero = true;
            // After moving to the grandparent, it no longer moves with initHolder.
            cachedTransform.SetParent(cachedTransform.parent.parent);
            if (breakEffect != null)
            {
                breakEffect.SetActive(true);
            }
            if (afterBreakObj != null)
            {
                afterBreakObj.SetActive(true);
            }
            // The server hides the body, while clients destroy it.
            if (SparkNetwork.isServer)
            {
                if (jellyFishObj != null)
                {
                    jellyFishObj.SetActive(false);
                }
            }
            else
            {
                Destroy(jellyFishObj);
            }
            GetComponent<BoxCollider2D>().enabled = false;

            owner = breaker.owner;
            fishBreaker = breaker;
            fromPos = cachedTransform.position;

            return true;
        }

        return false;
    }

    void Update()
    {
        if (trackHero)
        {
            // t grows from 0 to 1 over TRACK_TIME seconds; at 60 frames per second it gains about
            // 0.033 a frame and reaches 1 after about 30 frames.
            t += Time.deltaTime / TRACK_TIME;
            // The target is the hero's current position each frame, so a moving hero is followed;
            // past t=1 Lerp clamps and the jellyfish stays on the hero.
            cachedTransform.position = Vector3.Lerp(fromPos, owner.cachedTransform.position, t);
            // reached keeps JellyFishReached from being called more than once per break.
            if (t >= 1 && !reached)
            {
                reached = true;
                if (afterBreakObj != null)
                {
                    afterBreakObj.SetActive(false);
                }
                fishBreaker.JellyFishReached();
            }
        }
    }
}
