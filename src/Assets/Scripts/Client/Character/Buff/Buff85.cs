/*
 * Keeps Buff83's timing but, while active, adds addPer of max stamina every second. The coroutine
 * stops when stamina next drops; the stamina it adds is a gain, so it does not cancel itself.
 */
using UnityEngine;
using System.Collections;

public class Buff85 : Buff83 {
	
	private bool isActived = false;
	
	Coroutine count;

	protected override void ActiveBuff()
	{
		if(isActived)return;
		count = StartCoroutine(AddStamina());
		isActived = true;
	}
	
	protected override void CancelBuff()
	{
		if(!isActived)return;
		StopCoroutine(count);
		isActived = false;
	}
	
	private IEnumerator AddStamina()
	{
		// Computed once per activation, so a change in max stamina takes effect only after the
		// next activation.
		float add = addPer * owner.maxStamina;
		while(true)
		{
			yield return new WaitForSeconds(1f);
			owner.Stamina += add;
			owner.NotifyStaChange(add);
		}
	}
}
