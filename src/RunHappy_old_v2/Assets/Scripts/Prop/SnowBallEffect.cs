/*
 * A stumble debuff that also sets the Lazy face and reports the Unique debuff type.
 */
using UnityEngine;

// 雪球的减速效果
public class SnowBallEffect : StumbleEffect
{
	public override void init (params object[] ps)
	{
		base.init (ps);
		
		if(target.faceManager!=null){
			target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
		}
	}
	
	public override DebuffEffectType DebuffType {
		get {
			return DebuffEffectType.Unique;
		}
	}
}
