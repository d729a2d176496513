/*
 * Magnet with its own hit effect and trigger that also computes speedDown before the push is sent.
 */
using UnityEngine;
using Spark;

public class propMagnet3 : propMagnet1 
{
	public override void useProp()
	{
		heroHitEffect = "MagnetEffect3";
		trigOverHead = "Client/Props/magnet3";
		base.useProp();
	}

	protected override void CalcAttackValue()
	{
		double[] attackArray = new double[7];
		double[] arry1 = new double[7];
        owner.heroAttr.GetMagnetAttackValue(ref attackArray, ref arry1);
		pushForce = owner.heroAttr.GetPropAttackByAddtion((float)attackArray[3],propType);
		// Duration scales element 1 like pushForce; ration reads arry1[0], hence the allocated
		// array.
		speedDown.duration  = owner.heroAttr.GetPropAttackByAddtion((float)attackArray[1],propType);
		speedDown.ration = (float)arry1[0];
	}
}
