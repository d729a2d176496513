/*
 * A homing missile's impact handling: the missile either bounces to a new target or applies a
 * timed hit effect and explodes. At Start it installs explodeEffect as the AutoTrackHero callback
 * and marks a targeted Player as aimed at. On impact it clears that mark, then lets MissileReflect
 * redirect the missile if the hit hero carries a reflecting Buff86. Otherwise it reports the hit,
 * posts EVENT_MISSILE_HIT and calls setPropEffect with a duration scaled by the hero's missile
 * defence. Finally the missile is destroyed, through uLink on the server or locally on clients.
 * Subclasses override explodeEffect, explode and the sound to vary the hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplodeEffect1 : SparkBehaviour
{
    public static string EVENT_MISSILE_HIT = "onMissileHit";
    public SpeedDownSt SpeedDown;
    float _missileAttackValue;
    float _staAttackValue;
    //the give STA  Attack ratation Ex:0.8，0.9   
    public float attValueRation = 1;
    public string HitEffect = string.Empty;

    /// <summary>
    /// Zero counts as unset, so a missile with no configured value reads 1 here and feeds 1 into
    /// the hero's prop-defence duration calculation.
    /// </summary>
    public float missileAttackValue
    {
        get
        {
            return _missileAttackValue == 0 ? 1f : _missileAttackValue;
        }
        set
        {
            _missileAttackValue = value;
        }
    }
    /// <summary>
    /// Same zero-means-unset rule with a fallback of 17; setting 0 on purpose still reads back as
    /// 17.
    /// </summary>
    public float StaAttackValue
    {
        get
        {
            return _staAttackValue == 0 ? 17 : _staAttackValue;
        }
        set
        {
            _staAttackValue = value;
        }
    }

    protected AutoTrackHero track;
    /// <summary>
    /// Must run before any hit, since it installs explodeEffect as the tracker's callback;
    /// AddMissileAim here pairs with the RemoveMissileAim that opens every explodeEffect override.
    /// </summary>
    void Start()
    {
        track = GetComponent<AutoTrackHero>();
        track.missileExplodeEffect = explodeEffect;

        Player target = track.missileTarget as Player;
        if (target != null)
        {
            target.AddMissileAim();
        }
    }

    /// <summary>
    /// hero may be null when the missile explodes without hitting a hero; then only the aim is
    /// cleared and the explosion plays, with no event, effect or sound.
    /// </summary>
    virtual protected void explodeEffect(Hero hero)
    {
        Player target = track.missileTarget as Player;
        if (target != null)
        {
            target.RemoveMissileAim();
        }

        // Returning before TargetHit and explode keeps a reflected missile alive and flying toward
        // its new target.
        if (MissileReflect(hero))
            return;

        // Only the side owning the hit hero's network view reports TargetHit, so each hit is
        // reported by one side.
        if (hero != null && hero.networkView.isOwner)
        {
            track.TargetHit();
        }

        StartCoroutine(explode());
        if (hero != null)
        {
            this.PostEvent(EVENT_MISSILE_HIT, EVENT_MISSILE_HIT, new ConditionType105.PropInfo(track.missileOwner, hero, 1));
            float time = hero.heroAttr.GetPropDefenceByAddtion(missileAttackValue, PropType.Missile);

            AttackSt attack = new AttackSt(StaAttackValue, attValueRation, track.missileOwner);
            // The default is written back into the field, so later hits by this instance reuse it.
            if (string.IsNullOrEmpty(HitEffect))
                HitEffect = "MissileHitEffect1";
            hero.setPropEffect(HitEffect, attack, time);
            PlaySound(hero);
            Spark.SparkLog.Log("Prop Control Time:" + time + "effect =" + HitEffect);
        }
    }

    /// <summary>
    /// True only when the hit hero's Buff86 reports a reflect and at least one hero remains after
    /// removing the missile owner, the hit hero and the owner's friends. Example: among five heroes
    /// where the owner has one friend, the two remaining enemies are the candidates and one is
    /// picked at random.
    /// </summary>
    protected bool MissileReflect(Hero hero)
    {
        if (hero == null)
            return false;
        Buff86 buff86 = hero.GetComponent<Buff86>();
        if (buff86 != null && buff86.IsMissileReflect(hero))
        {
            List<Hero> heros;
            if (SparkNetwork.isServer)
            {
                // Copied into a new list so the Remove calls below leave the battle manager's own
                // collection unchanged.
                heros = new List<Hero>(hero.battleManager.Heros);
            }
            else
            {
                heros = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
            }
            heros.Remove(track.missileOwner);
            heros.Remove(hero);
            heros = track.missileOwner.RemoveFriends(heros);
            if (heros.Count == 0)
                return false;
            Hero newTarget = heros.PickRandom();
            track.ResetTrack(newTarget, track.missileOwner);
            ShowReflectEffect(hero);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Spawns the reflect visual under the hit hero's shield holder, rotated about z, with a
    /// 180-degree flip when the missile lies left of the hero.
    /// </summary>
    void ShowReflectEffect(Hero hero)
    {
        float angle = UnityEngine.Vector2.Angle((UnityEngine.Vector2)hero.cachedTransform.position, (UnityEngine.Vector2)cachedTransform.position) * Mathf.Rad2Deg;
        if (cachedTransform.position.x < hero.cachedTransform.position.x)
        {
            angle += 180;
        }
        GameObject effect = Resources.Load<GameObject>("Client/Props/PropEffect/MissileReflect").Clone();
        effect.setParent(hero.currentView.ShieldHolder);
        effect.transform.localRotation = Quaternion.Euler(Vector3.forward * angle);
    }

    virtual protected AudioManager.SoundType explodeSound
    {
        get { return AudioManager.SoundType.bomb; }
    }

    /// <summary>
    /// Clients only: the sound plays when the local Player is the target or the shooter, or when
    /// the target is within 15 units of the local Player.
    /// </summary>
    virtual protected void PlaySound(Hero target)
    {
        if (SparkNetwork.isServer)
            return;

        AutoTrackHero track = GetComponent<AutoTrackHero>();
        if (target is Player || track.missileOwner is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(explodeSound);
        }
        else if((target.cachedTransform.position - Player.Instance.cachedTransform.position).magnitude < 15f)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(explodeSound);
        }
    }

    /// <summary>
    /// Stopping the body keeps the missile in place while the explosion child plays for one second;
    /// the tail is hidden only after that wait.
    /// </summary>
    virtual protected IEnumerator explode()
    {
        cachedRigidBody2D.velocity = Vector3.zero;

        GameObject view = cachedGameObject.FindChild("view");
        if (view != null)
        {
            view.SetActive(false);
        }

        Transform explodeMissile = cachedTransform.Find("explode");
        if (explodeMissile != null)
        {
            explodeMissile.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(1);

        GameObject tail = cachedGameObject.FindChild("tail");
        if (tail != null)
        {
            tail.SetActive(false);
        }

        DestroyMissile();
    }

    /// <summary>
    /// The server destroys through uLink so the removal reaches every client; a client only removes
    /// its local copy.
    /// </summary>
    protected void DestroyMissile()
    {
        if (SparkNetwork.isServer)
        {
            uLink.Network.Destroy(cachedGameObject);
        }
        else
        {
            DestroyObject();
        }
    }
}
