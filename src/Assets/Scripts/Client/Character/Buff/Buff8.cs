/*
 * Reuses Buff6 with its index property overridden to 2.
 */
using UnityEngine;

public class Buff8 : Buff6 {
	protected override int index{
		get{return 2;}
	}
}
