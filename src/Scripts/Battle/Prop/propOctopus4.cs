/*
 * Trap using trap4 prefabs: attackValue comes from element 6 and ration from arry1[1], while
 * duration keeps its current value.
 */
using UnityEngine;

public class propOctopus4 : propOctopus1 
{
	public override void useProp ()
	{
		prefabPath = "Client/Props/trap4";
		serverPrefab = "Server/Props/trap4";
		base.useProp ();
	}

	protected override void CalcAttackValue()
	{
		double[] attackArray = new double[7];
		double[] arry1 = new double[7];
        owner.heroAttr.GetOctopusAttackValue(ref attackArray, ref arry1);
		attackValue = owner.heroAttr.GetPropAttackByAddtion((float)attackArray[6],propType);
		speedDown.ration = (float)arry1[1];
    }
}
