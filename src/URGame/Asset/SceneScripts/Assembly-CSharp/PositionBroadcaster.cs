/*
 * Sends this object's position, Rigidbody2D velocity and fixed-step network time to all other
 * peers as a HandlePostionSync RPC every broadcastInterval seconds (0.1 by default), starting at
 * Start when startBroadcasting is set.
 */
using UnityEngine;

public class PositionBroadcaster : SparkBehaviour {

    public float broadcastInterval = 0.1f;
    public bool startBroadcasting = true;

    void Start()
    {
        if(startBroadcasting)
            ChangeSyncFrequency(broadcastInterval);
    }

    public void ChangeSyncFrequency(float t)
    {
        // Cancelling first lets a new interval replace the repeating call instead of adding a
        // second one.
        CancelInvoke("broadcastPos");
        InvokeRepeating("broadcastPos", 0, t);
    }

    void broadcastPos()
    { 
        networkView.RPC("HandlePostionSync", uLink.RPCMode.Others,
            cachedTransform.position,cachedRigidBody2D.velocity, SparkNetwork.fixedNetworkTimeInMillis);
    }
}
