/*
 * Plant that reacts when a hero enters its trigger. It plays the "awake" animation, waits for the
 * current state's length, then clones an active spore from sporePrefab at the prefab's position.
 * isSpawning blocks new spawns while one is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SporePlant : SparkBehaviour
{
    public GameObject sporePrefab;
    public Animator anim;

    bool isSpawning = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero h = other.GetComponent<Hero>();

        if (h != null)
        {
            if (!isSpawning)
            {
                StartCoroutine(SpawnSpore());
            }
        }
    }

    IEnumerator SpawnSpore()
    {
        isSpawning = true;
        if ( null != anim)
        {
            anim.Play("awake");
        }
        // Without an animator the wait is zero seconds.
        yield return new WaitForSeconds(null != anim ? anim.GetCurrentAnimatorStateInfo(0).length : 0);
        GameObject spore = sporePrefab.Clone(sporePrefab.transform.position, Quaternion.identity);
        spore.SetActive(true);
        isSpawning = false;
    }
}
