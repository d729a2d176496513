/*
 * Applies a stun. init plays vertigo one frame later, calls Stun to spawn a vertigo ring and take
 * away control and standing, then schedules DestroyMe after ps[1] seconds, or 1 s by default. The
 * server creates the ring through the server battle manager and keeps its id, while clients create
 * it under the hero's VertigoHolder and keep the object. Removal restores standing, control and
 * the run animation, and destroys whichever ring record is set.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 眩晕特效
/// </summary>
public class StunEffect : DebuffEffect
{
    protected Hero target;
    private GameObject vertigo;
    /// <summary>
    /// -1 means no server-side ring was created; onRemoveEffect checks it before calling
    /// serverDestroyGO.
    /// </summary>
    private int vertigoId = -1;

    public StunEffect()
        : base()
    { }

    public override void init(params object[] ps)
    {
        base.init();

        float time = ps.Length > 1 ? (float)ps[1] : 1.0f;
        target = GetComponent<Hero>();

        Hero sender = ((AttackSt)ps[0]).owner;

        StartCoroutine(playAnimation());
        Stun();

        Invoke("DestroyMe", time);

    }

    /// <summary>
    /// Protected so subclasses can reuse it; PushEffect5 calls it without going through this init.
    /// </summary>
    protected void Stun()
    {
        //生成眩晕的光环
        string targetPath = "Client/Props/PropEffect/VertigoEffect";
        if (SparkNetwork.isServer)
        {
            vertigoId = target.battleManager.serverBattleManger.ServerInstantiatePrefab(targetPath, Vector3.zero, networkView.viewID,
                                                              (int)PrefabTag.EffectLayer);
        }
        else
        {
            vertigo = RMDEMO_Client.Instance.prefabInstantiate(targetPath, string.Empty, Vector3.zero, networkView.viewID,
                                             target.currentView.VertigoHolder, (int)PrefabTag.EffectLayer);
        }

        target.Controllable = false;
        target.CanStand = false;

    }

    protected IEnumerator playAnimation()
    {
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "vertigo", false);
    }

    protected override void onRemoveEffect()
    {
        if (!isInited)
        {
            return;
        }
        base.onRemoveEffect();
        target.CanStand = true;
        target.Controllable = true;
        //恢复动画控制器
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run", false);
        if (vertigo != null)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(vertigo);
        }
        if (vertigoId != -1)
        {
            target.battleManager.serverBattleManger.serverDestroyGO(vertigoId);
        }
    }

    public override DebuffEffectType DebuffType
    {
        get
        {
            return DebuffEffectType.PetSkill;
        }
    }
}
