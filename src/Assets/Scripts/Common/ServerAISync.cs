/*
 * Samples this object's position, velocity and network time on a repeating timer and sends them to
 * proxies through the HandlePostionSync RPC; StartSync uses a 0.1 s period and ChangeSyncFrequency
 * replaces it.
 */
using UnityEngine;

public class ServerAISync : SparkBehaviour {

	ulong synTime;
	Vector2 pos;
	Vector2 vel;

	public void StartSync()
	{
		InvokeRepeating("HandlePostionSync", 0f, 0.1f);
	}

	public void ChangeSyncFrequency(float t)
	{
		CancelInvoke("HandlePostionSync");
		InvokeRepeating("HandlePostionSync", 0.0f, t);
	}

	void HandlePostionSync () {
		pos = (Vector2)cachedTransform.position;
		vel = cachedRigidBody2D.velocity;
		synTime = uLink.Network.timeInMillis;
		SendPostionToProxy();
	}
		
	void SendPostionToProxy()
	{
		networkView.RPC("HandlePostionSync", uLink.RPCMode.Proxy , pos, vel, synTime);    
	}
}
