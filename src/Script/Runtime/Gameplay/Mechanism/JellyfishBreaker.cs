/*
 * Short-lived object that collects jellyfish for its owner hero. Once every collected jellyfish
 * has flown to the owner, it fires the jellyfish skill at a random non-friendly hero. Its trigger
 * is turned off half a second after Start and DestroyObject is scheduled for five seconds. Setting
 * owner, directly or from the view ID read in OnNetworkInst, turns the trigger back on. The server
 * applies the skill with jellyfished or castJellyfish depending on whether the target is AI, while
 * a client applies it only for its own hero or in PVE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spark;
using UnityEngine;

public class JellyfishBreaker : SparkBehaviour, INetworkInstantiatedCallback
{
    public BoxCollider2D trig;

    Hero o;

    int reachCount = 0;

    List<Jellyfish> allJellyfish = new List<Jellyfish>();

    public Hero owner
    {
        get
        {
            return o;
        }
        set
        {
            o = value;
            // Assigning an owner turns the trigger on, even after DisableTrig has switched it off.
            trig.enabled = true;
        }
    }

    void Start()
    {
        StartCoroutine(DisableTrig());
        Invoke("DestroyObject", 5.0f);
    }

    IEnumerator DisableTrig()
    {
        yield return new WaitForSeconds(0.5f);

        trig.enabled = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Jellyfish jelly = other.GetComponent<Jellyfish>();
        // Jellyfish are only taken once an owner exists, and each one at most once.
        if (jelly != null && owner != null && !allJellyfish.Contains(jelly))
        {
            if (jelly.JellyBreak(this))
            {
                allJellyfish.Add(jelly);
            }
        }
    }

    public void JellyFishReached()
    {
        reachCount++;
        // Example: with three jellyfish broken, the skill starts on the third arrival with count
        // 3.
        if (reachCount == allJellyfish.Count)
        { 
            StartCoroutine(UseJellyFishSkill(reachCount));
        }
    }

    IEnumerator UseJellyFishSkill(int count)
    {
        owner.StartCoroutine(owner.TrigOverHead("Client/Mechanism/JellyFishSkill"));
        // Waits 0.7 seconds after starting the overhead effect before a target is picked.
        yield return new WaitForSeconds(0.7f);
        if (SparkNetwork.isServer)
        {
            List<Hero> allEnemys = new List<Hero>(owner.battleManager.Heros);
            allEnemys.Remove(owner);
            // The owner and its friends are removed, so only opponents can be picked.
            allEnemys = owner.RemoveFriends(allEnemys);

            if (allEnemys.Count > 0)
            {
                Hero target = allEnemys.PickRandom();

                if (target is AI)
                {
                    target.jellyfished("JellyFishEffect", count, owner);
                }
                else
                {
                    // A non-AI target gets the network cast with the owner's view ID.
                    target.castJellyfish("JellyFishEffect", count, owner.networkView.viewID);
                }
            }
        }
        else
        {
            if (owner.networkView.isOwner || SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            {
                List<Hero> allEnemys = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
                allEnemys.Remove(owner);
                allEnemys = owner.RemoveFriends(allEnemys);

                if (allEnemys.Count > 0)
                {

                    Hero target = allEnemys.PickRandom();
                    target.jellyfished("JellyFishEffect", count, owner);
                    SparkSingleton<MiniCameraManager>.Instance.request(target, 1);
                }
            }
        }

        // The breaker removes itself after the skill, whether or not a target was found.
        DestroyObject();

    }

    public void OnNetworkInst(uLink.BitStream ps)
    {
        uLink.NetworkViewID id = ps.Read<uLink.NetworkViewID>();
        owner = this.GetComponentByViewID<Hero>(id);
    }

}
