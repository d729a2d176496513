/*
 * Buff91's periodic prop grant, using the Shield base id and posting buff id 94.
 */
using UnityEngine;

public class Buff94 : Buff91 {
		
	protected override int propBaseId{
		get{return (int)PropBaseId.Shield;}
	}
	
	protected override int buffId{
		get{return 94;}
	}
}
