/*
 * Same mount-triggered prop chance as Buff71, but it grants prop id 1060.
 */
using UnityEngine;

public class Buff72 : Buff71 {
	protected override int baseId {
		get{return 1060;}
	}
}
