/*
 * Missile that only swaps prefab paths and keeps the inherited value calculation.
 */
using UnityEngine;

public class propMissile4 : propMissile1
{
	public override void useProp() 
	{ 
		clientPrefab = "Client/Props/missile4";
		serverPrefab = "Server/Props/missile4";
		attValueRation = 1.0f;
		base.useProp();
	}
}
