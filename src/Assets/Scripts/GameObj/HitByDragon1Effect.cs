/*
 * Stuns the Hero on this object for STUN_TIME seconds: ps[0] must be the casting Hero, and init
 * zooms the camera, starts the stun animation, schedules DestroyMe and shows a surprised face.
 */
using UnityEngine;

/// <summary>
/// 冰封大炎龙落地震地 (Dragon1.PushDownSkill): 附近地面上的对手被震晕一会儿。参数: 施放者。
/// </summary>
public class HitByDragon1Effect : StunEffect
{
    private const float STUN_TIME = 1.0f;

    public override void init(params object[] ps)
    {
        isInited = true;
        CamZommIn();

        Hero owner = (Hero)ps[0];
        target = GetComponent<Hero>();

        StartCoroutine(playAnimation());
        Stun();

        Invoke("DestroyMe", STUN_TIME);

        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Surprise);
        }
        target.PostPropEffectManual(this, false, false, owner);
    }
}
