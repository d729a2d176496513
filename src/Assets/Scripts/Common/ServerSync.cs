/*
 * Takes a client's position and velocity by RPC and applies them while the AI is in battle, or
 * checks them against the end point otherwise, then relays them with a timestamp to proxies; Start
 * adds a ServerSyncTime component.
 */
using UnityEngine;
using System;

public class ServerSync : SparkBehaviour {

	ulong synTime;
	public Action<Vector3> onPosSync;

	Hero hero;
	private Hero targetHero {
		get{
			if(hero == null ) {
				hero = GetComponent<Hero>();
			}
			return hero;
		}
	}
	// Use this for initialization
	void Start ()
	{
		cachedGameObject.AddComponent<ServerSyncTime>();
	}

	public void ChangeSyncFrequency(float t)
	{
		CancelInvoke("SendPostionToProxy");
		InvokeRepeating("SendPostionToProxy", 0.0f, t);
	}

	Vector2 pos;
	Vector2 vel;

	public Vector2 CurrentPos {
		get {return pos;}
	}

	bool isEnd = false;
	[RPC]
	void HandlePostionSync (Vector2 pos, Vector2 vel, ulong clientFixedTime, uLink.NetworkMessageInfo info)
	{
		if(IsClientCheat(pos , vel))
		{
		}

		if(targetHero.battleManager.serverBattleManger.isAIInBattle)
		{
			cachedTransform.position = pos;
			cachedRigidBody2D.velocity = vel;
		} else {
			EndPosCheck(pos);
		}

		if(onPosSync != null)
		{
			onPosSync(pos);
		}

		this.pos = pos;
		this.vel = vel;
		synTime = clientFixedTime;


		// A timestamp plus last ping ahead of server time, e.g. 1000 + 50 > 1020, asks the sender
		// to resync and relays server time instead.
		if(clientFixedTime + (ulong)uLink.Network.GetLastPing(info.sender) > uLink.Network.timeInMillis)
		{
			info.networkView.RPC("resyncTime", info.sender);
			synTime = uLink.Network.timeInMillis;
		}

		SendPostionToProxy();
	}

	void EndPosCheck(Vector2 synPos)
	{
		// isEnd makes onPlayerReachEnd fire at most once; the hero field here is filled by the
		// earlier targetHero read in HandlePostionSync.
		if(isEnd )return ;

		if(synPos.x >= hero.battleManager.serverBattleManger.EndPointPos)
		{
			// tell serverbattlemanager (serverbattle) to leave end
			isEnd = true;
			hero.battleManager.serverBattleManger.onPlayerReachEnd(hero);
		}
	}

	void SendPostionToProxy()
	{
		networkView.RPC("HandlePostionSync", uLink.RPCMode.Proxy , pos , vel , synTime);    
	}
		
	bool IsClientCheat(Vector2 pos, Vector2 vel)
	{
		return true;
	}
}
