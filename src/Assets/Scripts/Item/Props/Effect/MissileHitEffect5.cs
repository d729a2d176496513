/*
 * Freezing missile hit. init reads the duration from ps[1] and the owner from the AttackSt in
 * ps[0], rewards the owner like the other missile hits, sets the Lazy face, and plays the frozen
 * sound for a Player. DurationEffect spawns the ice prefab under ShieldHolder and takes away grab,
 * stand and control. Item use is left alone. It stops the body and plays the tie animation at the
 * end of the frame. After the duration it removes the prefab, gives control back and calls
 * DestroyMe. onRemoveEffect clears the prefab, stands the hero up and plays run.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 变冰冻的导弹效果
/// </summary>
public class MissileHitEffect5 : DebuffEffect
{
    float duration;
    Hero target;
    GameObject force;
    private bool isBestUseMissile;
    /// <summary>
    /// -1 means no server prefab exists. DestroyForce checks for this.
    /// </summary>
    int forceId = -1;
    public override void init(params object[] ps)
    {
        base.init();
        duration = (float)ps[1];
        target = this.GetComponent<Hero>();
        StartCoroutine(DurationEffect());
        Hero ower = ((AttackSt)ps[0]).owner;
        // The flag comes from canStackWith, so it must have seen a SpeedUpEffect1 before init for
        // the reward.
        if (ower != null && isBestUseMissile)
        {
            ower.BestUsePropAddEnergy((int)DebuffType);
        }
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }
        if (target is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.frozen);

        }

    }

    IEnumerator DurationEffect()
    {
        Transform stunHolder = this.GetComponent<Hero>().currentView.ShieldHolder;
        string prefab = "Client/Props/PropEffect/MissileEffect5";
        if (SparkNetwork.isServer)
        {
            forceId = target.battleManager.serverBattleManger.ServerInstantiatePrefab(prefab, Vector3.zero, networkView.viewID, 1);
        }
        else
        {
            force = RMDEMO_Client.Instance.prefabInstantiate(prefab, string.Empty, Vector3.zero, networkView.viewID, stunHolder, 1);
        }
        target.CanGrab = false;
        target.CanStand = false;
        target.Controllable = false;
        target.cachedRigidBody2D.velocity = Vector3.zero;
        // Waits until the end of the current frame before switching to the tie animation.
        yield return new WaitForEndOfFrame();
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "tie");
        yield return new WaitForSeconds(duration);
        DestroyForce();
        target.CanGrab = true;
        target.CanStand = true;
        target.Controllable = true;
        DestroyMe();

    }
    /// <summary>
    /// The server destroys the tracked id and clients the local object. Each check skips what this
    /// side never created.
    /// </summary>
    void DestroyForce()
    {
        if (force != null)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(force);

        }
        if (forceId != -1)
        {
            target.battleManager.serverBattleManger.serverDestroyGO(forceId);
        }
    }

    protected override void onRemoveEffect()
    {
        // Skips cleanup when init never ran, because target would be null.
        if (!isInited) return;
        base.onRemoveEffect();
        DestroyForce();
        target.HeroGetUp();
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run");
    }

    /// <summary>
    /// 是否能击中防护
    /// </summary>
    /// <param name="otherEffect"></param>
    /// <returns></returns>
    public override bool canStackWith(PropEffect otherEffect)
    {
        // Records that a SpeedUpEffect1 was present, for the reward in init. The answer itself
        // comes from the base class.
        if (otherEffect is SpeedUpEffect1)
        {
            isBestUseMissile = true;
        }
        return base.canStackWith(otherEffect);
    }
    /// <summary>
    /// 导弹击中效果
    /// </summary>
    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.Missile; }
    }
}
