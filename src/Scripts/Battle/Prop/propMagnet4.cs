/*
 * Magnet with its own effect names that attaches a propMagnetEffect4 component on first use and
 * reuses it afterwards.
 */
using UnityEngine;

public class propMagnet4 : propMagnet1 
{
	public override void useProp()
	{
		heroHitEffect = "MagnetEffect4";
		trigOverHead = "Client/Props/magnet4";

		if (this.cachedGameObject.GetComponent<propMagnetEffect4>() == null)
		{
			this.cachedGameObject.AddComponent<propMagnetEffect4>();
		}

		base.useProp();
	}
}
