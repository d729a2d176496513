/*
 * Morph that differs only in using the MorphEffect3 hit effect.
 */
using UnityEngine;

public class propMorph3 : propMorph1 
{
	public override void useProp()
	{
		heroHitEffect = "MorphEffect3";
		base.useProp();
	}
}
