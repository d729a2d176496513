/*
 * Morph that differs only in using the MorphEffect2 hit effect.
 */
using UnityEngine;

public class propMorph2 : propMorph1 
{
	public override void useProp()
	{
		heroHitEffect = "MorphEffect2";
		base.useProp();
	}
}
