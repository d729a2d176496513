/*
 * Moves this object from its position at the first CheckStart call toward the given hero, then
 * destroys it one frame after it touches that hero.
 */
using UnityEngine;
using System.Collections;

public class FlyProp : SparkBehaviour
{
    private bool followHero = false;
    private Vector3 fromPos;
    private float t = 0f;

    float FOLLOW_TIME = 0;

    Hero o;

    //修改飞行位置
    public void CheckStart(Hero getOwner)
    {
        // Later calls are ignored, so the start point and the target hero are fixed by the first
        // call.
        if (followHero == false)
        {
            fromPos = transform.position;
            o = getOwner;

            // t gains deltaTime / FOLLOW_TIME each frame and reaches 1 after FOLLOW_TIME seconds.
            // Past that, Lerp clamps t, so the object stays on the hero.
            FOLLOW_TIME = Random.Range(0.8f, 1.5f);

            followHero = true;
        }
    }

    void Update()
    {

        if (followHero && o != null)
        {
            t += Time.deltaTime / FOLLOW_TIME;
            cachedTransform.position = Vector3.Lerp(fromPos, o.cachedTransform.position, t);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero != null && hero == o)
        {
            StartCoroutine(DestroyMySelf());
        }
    }

    IEnumerator DestroyMySelf()
    {
        yield return null;
        GameObject.Destroy(cachedGameObject);
    }

}
