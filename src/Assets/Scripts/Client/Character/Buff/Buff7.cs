/*
 * Reuses Buff5 with its index property overridden to 2.
 */
using UnityEngine;

public class Buff7 : Buff5 {
	protected override int index{
		get{return 2;}
	}
}
