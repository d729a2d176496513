/*
 * Magnet with its own effect names that resets an existing propMagnetEffect5 component on each
 * use, adding one only when none is present.
 */
using UnityEngine;

public class propMagnet5 : propMagnet1 
{
	public override void useProp()
	{
		heroHitEffect = "MagnetEffect5";
		trigOverHead = "Client/Props/magnet5";

		propMagnetEffect5 magnetEffect5 = this.cachedGameObject.GetComponent<propMagnetEffect5>();
		if (magnetEffect5 != null)
		{
			magnetEffect5.Reset();
		}
		else
		{
			this.cachedGameObject.AddComponent<propMagnetEffect5>();
		}

		 base.useProp();
	}
}
