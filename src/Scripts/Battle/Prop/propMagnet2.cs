/*
 * Magnet with its own overhead trigger and filterDirection 1, so heroes at lower x than the owner
 * are not hit.
 */
using UnityEngine;

public class propMagnet2 : propMagnet1 
{
	public override void useProp()
	{
		heroHitEffect = "MagnetEffect1";
		trigOverHead = "Client/Props/magnet2";
		filterDirection = 1;
		base.useProp();
	}
}
