/*
 * A short-lived area hit spawned by ExplodeEffect4. Its collider stays off for 0.5 seconds, then
 * catches heroes for 0.4 seconds, after which every hit visual it spawned and the object itself
 * are destroyed. Each Player or AI other than the owner gets Missile4SKillHitEffect at most once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplodeSkill4 : SparkBehaviour
{
    public float StaAttackValue { get; set; }
    public Hero owner { get; set; }
    public BoxCollider2D explodeCollider;
    public GameObject hitEffect;
    List<Hero> hitHeros = new List<Hero>();
    List<GameObject> effects = new List<GameObject>();

    void Start()
    {
        explodeCollider.enabled = false;
        StartCoroutine(explode());
    }

    System.Collections.IEnumerator explode()
    {
        yield return new WaitForSeconds(0.5f);
        explodeCollider.enabled = true;
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < effects.Count; i++)
        {
            Destroy(effects[i]);
        }
        DestroyObject();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null || hero == owner)
            return;
        if (hitHeros.Contains(hero))
            return;
        if (hero is Player || hero is AI)
        {
            AttackSt attack = new AttackSt(StaAttackValue, 1, owner);
            hero.setPropEffect("Missile4SKillHitEffect", attack);
            hitHeros.Add(hero);
        }

        // On clients a visual is attached under the hero's speed holder for each hero that passed
        // the checks above, and kept in effects so explode can remove it.
        if (!SparkNetwork.isServer)
        {
            GameObject effect = hitEffect.Clone();
            effect.SetActive(true);
            effect.setParent(hero.currentView.SpeedHolder);
            effects.Add(effect);
        }
    }
}
