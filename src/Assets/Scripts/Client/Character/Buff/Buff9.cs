/*
 * Reuses Buff5 with its index property overridden to 3.
 */
using UnityEngine;

public class Buff9 : Buff5 {
	protected override int index{
		get{return 3;}
	}
}
