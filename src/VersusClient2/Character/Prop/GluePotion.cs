/*
 * Applies SpeedGlue to the first hero other than its owner that touches it, then destroys the
 * potion.
 */
using UnityEngine;

public class GluePotion : SparkBehaviour
{
    internal Hero owner;

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero && (hero != owner))
        {
            hero.cachedGameObject.AddComponent<SpeedGlue>();
            this.DestroyObject();
        }
    }
}
