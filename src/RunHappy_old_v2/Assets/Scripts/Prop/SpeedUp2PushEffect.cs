/*
 * A stumble effect that reports the SpeedUp2 debuff type.
 */
using UnityEngine;

// 推时的加速度效果
public class SpeedUp2PushEffect :StumbleEffect
{
	public override DebuffEffectType DebuffType {
		get {
			return DebuffEffectType.SpeedUp2;
		}
	}
}
