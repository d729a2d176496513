/*
 * Trap using trap3 prefabs that computes only attackValue, from element 3, leaving speedDown
 * untouched.
 */
using UnityEngine;

public class propOctopus3 : propOctopus1 
{
	public override void useProp ()
	{
		prefabPath = "Client/Props/trap3";
		serverPrefab = "Server/Props/trap3";
		base.useProp ();
	}
	protected override void CalcAttackValue()
	{
		double[] attackArray = new double[7];
		double[] arry1 = null;
        owner.heroAttr.GetOctopusAttackValue(ref attackArray, ref arry1);
		attackValue = owner.heroAttr.GetPropAttackByAddtion((float)attackArray[3],propType);
	
	}
}
