/*
 * Trap using trap2 prefabs whose calculation sets attackValue from element 0 and a duration scaled
 * from a fixed 4f, leaving ration as it is.
 */
using UnityEngine;

public class propOctopus2 : propOctopus1 
{

	public override void useProp ()
	{
		prefabPath = "Client/Props/trap2";
		serverPrefab = "Server/Props/trap2";
		base.useProp ();
	}

	protected override void CalcAttackValue()
	{
		double[] attackArray = new double[7];
		double[] arry1 = null;
        owner.heroAttr.GetOctopusAttackValue(ref attackArray, ref arry1);
		attackValue = owner.heroAttr.GetPropAttackByAddtion((float)attackArray[0],propType);
		speedDown.duration = owner.heroAttr.GetPropAttackByAddtion(4f,propType);
	}
}
