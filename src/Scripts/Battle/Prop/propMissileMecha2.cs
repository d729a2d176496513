/*
 * Missile with the missileMecha2 prefab paths that otherwise matches propMissileMecha, including
 * the player sound.
 */
using UnityEngine;
using Spark;

public class propMissileMecha2 : propMissileBase
{
	public override void useProp() 
	{ 
		clientPrefab = "Client/Props/missileMecha2";
		serverPrefab = "Server/Props/missileMecha2";
		base.useProp();
		if(missileOwner is Player)
			AudioManager.Instance.PlaySound(AudioManager.SoundType.missile);
	}
}
