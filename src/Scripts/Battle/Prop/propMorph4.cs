/*
 * Morph that differs only in using the MorphEffect4 hit effect.
 */
using UnityEngine;

public class propMorph4 : propMorph1 
{
	public override void useProp()
	{
		heroHitEffect = "MorphEffect4";
		base.useProp();
	}
}
