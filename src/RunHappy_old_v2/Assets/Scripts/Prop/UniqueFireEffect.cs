/*
 * A missile-hit debuff that reports the Unique debuff type.
 */
using UnityEngine;

// 火神，自动追踪对方
public class UniqueFireEffect:MissileHitEffectBase
{
	public override DebuffEffectType DebuffType {
		get {
			return DebuffEffectType.Unique;
		}
	}
}
