/*
 * A flame that ignites the first hero it touches, then parents itself to that hero at a slightly
 * lower z. It is destroyed after 20 seconds, and alive blocks any further touches.
 */
using UnityEngine;

public class PetFire1_Light : SparkBehaviour
{
    bool alive = true;
    // Use this for initialization
    void Start()
    {
        this.Invoke("DestroyObject", 20);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (alive)
        {
            Hero hero = other.GetComponent<Hero>();
            if (hero != null)
            {
                hero.cachedGameObject.AddComponent<Ignite>();
                cachedTransform.parent = hero.cachedTransform;
                this.cachedTransform.localPosition = Vector3.zero;
                this.cachedTransform.Translate(0, 0, -0.01f);
                alive = false;
            }
        }
    }
}
