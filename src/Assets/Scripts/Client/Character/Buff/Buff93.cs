/*
 * Buff91's periodic prop grant, using the Smoke prop type and posting buff id 93.
 */
using UnityEngine;

public class Buff93 : Buff91 {

	protected override int propBaseId{
		get{return (int)PropType.Smoke;}
	}
	
	protected override int buffId{
		get{return 93;}
	}
}
