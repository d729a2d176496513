/*
 * Damage-over-time debuff on the hero it is attached to. init records the attacker from the
 * AttackSt in ps[0], and Start grabs the victim and runs Poisoning. Poisoning spawns the fire
 * prefab, halves max speed, and calls AttackValue after each full second for three seconds before
 * calling DestroyMe. onRemoveEffect destroys the fire and restores speed with the same 0.5 factor.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 鬼火效果
/// </summary>
public class GhostFireEffect : DebuffEffect
{
    /// <summary>
    /// Amount passed to reduceStamina on each damage tick.
    /// </summary>
    private const float attackPercent = 0.06f;
    private Hero Victim;
    private Hero Attacker;
    private GameObject fire;
    private GhostFireEffectAddSpeed addSpeedComp;
    int skillId;
    void Start()
    {
        Victim = GetComponent<Hero>();
        StartCoroutine("Poisoning");

    }

    public override void init(params object[] ps)
    {
        base.init(ps);
        // ps[0] must be an AttackSt. Only its owner is kept.
        AttackSt attackSt = (AttackSt)ps[0];
        Attacker = attackSt.owner;
    }
    IEnumerator Poisoning()
    {
        float EventTime = Time.time;
        float StartTime = Time.time;
        InstantiateFire();

        Deceleration();
        // A tick needs more than one second since the last one, so a three-second run typically
        // deals two ticks: near 1 s and near 2 s.
        while (Time.time - StartTime < 3f)
        {
            if (Time.time - EventTime > 1f)
            {
                AttackValue();
                EventTime = Time.time;
                yield return null;
            }
            yield return null;
        }
        DestroyMe();
    }

    /// <summary>
    /// 持续伤害
    /// </summary>
    void AttackValue()
    {
        Victim.reduceStamina(attackPercent, 1, Victim);

    }
    void Deceleration()
    {
        Victim.changeMaxSpeed(0.5f);

    }

    void RebackSpeed()
    {
        Victim.restoreMaxSpeed(0.5f);
    }

    /// <summary>
    /// 生成火焰
    /// </summary>
    void InstantiateFire()
    {
        string path = "Client/Props/HeroOctopus/ghostBall";
        string server_path = "Sever/Props/HeroOctopus/ghostBall";
        // The server tracks the prefab by id. The client also passes the server path and parents
        // the fire under the view's OctopusHolder.
        if (SparkNetwork.isServer)
        {
            skillId = Victim.battleManager.serverBattleManger.ServerInstantiatePrefab(path, Vector3.zero, Victim.networkView.viewID, 3);
        }
        else
        {
            fire = RMDEMO_Client.Instance.prefabInstantiate(path, server_path, Vector3.zero, Victim.networkView.viewID, Victim.GetComponentInChildren<ViewHolder>().OctopusHolder, 3);
        }
    }
    #region IPropEffect 成员
    protected override void onRemoveEffect()
    {
        if (SparkNetwork.isServer)
        {
            Victim.battleManager.serverBattleManger.serverDestroyGO(skillId);

        }
        else
        {
            UnityEngine.Object.Destroy(fire);
        }
        // Uses the same 0.5 factor as Deceleration, so the halving is undone.
        RebackSpeed();
    }

    public override DebuffEffectType DebuffType
    {
        // Reports the Unique debuff type.
        get { return DebuffEffectType.Unique; }
    }
    #endregion
}
