/*
 * Dash variant with a 0.5 speed ratio and its own client and server prefabs.
 */
using UnityEngine;

// 飞镖2
public class SpeedUpEffect2 : SpeedUpEffect1{
	
	public override void init (params object[] ps)
	{
		addSpeedRatio=0.5f;
		clientPrefab="Client/Props/dash2";
		serverPrefab="Server/Props/dash2";
		base.init (ps);
	}
}
