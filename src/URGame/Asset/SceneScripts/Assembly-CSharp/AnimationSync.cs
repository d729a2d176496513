using System.Collections;
using UnityEngine;

/// <summary>
/// The AnimationBroadcaster of a hero copy that is not its owner's (the game server's copy and the proxies):
/// the server passes an owner's animation calls on to the other peers, a proxy plays them on its own animator once
/// the network delay of the position sync has passed, so that animation and movement stay together.
/// </summary>
public class AnimationSync : AnimationBroadcaster
{
    [RPC]
    void AnimationSyncHandler(string animatorOwner, string aniState, ulong time, bool includeOwner)
    {
        if (SparkNetwork.isServer)
        {
            networkView.serverCallRPC("AnimationSyncHandler", RelayMode(includeOwner), animatorOwner, aniState, time, includeOwner);
            return;
        }
        StartCoroutine(PlayAt(animatorOwner, aniState, time));
    }

    [RPC]
    void AnimationSetBoolHandler(string animatorOwner, string paraName, ulong time, bool value)
    {
        if (SparkNetwork.isServer)
        {
            networkView.serverCallRPC("AnimationSetBoolHandler", uLink.RPCMode.OthersExceptOwner, animatorOwner, paraName, time, value);
            return;
        }
        StartCoroutine(SetBoolAt(animatorOwner, paraName, time, value));
    }

    uLink.RPCMode RelayMode(bool includeOwner)
    {
        return includeOwner ? uLink.RPCMode.Others : uLink.RPCMode.OthersExceptOwner;
    }

    IEnumerator PlayAt(string animatorOwner, string aniState, ulong time)
    {
        yield return StartCoroutine(WaitSyncTime(time));
        Animator animator = FindAnimator(animatorOwner);
        if (animator != null)
        {
            animator.Play(aniState);
        }
    }

    IEnumerator SetBoolAt(string animatorOwner, string paraName, ulong time, bool value)
    {
        yield return StartCoroutine(WaitSyncTime(time));
        Animator animator = FindAnimator(animatorOwner);
        if (animator != null)
        {
            animator.SetBool(paraName, value);
        }
    }

    IEnumerator WaitSyncTime(ulong time)
    {
        float waitTime = (time + (ulong)SmoothPositionSync.clientDelayTime - (float)uLink.Network.timeInMillis) / 1000;
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }
    }

    Animator FindAnimator(string animatorOwner)
    {
        Transform owner = cachedTransform.Find(animatorOwner);
        if (owner == null)
        {
            return null;
        }
        return owner.GetComponentInChildren<Animator>();
    }
}
