/*
 * Moves an energy pickup from its spawn point toward its owner hero, parents it to the owner and
 * plays it back. After a delay it adds a quarter of the recorded energy to the owner and destroys
 * itself. Owner and amount come either from fields set before Start or from the spawn stream read
 * in OnNetworkInst. ReadyStealEnegy then runs two independent coroutines, and each first waits out
 * the current animation length. With no Animator both coroutines exit at once, so no energy is
 * added and the object is not destroyed here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uLink;
 
public class StealEnergyTrack : SparkBehaviour, INetworkInstantiatedCallback
{
    /// <summary>
    /// Upper limit in seconds on the flight; if the pickup never gets within 0.5 on x by then, it
    /// stops moving and is never parented.
    /// </summary>
    private const float TRACK_TIME = 1.5f;
    private Animator anim;
    public Hero owner;
    public float maxEnegy;
 
    void Start()
    {
        if (owner != null)
        {
            ReadyStealEnegy(owner,maxEnegy);
        }
    }
 
    public void OnNetworkInst(BitStream ps)
    {
        // Reads must follow the spawner's write order: owner view ID first, then the energy value.
        NetworkViewID id = ps.Read<NetworkViewID>();
        float enegyTmp = ps.Read<float>();
        owner = id.GetComponentByViewID<Hero>(this);
        maxEnegy = enegyTmp;
    }
 
    public void ReadyStealEnegy(Hero owner, float maxEnergy)
    {
        anim = GetComponent<Animator>();
         //向英雄随机追踪
         StartCoroutine(TrackToHero(owner));
         StartCoroutine(StealAndAddEnergy(owner, maxEnergy));
     }
 
    IEnumerator TrackToHero(Hero owner)
    {
        if (anim == null)
        {
            yield break;
        }
 
        Vector3 fromPos = cachedTransform.position;
        float waitTime = anim.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(waitTime);
        float startTime = Time.time;
        float t = 0; ;
        while (Time.time - startTime < TRACK_TIME)
        {
            Vector3 targetPos = new Vector3(owner.cachedTransform.localPosition.x, owner.cachedTransform.localPosition.y + 2, 0);
            if (Mathf.Abs(cachedTransform.localPosition.x-targetPos.x)<= 0.5f)
            {
                transform.position = targetPos;
                transform.parent = owner.transform;
                StartCoroutine(AnimationPlayBack(waitTime));
                yield break;
            }
            t += Time.deltaTime / TRACK_TIME;
            fromPos = cachedTransform.position;
            // Because fromPos is refreshed every frame while t keeps growing, each frame covers a
            // larger share of the remaining distance.
            cachedTransform.position = Vector3.Lerp(fromPos, targetPos, t);
            yield return null;
        }
    }
 
    IEnumerator StealAndAddEnergy(Hero owner, float maxEnergy)
    {
        if (anim == null)
        {
            yield break;
        }
        float waitTime = anim.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(3 + waitTime);
        // Example: with maxEnergy 40 the owner gains 10.
        owner.Energy += maxEnergy * 0.25f;
        Destroy(cachedGameObject);
    }
 
    IEnumerator AnimationPlayBack(float waitTime)
    {
        anim.Play("playBack");
        yield return new WaitForSeconds(waitTime);
        anim.Stop();
        GetComponent<TweenScale>().PlayForward();
    }
 
}
