/*
 * Buff91's periodic grant, with the prop picked at random from allProps on every propBaseId read.
 * An entry of 999 routes the grant to the unique prop.
 */
using UnityEngine;

public class Buff96 : Buff91
{
	private System.Collections.Generic.List<int> allProps=new System.Collections.Generic.List<int>(){999, (int)PropType.Missile,(int)PropType.PropUseEvade, (int)PropType.Smoke,(int)PropType.ElectricTrap,(int)PropType.TowerAttack,(int)PropType.Shield,(int)PropType.Gravity};

	protected override int propBaseId{
		get{return allProps.PickRandom<int>();}
	}
	
	protected override int buffId{
		get{return 96;}
	}
}
