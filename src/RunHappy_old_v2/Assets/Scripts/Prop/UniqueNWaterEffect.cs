/*
 * Keeps a water wall buff for ps[0] seconds, or 3 seconds without a parameter, and then removes
 * itself. canApplyWith returns false only against FinishEffect, and canStackWith returns false
 * only against another UniqueNWaterEffect.
 */
using UnityEngine;

// 水幕墙: duration 秒内导弹打不中 (MissileHitEffect.canApplyWith)
public class UniqueNWaterEffect : PropEffect
{
	public override void init (params System.Object[] ps)
	{
		var duration=(ps.Length>0)?(float)ps[0]:3f;
		Invoke("DestroyMe",duration);
	}

	protected override void onRemoveEffect ()
	{
	}

	public override bool canApplyWith (PropEffect otherEffect)
	{
		if(otherEffect is FinishEffect){
			return false;
		}
		return true;
	}

	public override PropEffectType EffectType {
		get {
			return PropEffectType.Buff;
		}
	}

	public override bool canStackWith (PropEffect otherEffect)
	{
		if(otherEffect is UniqueNWaterEffect){
			return false;
		}
		return true;
	}
}
