/*
 * Detects a client clock running fast by comparing each reported client time with the server's
 * realtime clock, and after three detections notifies that client and drops its connection.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerSyncTime : SparkBehaviour {

	Dictionary<uLink.NetworkPlayer , float> Player2StartTime = new Dictionary<uLink.NetworkPlayer, float>();

	Dictionary<uLink.NetworkPlayer , int> Player2CheatCount = new Dictionary<uLink.NetworkPlayer, int>();
	float Cheat_Offset = 1.0f;
	float MAX_CHEAT_COUNT = 3;

	[RPC]
	void HandleTimeSync(float clientTime  ,uLink.NetworkMessageInfo info)
	{
		if(!Player2StartTime.ContainsKey(info.sender))
		{
			// Baseline offset, e.g. server 100 s minus client 10 s gives 90.
			float result = Time.realtimeSinceStartup - clientTime;
			Player2StartTime.Add(info.sender , result );
			return ;
		}

		float nowClientStartTime = Time.realtimeSinceStartup - clientTime;
		// A later report of server 105, client 17 gives 88; 88 + 1 < 90, so the client clock
		// gained more than the one-second allowance.
		if(nowClientStartTime + Cheat_Offset < Player2StartTime[info.sender])
		{
			Hero tmpHero = GetComponent<Hero>();
			if(tmpHero != null)
			{
				MatchData data = tmpHero.battleManager.serverBattleManger.GetHeroInfoByPlayer(info.sender);
				if(data != null)
					Log4NetHelper.log(string.Format("[HandleTimeSync],player is cheating,player = {0},nowClientStartTime={1},Time.realtimeSinceStartup={2}",data.id,nowClientStartTime, Time.realtimeSinceStartup));
			}
			// Removing the baseline makes the next report set a new one, so each detection is
			// counted once.
			Player2StartTime.Remove(info.sender);
			if(!Player2CheatCount.ContainsKey(info.sender))
			{
				Player2CheatCount.Add(info.sender, 1);
			}else{
				Player2CheatCount[info.sender] ++ ;
			}

			if(Player2CheatCount[info.sender] >= MAX_CHEAT_COUNT)
			{
				//将作弊消息发到真正的客户端
				SparkNetworkView.serverCallRPC(networkView, "OnCheat", info.sender);
				//然后关闭客户端与代理服之间的连接
				uLink.Network.CloseConnection(info.sender, true);

				ServerManager.Instance.UnetDisConnect(info.sender);
			}
		}
	}

}
