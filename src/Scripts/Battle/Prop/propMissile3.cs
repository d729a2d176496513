/*
 * Missile using its own prefabs whose attack value reads element 4 of the attribute array, while
 * SpeedDown keeps its existing values.
 */
using UnityEngine;
using Spark;

public class propMissile3 : propMissile1
{
	public override void useProp() 
	{ 
		clientPrefab = "Client/Props/missile3";
		serverPrefab = "Server/Props/missile3";
		attValueRation = 1.0f;
		base.useProp();
	}

	protected override void CalcAttackValue()
	{
		double[] attackArray = new double[7];
		double[] arry1 = new double[7];
        missileOwner.heroAttr.GetMissileAttackValue(ref attackArray, ref arry1);
		MissileAttackValue = missileOwner.heroAttr.GetPropAttackByAddtion((float)attackArray[4],propType);
	}
}
