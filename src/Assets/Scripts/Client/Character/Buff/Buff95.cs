/*
 * Buff91's periodic prop grant, using the Gravity prop type and posting buff id 95.
 */
using UnityEngine;

public class Buff95 : Buff91 {

	protected override int propBaseId{
		get{return (int)PropType.Gravity;}
	}
	
	protected override int buffId{
		get{return 95;}
	}
}
