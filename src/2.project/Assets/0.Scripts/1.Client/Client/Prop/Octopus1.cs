/*
 * A trap prop that slows and damages heroes entering its trigger, and the base for the Octopus
 * variants. Its values come from the network-instantiation stream, and it scales by the owner's
 * trapRangeAddRation. When AutoDestroy is set, it removes itself after 30 seconds. Each hero is
 * hit once: OctopusHit plays an animation and SetOctopusEffect applies the effect.
 * SetOctopusEffect adds the owner's Buff110 bonuses for that hit only and then restores the base
 * values.
 */
using System;
using System.Collections.Generic;
using uLink;
using UnityEngine;

public class Octopus1 : SparkBehaviour, INetworkInstantiatedCallback
{
    internal Hero owner;
    public SpeedDownSt speedDown;
    public float attackValue;
    public float StaAttackValue;
    List<Hero> hittedHeros = new List<Hero>();
    public bool AutoDestroy = true;

    void Start()
    {
        cachedRigidBody2D.centerOfMass = Vector2.zero;
        if (AutoDestroy)
        {
            Invoke("DestroyOctopus", 30f);
        }

        // Example: trapRangeAddRation 0.5 makes the trap 1.5 times its current scale.
        if (owner != null && owner.heroAttr.trapRangeAddRation > 0)
        {
            cachedTransform.localScale *= (1 + owner.heroAttr.trapRangeAddRation);
        }
    }

    void DestroyOctopus()
    {
        if (SparkNetwork.isServer)
        {
            DestroyNetworkObject();
        }
        else
        {
            DestroyObject();
        }
    }

    #region InitFromBitStream
    public void OnNetworkInst(uLink.BitStream ps)
    {
        InitFromBitStream(ps);
    }

    /// <summary>
    /// Fields must be read in the order the spawner wrote them: attack value, slow duration, slow
    /// ratio, base attack, then the owner's view ID, which is resolved to the owner Hero.
    /// </summary>
    void InitFromBitStream(uLink.BitStream stream)
    {
        attackValue = stream.Read<float>();
        speedDown.duration = stream.Read<float>();
        speedDown.ration = stream.Read<float>();
        StaAttackValue = stream.Read<float>();
        uLink.NetworkViewID ownerViewID = stream.Read<uLink.NetworkViewID>();
        owner = this.GetComponentByViewID<Hero>(ownerViewID);
    }
    #endregion

    void OnTriggerEnter2D(Collider2D other)
    {
        Spore spore = other.GetComponent<Spore>();
        // Only an Octopus3 reacts to a Spore, triggering it and playing the hit animation; the
        // hero checks below still run for the same collider.
        if (spore != null && this is Octopus3)
        {
            spore.TrigOctopus(this);
            OctopusHit();
        }

        Hero hero = other.GetComponent<Hero>();
        if (hero == null || hero == owner || hittedHeros.Contains(hero))
        {
            return;
        }

        // On the server, AI heroes are filtered with IsFriend. Every other Player or AI case goes
        // to the else branch and is checked against the client battle manager's heroes minus the
        // owner's friends. A trap without an owner hits anyone.
        if (SparkNetwork.isServer && hero is AI)
        {
            if (owner != null && owner.IsFriend(hero))
                return;
            hittedHeros.Add(hero);
            OctopusHit();
            SetMiniCam(hero);
            SetOctopusEffect(hero);
        }
        else if (hero is Player || hero is AI)
        {
            bool triger = false;
            if (owner == null)
            {
                triger = true;
            }
            else
            {
                // A hero is hit only if it is in this filtered list, so a hero absent from the
                // client battle manager is skipped.
                List<Hero> others = owner.RemoveFriends(SparkSingleton<ClientBattleManager>.Instance.Heros);
                if (others.Contains(hero))
                {
                    triger = true;
                }
            }
            if (triger)
            {
                hittedHeros.Add(hero);
                OctopusHit();
                SetOctopusEffect(hero);
                SetMiniCam(hero);
                PlaySound(hero);
            }
        }
    }

    private void PlaySound(Hero target)
    {
        if (target is Player && this is Octopus1)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.spray);
        }
    }

    void SetMiniCam(Hero hero)
    {
    }

    protected virtual void OctopusHit()
    {
        var animation = GetComponentInChildren<Animator>();
        if (animation != null)
        {
            animation.Play("octopus_jump");
        }
    }

    /// <summary>
    /// Example: base duration 2 with a Buff110 control bonus of 1 gives 3 to the defence
    /// calculation. A result of 0 falls back to 2 seconds and a zero ratio to 0.25. Duration and
    /// StaAttackValue are restored afterwards so the bonus applies to this hit only.
    /// </summary>
    protected virtual void SetOctopusEffect(Hero hero)
    {
        float baseDuration = speedDown.duration;
        float baseStaAttack = StaAttackValue;
        AdjustValueByOwnerBuff(hero);
        float speedDownDuration = hero.heroAttr.GetPropDefenceByAddtion(speedDown.duration, PropType.Octopus);
        float speedRation = speedDown.ration;
        if (speedDownDuration == 0)
        {
            speedDownDuration = 2f;
        }
        if (speedRation == 0)
        {
            speedRation = 0.25f;
        }
        AttackSt attack = new AttackSt(StaAttackValue, 1, owner);
        hero.setPropEffect("OctopusEffect1", attack, speedDownDuration, speedRation);
        speedDown.duration = baseDuration;
        StaAttackValue = baseStaAttack;
    }

    /// <summary>
    /// Changes the fields in place: the control bonus is added to the slow duration and
    /// StaAttackValue is multiplied by one plus the attack ratio, so 20 with ratio 0.5 becomes 30.
    /// </summary>
    protected virtual void AdjustValueByOwnerBuff(Hero hitHero)
    {
        if (owner == null)
            return;
        Buff110 buff = owner.GetComponent<Buff110>();
        if (buff == null)
            return;
        speedDown.duration += buff.GetControlAdd(hitHero);
        StaAttackValue += StaAttackValue * buff.GetAttactAddRation(hitHero);
    }
}
