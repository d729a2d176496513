/*
 * Client component on a hero that streams its position to the server. Start adds ClientSyncTime
 * for heroes that are not AI. ChangeSyncFrequency restarts the repeating position send at a new
 * interval and may play a one-time appear effect. resyncTime resynchronizes the uLink clock behind
 * a static flag, so overlapping requests collapse into one.
 */
using Spark;
using System.Collections;
using UnityEngine;
using URunFramework;

/// <summary>
/// 客户端同步参数
/// </summary>
public class ClientSync : SparkBehaviour
{
    private Hero hero;
    /// <summary>
    /// 出场特效是否播放
    /// </summary>
    private bool played = false;

    /// <summary>
    /// Looks up the Hero component on first access and caches it.
    /// </summary>
    private Hero targetHero
    {
        get
        {
            //GetComponent的Hero
            if (hero == null)
            {
                hero = GetComponent<Hero>();
            }
            return hero;
        }
    }

    void Start()
    {
        if (!(targetHero is AI))
        {
            //添加时间同步
            cachedGameObject.AddComponent<ClientSyncTime>();
        }
    }

    //调用SendPostionToServer
    public void ChangeSyncFrequency(float t)
    {
        // Only a Player-tagged hero on the Character layer sends positions.
        if (targetHero.tag != "Player" || targetHero.cachedGameObject.layer != LayerMask.NameToLayer("Character"))
        {
            return;
        }
        // Cancelling first keeps repeated calls from stacking schedules.
        CancelInvoke("SendPostionToServer");
        //每隔t秒调用SendPositon...
        InvokeRepeating("SendPostionToServer", 0, t);
        StartCoroutine(playAppearEffect());
    }

    //玩家出场特效
    IEnumerator playAppearEffect()
    {
        // The effect plays only when rewardPVPType is 6, never for IsBlackMan heroes, and only
        // once per component.
        if (PVPPrepareMenu.rewardPVPType != 6)
        {
            yield break;
        }
        if (targetHero.IsBlackMan)
        {
            yield break;
        }
        if (played)
        {
            yield break;
        }
        GameObject effect = Resources.Load<GameObject>("Client/Character/Effect/appearEffect").Clone();
        effect.transform.position = cachedTransform.position;
        effect.transform.localScale = Vector3.one;
        // The hero view appears 0.3 seconds after the effect spawns, and the effect is destroyed 3
        // seconds after that.
        yield return new WaitForSeconds(0.3f);
        targetHero.ShowView();
        played = true;
        yield return new WaitForSeconds(3);
        Destroy(effect);
    }

    protected virtual void SendPostionToServer()
    {
        if (networkView.isOwner)
        {
            // Position and velocity are sent with the fixed network time in milliseconds.
            var time = SparkNetwork.fixedNetworkTimeInMillis;
            SparkNetworkView.clientUnreliableCall(networkView, "HandlePostionSync", (Vector2)cachedTransform.position, cachedRigidBody2D.velocity, time);
        }
    }
    static bool resyncing = false;
    [RPC]
    public void resyncTime()
    {
        StartCoroutine(doResyncTime());
    }
    public static IEnumerator doResyncTime()
    {
        // The flag is static and shared by all instances, so a request during the one-second wait
        // is dropped.
        if (resyncing)
        {
            yield break;
        }
        resyncing = true;

        SparkLog.Log("resyncTime...");
        uLink.Network.ResynchronizeClock(0.5f);
        yield return new WaitForSeconds(1.0f);
        resyncing = false;
    }
}
