/*
 * Base bird mount. For player and AI owners it subscribes to the prop-effect-added notification,
 * and whenever a debuff is added with its own owner as sender, it applies a one-second effect to
 * that owner. PlayEffect spawns the bird's skill effect under SkillHolder through the client
 * helper.
 */
using UnityEngine;

/// <summary>
/// 迅猛鸡
/// </summary>
public class Bird1 : Mount
{
    public Transform SkillHolder;

    public override void init(Hero owner,float speedRatio)
    {
    	base.init(owner,speedRatio);
        if (owner is Player || owner is AI)
        {
            // The string names the handler method; owners that are neither Player nor AI never
            // subscribe.
            NotificationCenter.DefaultCenter().AddObserver(this, "OnPropEffectAdd");
        }
    }

    protected virtual void OnPropEffectAdd(Notification e)
    {
        EvtPropEffectAddData data = (EvtPropEffectAddData)e.data;

        Hero sender = (Hero)e.sender;
        // Notifications sent by other heroes are ignored, and so are buffs on the owner.
        if (data.addEffect.EffectType == PropEffectType.Debuff && sender == owner)
        {
            owner.setPropEffect("NewRankRecordEffect", 1.0f);
        }
    }

    void PlayEffect()
    {
		if (SparkNetwork.isServer)
			return;
		
        string effectPath = "Client/Pet/skill/chocobo1skill";

        if (SparkNetwork.isServer && owner is AI)
        {
            owner.battleManager.serverBattleManger.ServerInstantiatePrefab(effectPath, Vector3.zero, owner.networkView.viewID, (int)OptType.PET_SKILL);
			
            return;
        }
        GameObject skillEffect = RMDEMO_Client.Instance.prefabInstantiate(effectPath, string.Empty, Vector3.zero, owner.networkView.viewID, SkillHolder, (int)OptType.PET_SKILL);
    }
}
