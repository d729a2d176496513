/*
 * Morph that differs only in using the MorphEffect5 hit effect.
 */
using UnityEngine;

public class propMorph5 : propMorph1 
{
	public override void useProp()
	{
		heroHitEffect = "MorphEffect5";
		base.useProp();
	}
}
