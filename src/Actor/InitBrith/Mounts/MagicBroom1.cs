/*
 * Shows the broom's tail effect on init and, on destroy, removes the flyControl component if one
 * is set.
 */
using UnityEngine;

public class MagicBroom1 : Mount
{
	public Transform tailEffect;

	private FlyControl flyControl;

	public override void init(Hero owner, float speedRatio)
	{
		base.init(owner, speedRatio);
		tailEffect.gameObject.SetActive(true);
	}

	protected override void PetDestroy()
	{
		base.PetDestroy();
		if (flyControl != null)
		{
			Object.Destroy(flyControl);
		}
	}
}
