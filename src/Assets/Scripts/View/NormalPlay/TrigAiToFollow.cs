/*
 * Holds a follower AI until the player arrives. 0.2 s after start, it plays the ready animation if
 * the hero is in Ready status. When the player enters, it enables the AIFollow, plays run and
 * registers the hero with the battle manager as not managed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrigAiToFollow : SparkBehaviour
{
    public AIFollow Follower;
    public string ReadyAnimationName;
    void Start()
    {
        StartCoroutine(DelayAction());
    }
    

    void OnTriggerEnter2D(Collider2D other)
    {
        // The enabled check stops repeat entries from re-running this, until TrigAiToStop turns
        // the follower off again.
        if (Follower.enabled == false && other.GetComponent<Player>() != null)
        {
            Follower.enabled = true;
            Follower.GetComponent<Hero>().currentAnimator.Play("run");
            SparkSingleton<ClientBattleManager>.Instance.AddNotManagedHero(Follower.GetComponent<Hero>());
        }
    }

    IEnumerator DelayAction()
    {
        yield return new WaitForSeconds(0.2f);
        Hero ai = Follower.GetComponent<Hero>();
        if (ai.RunStatus == Hero.HeroRunStatus.Ready)
        {
            Follower.GetComponent<Hero>().currentAnimator.Play(ReadyAnimationName);
        }
    }

    IEnumerator ShowPlayer(Hero hero)
    {
        Time.timeScale = 0.01f;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
        yield return new WaitForSeconds(0.01f);
        Time.timeScale = 1;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
        
    }
}
