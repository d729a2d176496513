/*
 * Client-side prop box that grants a battle prop when a hero touches it. For Player and AI heroes,
 * the configured propBaseId, possibly rewritten by the two delegates, is resolved to a concrete
 * id, using a rank-weighted random pick where needed. That id is offset by the hero's battle level
 * and passed to trySetProp, and SetPropTarget copies the scripted overrides onto the new prop.
 * Other heroes only take a proxy pickup in PVP. After a grant, HideBox hides the box for a time
 * that depends on the mode, and colliderHeros limits each hero to two pickups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PickupProp : SparkBehaviour,IHideable {

    /// <summary>
    /// Per-hero limit enforced through colliderHeros; once a hero has two recorded contacts with
    /// this box, further contacts are ignored.
    /// </summary>
    private const int MAX_PICKUP_TIMES = 2;

    /// <summary>
    /// Seconds the box stays hidden after a grant in PVP; BOX_HIDE_TIMEPVE below is the PVE value.
    /// </summary>
    private const float BOX_HIDE_TIMEPVP = 3f;

    private const float BOX_HIDE_TIMEPVE = 1f;

    public delegate int ChangUniqueToNormal<T1, T2> (T1 arg1, T2 arg2);

    public delegate bool ChangeNormalToUnique<T> (T obj);

    /// <summary>
    /// BUTT means no fixed prop, so a weighted random available prop is drawn. Unique asks the hero
    /// for its unique prop.
    /// </summary>
    public PropBaseId propBaseId = PropBaseId.BUTT;

    /// <summary>
    /// A single entry becomes the picked propMissile1's MissileTarget; more entries are passed on
    /// as its whole target list.
    /// </summary>
    public List<Hero> missileTarget;

    /// <summary>
    /// -1 leaves the prop's own value unchanged; morphTime and ShieldTime follow the same rule.
    /// </summary>
    public int missileStunTime = -1;

    public Hero[] MorphTarget;

    public int morphTime = -1;

    public int ShieldTime = -1;

    /// <summary>
    /// When set, only this hero can pick the box.
    /// </summary>
    public Hero Target { get; set; }

    /// <summary>
    /// When true, only AI whose AITag appears in trigAiTag may pick the box, and a null list blocks
    /// every AI.
    /// </summary>
    public bool ConfigAiTrig;

    public List<string> trigAiTag;

    public bool CanPlayerTrig = true;

    public Animator anim;

    /// <summary>
    /// Shared by every box: loaded and cloned once, on the first Player pickup, then reused.
    /// </summary>
    public static GameObject pickUpEffect;

    /// <summary>
    /// Called for BUTT boxes; returning true turns the pickup into the hero's unique prop.
    /// </summary>
    public ChangeNormalToUnique<Hero> changeNormalToUnique;

    /// <summary>
    /// Called for Unique boxes; its return value becomes the new prop base id.
    /// </summary>
    public ChangUniqueToNormal<Hero, int> changUniqueToNormal; 

	private Dictionary<Hero,int> colliderHeros = new Dictionary<Hero, int>();
    /// <summary>
    /// First child of the box, toggled to show or hide it.
    /// </summary>
    private GameObject showHideTarget;

    /// <summary>
    /// Records an outside setVisible(false), so HideBox does not show a box that was hidden from
    /// outside.
    /// </summary>
    private bool isSetUnVisble = false;

    private bool isHide = false;

    public void Awake()
    {
        if (cachedTransform.childCount > 0)
        {
            showHideTarget = cachedTransform.GetChild(0).gameObject;
        }
    }

    /// <summary>
    /// While HideBox runs, a request to show is ignored and the box stays hidden until the timer
    /// ends. The requested state is still stored in isSetUnVisble.
    /// </summary>
    public void setVisible(bool visible)
    {
        if (showHideTarget != null)
        {
            if (isHide && visible)
            {
                return;
            }

            showHideTarget.SetActive(visible);
        }

        isSetUnVisble = !visible;
    }

    void OnTriggerEnter2D(Collider2D other)
	{
        // Pickups are resolved only on the client; the server returns at once.
        if (SparkNetwork.isServer)
        {
            return;
        }

        var hero = other.GetComponent<Hero>();
		if(hero == null ) return;

        // Heroes that are neither Player nor AI only take a proxy pickup, only outside PVE, and
        // the box then hides for the PVP time.
        if (!(hero is Player) && !(hero is AI))
        {
            var clientBattleMngr = SparkSingleton<ClientBattleManager>.Instance;
            if (!clientBattleMngr.IsPVE)
            {
                if (hero.CanPickUpPropProxy)
                {
                    StartCoroutine(HideBox(BOX_HIDE_TIMEPVP));
                    hero.PickUpPropProxy();
                }
            }
            return;
        }

        bool isPlayer = (hero is Player) && CanPlayerTrig;
        bool isAI = (hero is AI) && canAITrig((AI)hero);

        if (!isPlayer && !isAI)
        {
            return;
        }

		if (Target != null && hero != Target) 
		{
			return;
		}

        bool specialProp = false;

        PropBase uniquePropBase = null;

        // A hero not yet in colliderHeros, or with fewer than MAX_PICKUP_TIMES contacts, may pick;
        // a third contact by the same hero is ignored.
        if (!colliderHeros.ContainsKey(hero) || colliderHeros[hero] < MAX_PICKUP_TIMES)
        {
            PropBaseId propBaseId = this.propBaseId;
            var avaliablePropIds = hero.heroAttr.GetAvilablePropBaseId();
            int getPropId = (int)PropBaseId.BUTT;

            if (hero is Player)
            {

                // The effect plays for the Player before it is known whether a prop is actually
                // granted.
                PlayPickupEffect((int)propBaseId);
            }

            // The delegates can rewrite the id: a Unique box can become a normal id, and a BUTT
            // box can become Unique. The second case also sets specialProp for the buff event
            // below.
            if (propBaseId == PropBaseId.Unique)
            {
                if (changUniqueToNormal != null)
                    propBaseId = (PropBaseId)changUniqueToNormal(hero, (int)propBaseId);
            }
            else if (propBaseId == PropBaseId.BUTT)
            {
                if (changeNormalToUnique != null)
                {
                    if (changeNormalToUnique(hero))
                    {
                        specialProp = true;
                        propBaseId = PropBaseId.Unique;
                    }
                }
            }

            // A Unique id tries the hero's unique prop. A fixed id is kept if the hero has it
            // available, and otherwise replaced by a weighted random available id. BUTT draws at
            // random. An empty or null available list ends the pickup before it is counted.
            if (propBaseId == PropBaseId.Unique)
            {
                uniquePropBase = hero.trySetUniqueProp();
                getPropId = (int)propBaseId;
            }
            else if (propBaseId != PropBaseId.BUTT)
            {
                getPropId = (int)propBaseId;
                if (!avaliablePropIds.Contains(getPropId))
                {
                    if (avaliablePropIds == null || avaliablePropIds.Count == 0)
                    {
                        return;
                    }
                    
                    getPropId = GetRandomProp(hero, avaliablePropIds);
                }
            }
            else
            {
                if (avaliablePropIds == null || avaliablePropIds.Count == 0)
                {
                    return;
                }

                getPropId = GetRandomProp(hero, avaliablePropIds);
            }

            // If the hero had no unique prop to give, fall back to a weighted random available
            // prop.
            if (propBaseId == PropBaseId.Unique && uniquePropBase == null)
            {
                if (avaliablePropIds == null || avaliablePropIds.Count == 0)
                {
                    return;
                }

                getPropId = GetRandomProp(hero, avaliablePropIds);
            }

            // NoProp and BUTT mean there is nothing to grant. Otherwise the battle level is added
            // to the base id; for example, base 10 at level 2 requests prop 12.
            if (getPropId != (int)PropBaseId.NoProp && getPropId != (int)PropBaseId.BUTT)
            {
                var level = hero.heroAttr.GetBattlePropLevel(getPropId);

				Spark.SparkLog.Log(hero.name + " picked base prop id = " + getPropId + ",battle level = " + level);

                uniquePropBase = hero.trySetProp(getPropId + level);

                SetPropTarget(uniquePropBase);

            }





            // The box hides only when a prop object was actually created, for 3 seconds in PVP and
            // 1 second in PVE.
            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            {
                if (uniquePropBase != null)
                {
                    StartCoroutine(HideBox(BOX_HIDE_TIMEPVP));
                }
            }
            else
            {
                if (uniquePropBase != null)
                {
                    StartCoroutine(HideBox(BOX_HIDE_TIMEPVE));
                }
            }
                        
            // The count grows even when no prop was granted, so an attempt that yields nothing
            // still uses up one of the two pickups.
            if (colliderHeros.ContainsKey(hero))
            {
                colliderHeros [hero]++;
            } else
            {
                colliderHeros.Add(hero, 1);
            }

            // play the pick audio/////////
            if ((hero is Player) && uniquePropBase != null)
            {
                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.getProp);

                // A pickup promoted to unique by the delegate posts buff 103, with the hero's
                // UniquePropId as its parameter.
                if (specialProp)
                {
                    BuffActiveData data;
                    data.buffId = 103;
                    data.param = hero.heroAttr.UniquePropId;
                    SparkNotificationExtension.PostEvent(this, EvtType.OnBuffEffectActive, 
                        ClientBattleManager.Evt2String[EvtType.OnBuffEffectActive], data);
                }
            }
        }
    }

    /// <summary>
    /// Hides the box for duringTime seconds: it turns off the collider and the visual and clones a
    /// PickupProp_die effect under the box. Afterwards it destroys the effect and re-enables the
    /// collider, and brings the visual back only if setVisible has not hidden it in the meantime.
    /// </summary>
    IEnumerator HideBox(float duringTime)
    {
        isHide = true;

        var collider = GetComponent<BoxCollider2D>();
        collider.enabled = false;

        if (showHideTarget != null)
        {
            showHideTarget.SetActive(false);
        }

        var tmpObj = SparkExtensions.Clone(Resources.Load<GameObject>("Client/Props/PickupProp_die"));

        SparkExtensions.setParent(tmpObj, this.transform, 1f);

        tmpObj.transform.localPosition = Vector3.zero;
        tmpObj.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(duringTime);

        Destroy(tmpObj);

        collider.enabled = true;

        if (!isSetUnVisble && showHideTarget != null)
        {
            showHideTarget.gameObject.SetActive(true);
        }

        isHide = false;
    }

    private bool canAITrig(AI ai)
    {
        if (!ConfigAiTrig)
        {
            return true;
        }
        if (trigAiTag == null)
        {
            return false;
        }
        return trigAiTag.Contains(ai.AITag);
    }

    /// <summary>
    /// Moves each particle system of the shared effect to this box and emits two particles from
    /// each, so one effect instance serves every box.
    /// </summary>
    private void PlayPickupEffect(int propId)
    {
        if (pickUpEffect == null)
        {
            pickUpEffect = Resources.Load<GameObject>("Client/Props/PropEffect/pickUpEffect");
            pickUpEffect = SparkExtensions.Clone(pickUpEffect);
        }

        var particleSystems = pickUpEffect.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].transform.position = cachedTransform.position;
            particleSystems[i].Emit(2);
        }

        if (anim != null)
        {
            anim.Play("PickUp");
        }
    }
    /// <summary>
    /// One random source shared by every box for weighted picks.
    /// </summary>
    public static System.Random rnd = new System.Random();

	/// <summary>
	/// Each available id gets the weight for the hero's rank, stored as a running total, and the
	/// first id whose total exceeds a random number below the sum wins. For example, weights 2, 3,
	/// 5 give totals 2, 5, 10, and a roll of 4 picks the second id. If every weight is zero,
	/// Next(0) returns 0, no entry matches, and a uniform random id is used.
	/// </summary>
	private int GetRandomProp(Hero hero,List<int> propList)
	{
	    var probTable = new Dictionary<int, int>();

	    int rank;

	    // With more than four heroes, rank 1 stays 1, the last rank becomes 4 and every rank in
	    // between becomes 3. Otherwise the rank is capped at 4.
	    if (SparkSingleton<ClientBattleManager>.Instance.Heros.Count > 4)
	    {
            rank = SparkSingleton<ClientBattleManager>.Instance.GetHeroRank(hero);

            if (rank == SparkSingleton<ClientBattleManager>.Instance.Heros.Count)
            {
                rank = 4;
            }
            else if (rank == 1)
            {
                rank = 1;
            }
            else
            {
                rank = 3;               
            }
	    }
	    else
	    {
            rank = SparkSingleton<ClientBattleManager>.Instance.GetHeroRank(hero);

            if (rank > 4)
            {
                rank = 4;
            }
	    }

	    OneRankData rankProb = PropProbability.Instance.GetOneRankData(rank);
	    int totalWt = 0;
	    for (int i = 0; i < propList.Count; ++i)
	    {
	        // Weights are indexed by store index, not by base id.
	        int storeIndx = PropConfigData.BaseId2StoreIndex(propList[i]);
	        int wt = rankProb.weight[storeIndx];

	        totalWt += wt;

	        probTable.Add(propList[i], totalWt);
	    }

	    int desiredPropBaseId = -1;

	    int randomNumber = rnd.Next(totalWt);

	    foreach (var prob in probTable)
	    {
	        if (randomNumber < prob.Value)
	        {
	            desiredPropBaseId = prob.Key;
	            break;
	        }
	    }

        if(desiredPropBaseId == -1)
        {
            desiredPropBaseId = propList[rnd.Next(propList.Count)];
        }
		
		return desiredPropBaseId;
	}

    /// <summary>
    /// Copies this box's scripted overrides onto the prop just created. Prop types with no matching
    /// override, or a null prop, are left unchanged.
    /// </summary>
    private void SetPropTarget(PropBase prop)
    {


        if (prop is propMissile1)
        {
            if (missileTarget != null)
            {
                if (missileTarget.Count == 1)
                {
                    (prop as propMissile1).MissileTarget = missileTarget[0];
                }
                else
                {
                    (prop as propMissile1).targets = missileTarget;
                }
            }
            if (missileStunTime != -1)
            {
                (prop as propMissile1).MissileAttackValue = missileStunTime;
            }
        }
        if (prop is propMorph1)
        {
            if (MorphTarget != null && MorphTarget.Length != 0)
            {
                (prop as propMorph1).morphHeros = MorphTarget;
            }
            if (morphTime != -1)
            {
                (prop as propMorph1).speedDown.duration = morphTime;
            }
        }
        if ((prop is propShield1) && ShieldTime != -1)
        {
            (prop as propShield1).duration = ShieldTime;
        }
    }
}
