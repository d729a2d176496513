/*
 * Buff91's periodic prop grant, using the ElectricTrap prop type and posting buff id 92.
 */
using UnityEngine;

public class Buff92 : Buff91 {
	
	protected override int propBaseId{
		get{return (int)PropType.ElectricTrap;}
	}
	
	protected override int buffId{
		get{return 92;}
	}
}
