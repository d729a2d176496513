/*
 * Plays an animator state or sets a bool parameter locally and replicates it by RPC, stamped with
 * network time and an includeOwner flag. On the server the call goes to everyone except the owner
 * and returns without touching the local animator. On a client it goes to the server, but only
 * outside PVE, and is then applied locally.
 */
using UnityEngine;



public class AnimationBroadcaster : SparkBehaviour {

    public void playAnimation(string animatorOwner, Animator animator, string aniState, bool includeOwner = false)//是否广播给自己
    {
        if (SparkNetwork.isServer)
        {
            // The return skips the local animator.Play on the server.
            networkView.serverCallRPC("AnimationSyncHandler", uLink.RPCMode.OthersExceptOwner, animatorOwner, aniState, SparkNetwork.networkTimeInMillis, includeOwner);
            return;
        }
        else
        {
            // In PVE nothing is sent, but the animation still plays locally below.
            if (ClientBattleManager.Instance.IsPVE == false)
                networkView.clientCallRPC("AnimationSyncHandler", animatorOwner, aniState, SparkNetwork.networkTimeInMillis, includeOwner);
        }

        animator.Play(aniState);
    }

    public void SetAnimationBool(string animatorOwner, Animator animator, string paraName, bool value)
    {
        if (SparkNetwork.isServer)
        {
            networkView.serverCallRPC("AnimationSetBoolHandler", uLink.RPCMode.OthersExceptOwner,animatorOwner, paraName, SparkNetwork.networkTimeInMillis, value);
            return;
        }
        else
        {
            if (ClientBattleManager.Instance.IsPVE == false)
                networkView.clientCallRPC("AnimationSetBoolHandler", animatorOwner,paraName, SparkNetwork.networkTimeInMillis,value);
        }

        animator.SetBool(paraName, value);
    }
}
