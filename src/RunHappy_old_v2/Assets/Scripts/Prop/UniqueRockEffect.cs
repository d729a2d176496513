/*
 * Runs for ps[0] seconds, or HeroAttribute.ROCK_DURATION without a parameter, and then removes
 * itself. canApplyWith refuses only FinishEffect, and canStackWith refuses DebuffEffect and
 * another UniqueRockEffect.
 */
using UnityEngine;

// 坚不可摧: duration 秒内减益效果加不上 (DebuffEffect.canApplyWith), 加上时去掉身上的减益;
// 持续中再用一次重新计时 (Reset)
public class UniqueRockEffect : PropEffect
{
	private float duration;

	public override void init (params System.Object[] ps)
	{
		duration=(ps.Length>0)?(float)ps[0]:HeroAttribute.ROCK_DURATION;
		Invoke("DestroyMe",duration);
	}

	/// <summary>
	/// Cancelling first leaves a single pending DestroyMe, so a reset 2 s into a 5 s rock ends it 5
	/// s after the reset, not at the first deadline.
	/// </summary>
	public void Reset(){
		CancelInvoke("DestroyMe");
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
		if(otherEffect is DebuffEffect || otherEffect is UniqueRockEffect){
			return false;
		}
		return true;
	}
}
