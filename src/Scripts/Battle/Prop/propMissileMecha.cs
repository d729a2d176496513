/*
 * Missile that launches its own mecha prefabs through the base flow, then plays the missile sound
 * for a player owner.
 */
using UnityEngine;
using Spark;

public class propMissileMecha : propMissileBase
{
	public override void useProp() 
	{ 
		clientPrefab = "Client/Props/missileMecha";
		serverPrefab = "Server/Props/missileMecha";
		base.useProp();
		if(missileOwner is Player)
			AudioManager.Instance.PlaySound(AudioManager.SoundType.missile);
	}
}
