/*
 * Traps the target in a bubble for a while. init reads the duration from ps[0] and the owner from
 * ps[1], sets a fixed five-second DestroyMe, starts DurationEffect and posts the effect manually
 * with the owner. DurationEffect spawns the bubble prefab, freezes the target slightly raised and
 * kinematic, and plays Restrict. After the duration it swaps the bubble child for the explode
 * child, waits 0.3 seconds, releases the target and calls DestroyMe. onRemoveEffect also clears
 * the prefab and kinematic flag and stands the hero up.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// 福袋抽风，魔法泡泡效果。
/// </summary>
public class MagicBubbleEffect : DebuffEffect
{
    float duration;
    Hero target;
    GameObject force;
    /// <summary>
    /// -1 means no server-side prefab exists. DestroyForce checks for this.
    /// </summary>
    int forceId = -1;
    public override void init(params object[] ps)
    {
        base.init();
        duration = (float)ps[0];
        Hero ower = (Hero)ps[1];
        target = this.GetComponent<Hero>();
        // This timer ignores duration. With a duration above 4.7 seconds, it fires before the
        // coroutine's own DestroyMe.
        Invoke("DestroyMe", 5);
        StartCoroutine(DurationEffect());
        if (target.faceManager != null)
        {
            target.faceManager.SetHeroFace(HeroFaceManager.FaceType.Lazy);
        }
        target.PostPropEffectManual(this, false, false, ower);
    }

    IEnumerator DurationEffect()
    {
        Vector3 pos = new Vector3(0, 0, 0);
        Transform stunHolder = this.GetComponent<Hero>().currentView.ShieldHolder;
        string prefab = "Client/Props/PropEffect/MagicBubble";



        if (SparkNetwork.isServer)
        {
            forceId = target.battleManager.serverBattleManger.ServerInstantiatePrefab(prefab, pos, networkView.viewID, 1);
        }
        else
        {
            force = RMDEMO_Client.Instance.prefabInstantiate(prefab, string.Empty, pos, networkView.viewID, stunHolder, 1);
        }
        target.CanGrab = false;
        target.CanStand = false;
        target.Controllable = false;
        target.cachedRigidBody2D.velocity = Vector3.zero;
        // Raises the hero by 0.1 before the body turns kinematic, so the bubble holds it just off
        // its current spot.
        target.cachedTransform.position = target.cachedTransform.position + new Vector3(0, 0.1f, 0);
        // Kinematic mode stops physics from moving the body. Both the coroutine end and
        // onRemoveEffect turn it off again.
        target.cachedRigidBody2D.isKinematic = true;
        yield return null;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "Restrict");
        yield return new WaitForSeconds(duration);
        // force is only set on clients, so the server skips the bubble and explode toggles.
        if (force != null)
        {
            force.FindChild("bubble").SetActive(false);
        }
        if (force != null)
        {
            force.FindChild("explode").SetActive(true);
        }
        yield return new WaitForSeconds(0.3f);
        DestroyForce();
        target.cachedRigidBody2D.isKinematic = false;
        target.CanGrab = true;
        target.CanStand = true;
        target.Controllable = true;
        DestroyMe();


    }
    /// <summary>
    /// Handles both sides: it destroys the client object if one exists and the server id if one was
    /// assigned.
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
        // Skips cleanup when init never ran, because target and the prefab would not be set.
        if (!isInited) return;
        base.onRemoveEffect();
        DestroyForce();
        target.cachedRigidBody2D.isKinematic = false;
        animationBroadcaster.playAnimation("ViewHolder", target.playerAnimator, "run");
        target.HeroGetUp();
    }

    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.PetSkill; }
    }
}
