/*
 * Behaves like Machine2 but fires propMissileMecha2 missiles in place of propMissileMecha.
 * PetDestroy also removes a pending component of that type.
 */
using System.Collections;
using UnityEngine;

public class Machine3 : Machine2
{
	protected override IEnumerator WillShot()
	{
		while (true)
		{
			Hero target = GetMissileTarget();
			if (target == null)
			{
				break;
			}
			propMissileMecha2 missileMecha = this.owner.cachedGameObject.AddComponent<propMissileMecha2>();
			missileMecha.MissileTarget = target;
			yield return new WaitForSeconds(USE_MISSILE_TIME);
			missileMecha.useProp();
			missileMecha.DestroyMe();
		}
	}

	protected override void PetDestroy()
	{
		base.PetDestroy();
		Object.Destroy(this.owner.cachedGameObject.GetComponent<propMissileMecha2>());
	}
}
