/*
 * Runs one hero in a networked 2D race battle: its speed and jump limits, climbing, stamina and
 * energy meters, carried props, prop effects, mounts and morphs, and the attribute buffs it starts
 * with. Awake turns equipment, star-unlocked skills, props and battle buffs into BuffData lists.
 * InitHeroAttr filters those lists and InitBattleBuff attaches them as components; later,
 * InitPropCount creates the prop slots and grants the start prop. Most [RPC] methods follow one
 * routing pattern: the server relays to the owner or to the other clients, the owning client
 * applies the change and echoes it, and a proxy forwards the call to the server, while AI heroes
 * are handled directly on the server. Hits enter through setPropEffect, whose CanDieEffectAdded
 * step subtracts stamina and decides death; energy earned from props and hits pays for tryMount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RestSharp;
using RalbeTia.Models;
using uLobbyClient;
using RalbeTia.GameConfig;
using Spark;

/// <summary>
/// Code throughout tests `this is Player` and `this is AI` to choose between the locally controlled
/// hero, a server-side AI and a remote copy. Many members are virtual so those kinds of hero can
/// differ.
/// </summary>
public class Hero : SparkBehaviour
{
    /// <summary>
    /// Only seeds the x of maxSpeedLimitVector. FixedUpdate and the MaxSpeed setter overwrite that
    /// x with the current MaxSpeed before each use.
    /// </summary>
    public const float MAX_X_SPEED = 50f;
    public const float LEAN_SPEED_EFFECT = 1.5f;
    /// <summary>
    /// Despite its name, the code uses it as the tail's depth offset in initTail and as the alpha
    /// tween duration in SetPropHolderIcon (0.1 seconds).
    /// </summary>
    public const float LEAN_CHANGE_SPEED = 0.1f;
    /// <summary>
    /// Starting value of the jump velocity. jump() only relaunches while the upward speed is below
    /// this constant, even after JumpSpeed has been scaled, and NetWorkNotifyPropEffectAdd caps a
    /// killer's power at it.
    /// </summary>
    public const float MAX_JUMP_SPEED = 13f;
    public const float CLIMB_FRICTION = 0.9f;
    /// <summary>
    /// Multiplied by Time.deltaTime to form the Slerp fraction in FixedUpdate. At a 0.02 s step,
    /// each call closes 6% of the remaining angle.
    /// </summary>
    public const float rotationSpeed = 3f;
    /// <summary>
    /// Acts as the 0..100 scale for UI percentages. mount() posts EVENT_PLAYER_MOUNT when the
    /// passed energy reaches it, and tryDoPetSkill needs PetEnergy at or above it.
    /// </summary>
    public const float MAX_ENERGY = 100f;
    /// <summary>
    /// Marks a hero with no team. IsFriend then treats every other hero as an enemy.
    /// </summary>
    public const int ID_OF_NO_GROUP = -1;

    public const string EVENT_GET_START_PROP = "onPlayerGetStartProp";
    public const string EVENT_PLAYER_INIT_BUFFS = "onPlayerInitBuffs";
    /// <summary>
    /// These object keys are used only by identity, as event ids for
    /// SparkNotificationExtension.PostEvent, so each needs a single shared instance.
    /// </summary>
    public static object EVENT_PLAYER_MOUNT = new object();
    public static object EFFECT_ADD = new object();
    /// <summary>
    /// Seconds after a successful tryMount before canCancleMount turns true again.
    /// </summary>
    private const float MOUNT_CD = 1.5f;
	public static object EVENT_PROP_STEEL = new object();

    /// <summary>
    /// Raw backing value. Writes through the Stamina property are clamped to 0..maxStamina, while
    /// direct writes (as in InitHeroAttr) are not.
    /// </summary>
    public float stamina;
    public float maxStamina;
    public BattleManager battleManager;

    [HideInInspector]
	public HeroAttribute heroAttr;
	private RunMotor _motor;
    [HideInInspector]
    public HeroEffectManager effectManger;
    [HideInInspector]
    public HeroFaceManager faceManager;
    private Transform wandHolder;
    /// <summary>
    /// Finds the "WandHolder" child on first use. Effects such as the morph light, the jellyfish
    /// light, the magnet hit and the tail-over-head prefab are parented here, and GetPropHolder
    /// type 6 returns it.
    /// </summary>
    public Transform WandHolder
    {
        get
        {
            if (wandHolder == null)
            {
                wandHolder = cachedTransform.Find("WandHolder");
            }
            return wandHolder;
        }
    }
	protected Transform missileHolder;
	/// <summary>
	/// Lazily finds the "MissileHolder" child. It backs GetPropHolder type 7 and
	/// SetMissileHolderImg.
	/// </summary>
	public Transform MissileHolder
	{
		get
		{
			if (missileHolder == null)
			{
				missileHolder = this.transform.Find("MissileHolder");
			}
			return missileHolder;
		}
	}
    protected Transform propHolder;
    /// <summary>
    /// Invoked once for each air jump, after the air-jump effect plays. Ground jumps and climbing
    /// jumps do not invoke it.
    /// </summary>
    public System.Action AirJumpCallBack;
    /// <summary>
    /// Change this only through MaxSpeed, so that maxSpeedLimitVector and the current velocity stay
    /// in step.
    /// </summary>
    protected float maxSpeed = 50f;
    /// <summary>
    /// Change this only through JumpSpeed, so that commonJumpVector.y, which jump() actually
    /// applies, follows it.
    /// </summary>
    protected float jumpSpeed = 13f;
    /// <summary>
    /// Set through RunStatus, so the ground smoke follows it. Start assigns the field directly,
    /// which leaves the smoke untouched.
    /// </summary>
    private HeroRunStatus runStatus;
    private bool isOnGround = true;
    private bool controllable = true;
    private bool climbing;
    private float climbSpeed;
    /// <summary>
    /// Holds the battle buff ids from the network battle info, for the battle menu's InitHeroBuff.
    /// Only InitNetworkHero assigns it, so it stays null on the PVE path.
    /// </summary>
    private List<int> startBuff;
    private GameObject tail;
    protected float ySpeed;
    /// <summary>
    /// Reused by FixedUpdate to hold the slope's up direction, so no new vector is built each step.
    /// </summary>
    private Vector3 upVec = new Vector3(0f, 1f, 0f);

    private Transform _viewTrans;
    public Transform viewTrans
    {
        get
        {
            if (_viewTrans == null)
            {
                _viewTrans = transform.Find("ViewHolder");
            }
            return _viewTrans;
        }
    }
	internal Animator playerAnimator = null;
	internal Animator currentAnimator = null;

    /// <summary>
    /// Clamps every write to the range 0..maxStamina. With maxStamina 100, setting 120 stores 100
    /// and setting -5 stores 0. Damage code reads the result to decide death.
    /// </summary>
    public float Stamina
    {
        get
        {
            return stamina;
        }
        set
        {
            stamina = value;
            if (stamina < 0)
            {
                stamina = 0;
            }
            stamina = stamina > maxStamina ? maxStamina : stamina;
        }
    }

    /// <summary>
    /// Besides storing the limit, this trims the current horizontal velocity at once if it already
    /// exceeds the new limit, keeping the vertical speed. Example: velocity (60, 3) and MaxSpeed
    /// set to 40 gives (40, 3).
    /// </summary>
    public float MaxSpeed
    {
        get
        {
            return maxSpeed;
        }
        set
        {
            maxSpeed = value;
            maxSpeedLimitVector.x = value;
            if (cachedRigidBody2D.velocity.x > value)
            {
                maxSpeedLimitVector.y = cachedRigidBody2D.velocity.y;
                cachedRigidBody2D.velocity = maxSpeedLimitVector;
            }
        }
    }

    /// <summary>
    /// Cached on first access. changeMaxSpeed, changeBasePower, transformation and the CanStand
    /// setter all read and write its Power, BasePower and enabled flag.
    /// </summary>
    protected RunMotor runMotor
    {
        get
        {
            if (_motor == null)
            {
                _motor = GetComponent<RunMotor>();
            }
            return _motor;
        }
    }

    public float InitGravityScale
    {
        get;set;
    }

    public float InitLinearGrag
    {
        get;set;
    }

    /// <summary>
    /// Ground smoke plays only while the status is Run. Any other status stops it, and the
    /// IsOnGround setter also checks for Run before restarting the smoke.
    /// </summary>
    public HeroRunStatus RunStatus
    {
        get
        {
            return runStatus;
        }
        set
        {
            runStatus = value;
            if (value == HeroRunStatus.Run)
            {
                if (effectManger != null)
                {
                    effectManger.PlayGroundSmoke();
                }
            }
            else
            {
                if (effectManger != null)
                {
                    effectManger.StopGroundSmoke();
                }
            }
        }
    }

    /// <summary>
    /// Keeps commonJumpVector.y equal to the jump speed, so the next jump() uses the new value.
    /// changeJumpSpeed and restoreJumpSpeed scale it by multiplication and division.
    /// </summary>
    public float JumpSpeed
    {
        get
        {
            return jumpSpeed;
        }
        set
        {
            jumpSpeed = value;
            commonJumpVector.y = value;
        }
    }

	/// <summary>
	/// doJump returns without jumping while this is false. startRun and HeroGetUp set it true, and
	/// DisableControl clears it.
	/// </summary>
	public virtual bool Controllable 
    {
		get {
			return controllable;
		}
        set
        {
            controllable = value;
        }
    }
    /// <summary>
    /// 能否使用道具。
    /// </summary>
    public virtual bool CanUseItem
    {
        // When false, tryUseProp refuses props except the Buff1015 unique-water case, and the
        // three black-man skills refuse too. unMorph turns it back on.
        get;set;
    }
    /// <summary>
    /// 是否允许召唤宠物和魔法变身
    /// </summary>
    public bool CanMountPet
    {
        // tryMount returns at once while this is false. unMorph sets it back to true.
        get;set;
    }
    /// <summary>
    /// Allows one extra jump in mid-air. jump() checks it together with airJumped.
    /// </summary>
    public bool CanAirJump
    {
        get;set;
    }
    /// <summary>
    /// A black-man hero cannot pick up props or mount, and its energy is reported to the UI through
    /// OnBlackManEnergyAdd instead of OnSkillValueAdd.
    /// </summary>
    public bool IsBlackMan
    {
        get;set;
    }
    /// <summary>
    /// Allows one air jump between resets. It is cleared on landing (IsOnGround setter), on
    /// starting a climb (Climbing setter) and by resetAirJump.
    /// </summary>
    private bool airJumped = false;
    
    public void resetAirJump()
    {
        airJumped = false;
    }

    protected SmoothPositionSync posSync;
    protected virtual void Awake()
    {
        HeroInit init = GetComponent<HeroInit>();
        // Only a non-server client in a PVP battle registers heroes with ClientBattleManager. A
        // black-man hero is registered through SetPVPBlackMan instead of the PVP hero list.
        if (!SparkNetwork.isServer && !ClientBattleManager.Instance.IsPVE)
        {
            if (!init.initData.battleInfo.isBlackMan)
            {
                ClientBattleManager.Instance.addPVPHero(this, (int)(init.initData.heroId));
            }
            else
            {
                ClientBattleManager.Instance.SetPVPBlackMan(this, (int)(init.initData.heroId));
            }
        }
        heroAttr = GetComponent<HeroAttribute>();
        maxEnergy = MAX_ENERGY;
        CanUseItem = true;
        CanMountPet = true;
        CanAirJump = true;
        IsBlackMan = false;

        // AI heroes stop here. They skip buff collection, InitHeroAttr and the battle-menu
        // listener below, so their attributes must be set elsewhere.
        if (this is AI)
        {
            return;
        }

        // The server and PVP clients build buffs from the network battle info. Only PVE reads the
        // local UserData.
        if (SparkNetwork.isServer)
        {
            InitNetworkHero();
        }
        else if (ClientBattleManager.Instance.IsPVE)
        {
            // PVE collects buffs from equipment first; the unlocked skills and owned props are
            // appended after it.
            List<BuffData> buffList = HeroEquip2Buff(UserData.Instance.GetEquipsData(UserData.Instance.currentHeroCfg));
            if (PlayerConfig.Instance != null)
            {
                // The extra stamina from PlayerConfig is applied only on the PVE path.
                heroAttr.ExtraStamia = PlayerConfig.Instance.playerExtraStamia;
            }

            List<BuffData> heroSkillBuff = HeroSkill2Buff(UserData.Instance.CurrentHero);
            if (heroSkillBuff != null)
            {
                buffList.AddRange(heroSkillBuff);
            }

            UserData userData = UserData.Instance;
            List<BuffData> propBuff = HeroProps2Buff(userData.getPropIds());
            if (propBuff != null)
            {
                buffList.AddRange(propBuff);
            }
            // PVE passes 0 as the start prop, so initStartProp grants nothing for a PVE hero.
            InitHeroAttr(userData.CurrentHero, userData.CurrentPet, 0, userData.tail, buffList, userData.getPropIds());
        }
        else
        {
            InitNetworkHero();
        }

        SparkNotification.Instance.AddListener(this, EvtType.OnBattleMenuInitFinish);
    }

    /// <summary>
    /// The sender is cast with `as`, so a sender that is not a BattleMenuLogic gives null. The
    /// skill bar starts at Energy / maxEnergy, for example 30 / 100 = 0.3.
    /// </summary>
    public virtual void onBattleMnuInitFinish(SparkEvent e)
    {
        BattleMenuLogic battleUi = e.sender as BattleMenuLogic;
        battleUi.InitHeroBuff(startBuff, this);
        battleUi.InitSkillValue(Energy / maxEnergy);
    }

    /// <summary>
    /// Builds the buff list from network data in a fixed order: equipment (empty on the server),
    /// star-unlocked skills, battle props, then the battle buff ids. It ends by calling
    /// InitHeroAttr with the mapped start prop.
    /// </summary>
    void InitNetworkHero()
    {
        HeroInit init = GetComponent<HeroInit>();
        CurrentBattleInfo myInfo = init.initData.battleInfo;
        List<BuffData> buffList = NetWorkHeroEquip2Buff((int)init.initData.heroId);

        List<BuffData> heroSkillBuff = HeroSkill2Buff(myInfo.CurrentHeroData);
        if (heroSkillBuff != null)
        {
            buffList.AddRange(heroSkillBuff);
        }

        List<BuffData> propBuff = HeroProps2Buff(myInfo.battleProps.ToArray());
        if (propBuff != null)
        {
            buffList.AddRange(propBuff);
        }

        // Negative buff ids are flipped in place, writing back into myInfo.buffs. Because of this,
        // the startBuff list and the posted init-buffs event also see the positive id; for example
        // -205 becomes 205.
        for(int i = 0; i < myInfo.buffs.Count; i++){
            if (myInfo.buffs[i] < 0)
            {
                myInfo.buffs[i] = -myInfo.buffs[i];
            }
            OneBuff oneBuff = ItemBuffConfig.Instance.get(myInfo.buffs[i]);
            if (oneBuff == null)
            {
                continue;
            }
            BuffData buffData = new BuffData();
            buffData.buffId = oneBuff.buffId;
            // The buff level is shifted down by two. Level 2 gives addLevel 0, the first upVal
            // entry; level 1 gives -1, which InitBattleBuff treats as the base value with no
            // upgrade.
            buffData.addLevel = oneBuff.lv - 2;
            buffList.Add(buffData);
        }
        // This keeps a reference to the same list, so the sign fixes above show up in startBuff.
        startBuff = myInfo.buffs;
        if (myInfo.buffs != null && myInfo.buffs.Count > 0)
        {
            SparkNotificationExtension.PostEvent(this, EVENT_PLAYER_INIT_BUFFS, EVENT_PLAYER_INIT_BUFFS, myInfo.buffs);
        }
        if (myInfo.startProp < 0)
        {
            myInfo.startProp = -myInfo.startProp;
        }
        // The start prop id is made positive the same way, then mapped through ItemConfig before
        // it reaches InitHeroAttr.
        int startProp = ItemConfig.Instance.GetStartProp(myInfo.startProp);
        InitHeroAttr(myInfo.CurrentHeroData, myInfo.CurrentPetData, startProp, myInfo.tail, buffList, myInfo.battleProps.ToArray());
	}

	List<BuffData> NetWorkHeroEquip2Buff(int userId)
    {
        // On the server, equipment gives no buffs at all. HeroEquip2Buff and HeroProps2Buff return
        // empty lists there too.
        if (SparkNetwork.isServer)
        {
            return new List<BuffData>();
        }

        //从clientBattleManager获取英雄信息
        AccountWaitInfo accountInfo = ClientBattleManager.Instance.GetHeroInfoById(userId);
        if (accountInfo == null)
        {
            return new List<BuffData>();
        }

        List<EquipData> equipList = new List<EquipData>();
        if (accountInfo.isAI)
        {
            // AI equipment comes as a flat list of pairs, [equipId, enchant, equipId, enchant,
            // ...]. This is why the loop steps by 2 and reads the enchant at i + 1.
            List<int> aiEquips = AIEquipConfig.Instance.GetAIEquips(accountInfo.heroLv);
            for (int i = 0; i < aiEquips.Count; i += 2)
            {
                OneEquipConfig equip = EquipConfig.Instance.get(aiEquips[i]);
                EquipData tmp = new EquipData
                {
                    equip = (ushort)aiEquips[i],
                    enchant = (byte)aiEquips[i + 1],
                    attr1 = (ushort)0,
                    attr2 = (ushort)0
                };
                equipList.Add(tmp);
            }
        }
        else
        {
            // Each equip array is laid out as [present flag, equip id, enchant, attr1,
            // enchantAttr1, attr2, enchantAttr2]. A zero flag at index 0 means the slot is empty
            // and it is skipped.
            if (accountInfo.equip1[0] != 0)
            {
                equipList.Add(new EquipData
                {
                    equip = accountInfo.equip1[1],
                    enchant = (byte)accountInfo.equip1[2],
                    attr1 = accountInfo.equip1[3],
                    enchantAttr1 = (byte)accountInfo.equip1[4],
                    attr2 = accountInfo.equip1[5],
                    enchantAttr2 = (byte)accountInfo.equip1[6],
                });
            }
            if (accountInfo.equip2[0] != 0)
            {
                equipList.Add(new EquipData
                {
                    equip = accountInfo.equip2[1],
                    enchant = (byte)accountInfo.equip2[2],
                    attr1 = accountInfo.equip2[3],
                    enchantAttr1 = (byte)accountInfo.equip2[4],
                    attr2 = accountInfo.equip2[5],
                    enchantAttr2 = (byte)accountInfo.equip2[6],
                });
            }
            if (accountInfo.equip3[0] != 0)
            {
                equipList.Add(new EquipData
                {
                    equip = accountInfo.equip3[1],
                    enchant = (byte)accountInfo.equip3[2],
                    attr1 = accountInfo.equip3[3],
                    enchantAttr1 = (byte)accountInfo.equip3[4],
                    attr2 = accountInfo.equip3[5],
                    enchantAttr2 = (byte)accountInfo.equip3[6],
                });
            }
            if (accountInfo.equip4[0] != 0)
            {
                equipList.Add(new EquipData
                {
                    equip = accountInfo.equip4[1],
                    enchant = (byte)accountInfo.equip4[2],
                    attr1 = accountInfo.equip4[3],
                    enchantAttr1 = (byte)accountInfo.equip4[4],
                    attr2 = accountInfo.equip4[5],
                    enchantAttr2 = (byte)accountInfo.equip4[6],
                });
            }

        }

        // Equipment from both sources is converted by the same routine. Only the equip id and
        // enchant affect the resulting buffs.
        return HeroEquip2Buff(equipList);
    }

    /// <summary>
    /// Maps each equipment piece to one buff per configured attribute, at level enchant - 1, plus
    /// one base-level buff per ultimate attribute. Unknown equip ids are skipped, and any exception
    /// returns the buffs gathered so far.
    /// </summary>
    List<BuffData> HeroEquip2Buff(List<EquipData> equips)
    {
        List<BuffData> buffList = new List<BuffData>();
        try
        {
            if (SparkNetwork.isServer)
            {
                return buffList;
            }

            if (equips == null)
            {
                return buffList;
            }
            //洗练属性和普通属性buff
            for (int e = 0; e < equips.Count; ++e)
            {
                EquipData equipData = equips[e];
                OneEquipConfig equipCfg = EquipConfig.Instance.get(equipData.equip);
                if (equipCfg != null)
                {
                    List<int> list = new List<int>(equipCfg.attrs);
                    // BuffData is a struct (GetCfgBuffData fills one without constructing it), so
                    // every Add stores its own copy. Reusing this variable for later attributes
                    // does not change entries already added.
                    BuffData buffData = new BuffData();
                    for (int i = 0; i < list.Count; i++)
                    {
                        buffData.buffId = list[i];
                        // Enchant 3 gives addLevel 2, which selects upVal[2] in InitBattleBuff.
                        // Enchant 0 gives -1, the unupgraded base value.
                        buffData.addLevel = equipData.enchant - 1;
                        buffList.Add(buffData);
                    }
                    if (equipCfg.ultAttrs != null)
                    {
                        for (int i = 0; i < equipCfg.ultAttrs.Count; i++)
                        {
                            buffData.buffId = equipCfg.ultAttrs[i];
                            // Ultimate attributes never scale with enchant; -1 makes
                            // InitBattleBuff use the plain config value.
                            buffData.addLevel = -1;
                            buffList.Add(buffData);
                        }
                    }
                }
            }
            return buffList;
        }
        catch (Exception e)
        {
            SparkLog.LogError(e.Message + e.StackTrace);
            return buffList;
        }
    }
    

    /// <summary>
    /// Each prop id is looked up by its string form in PropUnlockConfig. Every listed attribute
    /// becomes a base-level buff, and props with no config or an empty attribute list are skipped.
    /// </summary>
    List<BuffData> HeroProps2Buff(int[] props)
    {
        List<BuffData> buffList = new List<BuffData>();
        if(SparkNetwork.isServer)
        {
            return buffList;
        }
        for (int i = 0; i < props.Length; i++)
        {
            PropUnlockConfig.OnePropUnlockConfig propConfig = PropUnlockConfig.Instance.get(props[i].ToString());
            if (propConfig == null)
            {
                continue;
            }
            if (propConfig.attrs == null || propConfig.attrs.Count == 0)
            {
                continue;
            }
            for (int j = 0; j < propConfig.attrs.Count; j++)
            {
                BuffData buffData = new BuffData();
                buffData.buffId = propConfig.attrs[j];
                buffData.addLevel = -1;
                buffList.Add(buffData);
            }
        }
        return buffList;
    }

    /// <summary>
    /// Returns one base-level buff per skill unlocked at the hero's current star level, or null
    /// when there are none, which is why callers test for null before AddRange. Unlike the other
    /// converters, it does not return early on the server.
    /// </summary>
    List<BuffData> HeroSkill2Buff(HeroData data)
    {

        List<int> unlockSkill = HeroConfigData.Instance.GetOneHeroSpecData(data.configID).GetUnlockSkill(data.star);
        if (unlockSkill == null || unlockSkill.Count == 0)
        {
            return null;
        }
        List<BuffData> buffList = new List<BuffData>();
        for (int i = 0; i < unlockSkill.Count; i++)
        {
            // Skill ids are looked up by their string form, and only the buff id of each skill
            // entry is used.
            int buffId = HeroSkillConfig.Instance[unlockSkill[i].ToString()].buffId;
            BuffData buffData = new BuffData();
            buffData.buffId = buffId;
            buffData.addLevel = -1;
            buffList.Add(buffData);
        }
        return buffList;
    }

    private ViewHolder heroView;
    protected virtual void Start()
    {
        propHolder = transform.Find("PropHolder");
        currentView = viewTrans.GetComponentInChildren<ViewHolder>();
        // The hero's own view holder is remembered here, so dismount can switch back to it after a
        // pet's holder has replaced currentView.
        heroView = currentView;
        playerAnimator = viewTrans.GetComponentInChildren<Animator>();
		currentAnimator = playerAnimator;

        if (!SparkNetwork.isServer)
        {
            effectManger = GetComponent<HeroEffectManager>();
            faceManager = GetComponent<HeroFaceManager>();
        }
        // The friction is first set to zero, but the CanStand = false that follows calls
        // changeFriction(false) again and disables the run motor. The hero therefore starts
        // gripped and still until startRun sets CanStand to true.
        changeFriction(true);
        CanStand = false;
        // The setter fires the animator bools and smoke logic for the grounded state, even though
        // the field already starts as true.
        IsOnGround = true;
        runStatus = HeroRunStatus.Ready;
        // These record the rigidbody's gravity scale and drag as they are at start.
        InitGravityScale = cachedRigidBody2D.gravityScale;
        InitLinearGrag = cachedRigidBody2D.drag;
        // If no CharacterView was assigned, it falls back to the first child of ViewHolder/View;
        // with no child it stays null.
        if (CharacterView == null)
        {
            GameObject viewHolder = SparkExtensions.FindChild(cachedGameObject, "ViewHolder/View");
            if (viewHolder.transform.childCount > 0)
            {
                CharacterView = viewHolder.transform.GetChild(0).gameObject;
            }
        }

    }
    /// <summary>
    /// A buff whose id has no BuffProperty counts as inactive, so InitHeroAttr drops it. Otherwise
    /// the property decides per hero config id.
    /// </summary>
    private bool IsBuffActive(HeroData heroData, BuffData buff)
    {
        BuffProperty buffProperty = BuffPropertyConfig.Instance.get(buff.buffId);
        if (buffProperty == null)
        {
            return false;
        }
        return buffProperty.IsBuffActive(heroData.configID);
    }
    /// <summary>
    /// Buffs are filtered and attached before heroAttr.Init runs. Stamina starts full and energy
    /// starts at heroAttr.initEnergy. The start prop is only stored here; InitPropCount grants it
    /// later.
    /// </summary>
    public void InitHeroAttr(HeroData heroData, PetData petData, int startProp, int tail, List<BuffData> buffs, int[] battleProps)
    {
        if(buffs!=null){
            buffs = buffs.FindAll(s => IsBuffActive(heroData,s));
        }
        InitBattleBuff(buffs);
        int uniqueProp = HeroConfigData.Instance.GetOneHeroSpecData(heroData.configID).uniquePropId;
        heroAttr.Init(heroData, petData, uniqueProp, battleProps);
        // Stamina is written through the field, bypassing the clamp, and always equals maxStamina
        // at this point.
        maxStamina = heroAttr.MaxStamina;
        stamina = maxStamina;
        // energyNum is 0, so even for the local player the energy is added at once, without the
        // fly animation delay. A percent of 0 adds nothing.
        addEnergy(heroAttr.initEnergy,0);
        heroAttr.startProp = startProp;
        
        initTail(tail);
    }

    public void EnableTail(bool enable)
    {
        if (tail != null)
        {
            tail.SetActive(enable);
        }
    }

    /// <summary>
    /// Does nothing on the server. Any exception, such as a missing item config or prefab, is
    /// swallowed and leaves tail null, which makes EnableTail do nothing.
    /// </summary>
    private void initTail(int tailItemId)
    {
        if (SparkNetwork.isServer)
        {
            return;
        }
        try
        {
            OneItem propData = ItemConfig.Instance[tailItemId.ToString()];
            string prefab = propData.ani;
            // This one item id adds a BuffShadow component instead of loading a tail prefab, so
            // tail stays null for it.
            if (tailItemId == 13100)
            {
                cachedGameObject.AddComponent<BuffShadow>();
            }
            else{
                tail = SparkExtensions.Clone(Resources.Load<GameObject>("Client/Character/Dress/" + prefab));
                tail.setParent(cachedTransform, 1f);
                // The tail sits 0.1 units behind the hero along the z axis.
                tail.transform.localPosition = Vector3.back * LEAN_CHANGE_SPEED;
                // The tail starts hidden; ShowView (called from startRun) turns it on.
                EnableTail(false);
            }
            
        }
        catch
        {

        }
    }

    /// <summary>
    /// Builds AI equipment buffs from the config pairs [equipId, enchant, ...]. The level adds the
    /// equipment's initial enchant: enchant 2 with an initial enchant of 1 gives addLevel 2. It
    /// returns null, not an empty list, when the config has no entry.
    /// </summary>
    protected List<BuffData> GetCfgBuffData(int heroLevel)
    {
        List<BuffData> buffList = new List<BuffData>();
        List<int> aiEquips = AIEquipConfig.Instance.GetAIEquips(heroLevel);
        if (aiEquips == null)
        {
            return null;
        }
        for (int i = 0; i < aiEquips.Count; i += 2)
        {
            OneEquipConfig equipCfg = EquipConfig.Instance.get(aiEquips[i]);
            if (equipCfg != null)
            {
                List<int> list = equipCfg.attrs;
                BuffData buffData;
                for (int j = 0; j < list.Count; j++)
                {
                    buffData.buffId = list[j];
                    buffData.addLevel = aiEquips[i + 1] - 1 + EquipConfig.Instance.GetInitEnchant(aiEquips[i]);
                    buffList.Add(buffData);
                }
            }

        }
        return buffList;
    }

    void initStartProp(int startProp)
    {
        // Zero means there is no start prop.
        if (startProp == 0)
        {
            return;
        }
        // This is true only for a start prop of 1999, which grants the hero's own unique prop
        // instead of a fixed prop id.
        if (startProp - 1000 == 999)
        {
            trySetUniqueProp();
        }
        else
        {
            trySetProp(startProp);
        }

        // Only the hero that is Player.Instance posts the start-prop event, so UI listeners see
        // the local player's start prop alone.
        if (this == Player.Instance)
        {
            SparkNotificationExtension.PostEvent(this, EVENT_GET_START_PROP, EVENT_GET_START_PROP, startProp);
        }
    }

    /// <summary>
    /// Attaches one BattleBuffBase component per buff effect type and feeds each buff's scaled
    /// value to it. It then calls addToHero on every BattleBuffBase on the object, including any
    /// already there before this call.
    /// </summary>
    protected void InitBattleBuff(List<BuffData> buffs)
    {
        if (buffs == null || buffs.Count == 0)
        {
            return;
        }
        Type compType;
        BuffProperty buffProperty;
        float val = 0;
        for (int i = 0; i < buffs.Count; i++)
        {
            val = 0;
            buffProperty = BuffPropertyConfig.Instance.get(buffs[i].buffId);
            if (buffProperty == null)
            {
                continue;
            }
            // An effect with no component mapping is logged and skipped, and so is a buff id with
            // no property.
            if (BattleBuffBase.Effect2Comp.ContainsKey(buffProperty.effect) == false)
            {
                SparkLog.LogError("buff effect Err, effect:" + buffProperty.effect.ToString());
                continue;
            }

            compType = BattleBuffBase.Effect2Comp[buffProperty.effect];
            // Buffs that map to the same component type share one component, and each of them
            // calls initValues on it in turn.
            BattleBuffBase buffCom = gameObject.GetComponent(compType) as BattleBuffBase;
            if (buffCom == null)
            {
                buffCom = gameObject.AddComponent(compType) as BattleBuffBase;
            }
            if(buffCom == null)
            {
                continue;
            }
            val = buffProperty.val;
            // addLevel below 0 keeps the base value. upType 0 multiplies and upType 1 adds.
            // Example: val 10 with upVal [1.1, 1.2, 1.5] at addLevel 2 gives 15 for upType 0 and
            // 11.5 for upType 1. A level past the end of upVal keeps the base value.
            if (buffs[i].addLevel >= 0)
            {
                if (buffProperty.upType == 0)
                {
                    if (buffs[i].addLevel < buffProperty.upVal.Count)
                    {
                        val *= buffProperty.upVal[buffs[i].addLevel];
                    }

                }
                else if (buffProperty.upType == 1)
                {
                    if (buffs[i].addLevel < buffProperty.upVal.Count)
                    {
                        val += buffProperty.upVal[buffs[i].addLevel];
                    }
                }
            }

            buffCom.initValues(val);


        }
        BattleBuffBase[] comArr = gameObject.GetComponents<BattleBuffBase>();
        for (int i = 0; i < comArr.Length; i++)
        {
            comArr[i].addToHero(this);
        }
    }

    /// <summary>
    /// These are parallel arrays: a slot holds the prop component and its id, and a cleared slot is
    /// null with id 0. Both are null until InitPropCount runs, and trySetProp, GetEmptyPropIndex
    /// and useProp index into them.
    /// </summary>
    private PropBase[] currentProp = null;
    private int[] currentPropId = null;
    /// <summary>
    /// Must run before any prop is picked up, because it allocates the slots. It also grants the
    /// start prop stored by InitHeroAttr, so it has to come after InitHeroAttr.
    /// </summary>
    public virtual void InitPropCount(int count)
    {
        currentProp = new PropBase[count];
        currentPropId = new int[count];
        initStartProp(heroAttr.startProp);
    }

    void OnDestroy()
    {
        // ClientBattleManager.Instance is checked first, so teardown order does not matter for
        // this call.
        if (!SparkNetwork.isServer && ClientBattleManager.Instance != null)
        {
            ClientBattleManager.Instance.removeHero(this);
        }
    }

    /// <summary>
    /// Registers the hero with the battle manager, passing whether it is the black man.
    /// </summary>
    public void init(BattleManager battleManager, HeroInitData initData)
    {
        this.battleManager = battleManager;
        battleManager.addHero(this, initData.battleInfo.isBlackMan);
    }



    public int groupId = ID_OF_NO_GROUP;
    public virtual int GroupId
    {
        get
        {
            return groupId;
        }
        set
        {
            groupId = value;
        }
    }

    /// <summary>
    /// Turns the run motor on or off.
    /// </summary>
    private void predictSmoothMove(bool isPredict)
    {
        runMotor.enabled = isPredict;
    }

	protected virtual void FixedUpdate()
	{
        // Downward speed is capped at twice MaxSpeed; with MaxSpeed 50 that is -100. The capped y
        // is written back only when the horizontal limit below triggers; otherwise it only goes
        // into ySpeed.
        float y = cachedRigidBody2D.velocity.y;
        if (y < -MaxSpeed * 2)
        {
            y = -MaxSpeed * 2;
        }
        //bug : stuck in the wall at certain speed
        if (cachedRigidBody2D.velocity.x > MaxSpeed)
        {
            maxSpeedLimitVector.y = y;
            maxSpeedLimitVector.x = MaxSpeed;
            cachedRigidBody2D.velocity = maxSpeedLimitVector;
        }
        // While climbing and still moving up, a constant upward force of 2.25 is added each
        // physics step.
        if (canGrab && Climbing)
        {
            if (cachedRigidBody2D.velocity.y > 0)
            {
                cachedRigidBody2D.AddForce(climbForce);
            }
        }
        ySpeed = y;
        // On the ground, the view tilts toward the direction of motion. Up becomes the velocity
        // turned 90 degrees, so moving up a 30 degree slope leans the view 30 degrees. At 60
        // degrees or more away from right, the rotation is left as it is; in the air, it eases
        // back to upright.
        if (CanRotation && isOnGround)
		{
			Vector2 normVelocity = cachedRigidBody2D.velocity.normalized;
			if (Vector2.Angle(Vector2.right,normVelocity) < 60) {
				upVec.Set (-normVelocity.y, normVelocity.x, 0f);
				viewTransRotation = Quaternion.Slerp (viewTrans.localRotation, Quaternion.LookRotation (Vector3.forward, upVec), Time.deltaTime * rotationSpeed);
			}
		}
		else
		{
            viewTransRotation = Quaternion.Slerp(viewTrans.localRotation, Quaternion.LookRotation(Vector3.forward, Vector3.up), Time.deltaTime * rotationSpeed);
		}

        // t counts standing-still time. After 0.1 s at nearly zero velocity while allowed to
        // stand, an upward push of 10 * t is applied and keeps growing because t is not reset: 1
        // at 0.1 s, 5 at 0.5 s. Any movement resets t.
        t += Time.fixedDeltaTime;
        if (t>=0.1)
        {
            //天上掉下的猪无法移动的bug
            if (cachedRigidBody2D.velocity.magnitude < 0.01 && canStand)
            {
                cachedRigidBody2D.AddForce(Vector2.up * 10 * t);
            }
            else
            {
                t = 0;
            }
        }
	}

    /// <summary>
    /// The server forwards the call to everyone except the owner and returns. A client that owns a
    /// valid network view echoes it to the server. Every client then unlocks standing and control,
    /// plays "run" and shows the view with its tail.
    /// </summary>
    [RPC]
    public virtual void startRun()
    {
        RunStatus = HeroRunStatus.Run;
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "startRun", uLink.RPCMode.OthersExceptOwner);
            return;
        }
        if (networkView && networkView.viewID != uLink.NetworkViewID.unassigned && networkView.isOwner)
        {
            SparkNetworkView.clientCallRPC(networkView, "startRun");
        }
        CanStand = true;
        Controllable = true;
        playerAnimator.Play ("run");
        ShowView();
    }

    #region Ground Check Event
    /// <summary>
    /// These two handlers are the only code here that moves IsOnGround after Start, so landing,
    /// jumping and air-jump resets all depend on them.
    /// </summary>
    void OnStepGround()
    {
        IsOnGround = true;
    }

    void OnOffGround()
    {
        IsOnGround = false;
    }
    #endregion

    #region User Input
    /// <summary>
    /// Riding a slide track or trunk takes the jump input as the command to get off, and no jump
    /// happens. Sitting on a cannon removes that effect, the loop continues, and then a normal jump
    /// follows if the hero is controllable.
    /// </summary>
    public void doJump()
    {
        for (int i = 0; i < CurrentPropEffect.Count; i++)
        {
            if (CurrentPropEffect[i] is SlideTrackEffect)
            {
                ((SlideTrackEffect)CurrentPropEffect[i]).GetOffByJump();
                return;
            }

            if (CurrentPropEffect[i] is SlideTrunkEffect)
            {
                ((SlideTrunkEffect)CurrentPropEffect[i]).GetOffByJump();
                return;
            }

            if (CurrentPropEffect[i] is SitOnCannonEffect)
            {
                CurrentPropEffect[i].DestroyMe();
            }
        }

        if (!Controllable)
        {
            return;
        }
        jump();
    }

    /// <summary>
    /// Only the first SpeedUpEffect4 found reacts; with none active, the input does nothing.
    /// </summary>
    public void doLongJump()
    {
        for(int i = 0; i < CurrentPropEffect.Count; i++)
        {
            if(CurrentPropEffect[i] is SpeedUpEffect4)
            {
                (CurrentPropEffect[i] as SpeedUpEffect4).Fly();
                return;
            }
        }
    }

    public void cancelLongJump()
    {
        for (int i = 0; i < CurrentPropEffect.Count; i++)
        {
            if (CurrentPropEffect[i] is SpeedUpEffect4)
            {
                (CurrentPropEffect[i] as SpeedUpEffect4).CancelFly();
                return;
            }
        }
    }

    /// <summary>
    /// The AirJump state is played only when both animator bools canStand and canGrab are set. This
    /// keeps it from playing while mounted or knocked down.
    /// </summary>
    private void setAnimJump()
    {
        if(SparkNetwork.isServer)
        {
            return;
        }
        if(playerAnimator.GetBool("canStand") && playerAnimator.GetBool("canGrab"))
		    playerAnimator.Play("AirJump");
    }

    /// <summary>
    /// Off the ground and not climbing, a jump is allowed only as the single air jump. A grounded
    /// jump plays the dust effect, and an air jump plays its own effect and calls AirJumpCallBack.
    /// A jump from a climb plays neither.
    /// </summary>
    internal void jump()
    {
        if (!isOnGround && !Climbing)
        {
            if (airJumped || !CanAirJump)
            {
                return;
            }
            else
            {
                airJumped = true;
                setAnimJump();
            }
        }
        //dust cloud animation

        if (isOnGround)
        {
            if (effectManger != null)
            {
                effectManger.PlayJump();
            }
        }
        else
        {
            if (airJumped)
            {
                if (effectManger != null)
                {
                    effectManger.PlayAirJump();
                }
                if (AirJumpCallBack != null)
                {
                    AirJumpCallBack();
                }
            }

        }
        // The jump speed replaces the vertical velocity and keeps the horizontal one, but only
        // while rising slower than MAX_JUMP_SPEED (13). A hero already going up faster keeps that
        // speed.
        Rigidbody2D body = cachedGameObject.GetComponent<Rigidbody2D>();
        if (body.velocity.y < MAX_JUMP_SPEED) 
        {
            commonJumpVector.x = body.velocity.x;
			body.velocity = commonJumpVector;
        }
    }

    public void ClimbBegin()
    {
        Climbing = true;
    }

    public void ClimbEnd()
    {
        Climbing = false;
    }

    /// <summary>
    /// Undoes one changeMaxSpeed call with the same ratio. A ratio that is no longer the active one
    /// is ignored. Power is divided back only when the last of the stacked equal calls is restored.
    /// </summary>
    public virtual void restoreMaxSpeed(float ratio)
    {
        if (ratio > 1)
        {
            if (speedUp.ration != ratio)
            {
                return;
            }
            speedUp.count--;
            if (speedUp.count == 0)
            {
                runMotor.Power /= ratio;
                speedUp.ration = 0;
            }
        }
        else
        {
            if (speedDown.ration != ratio)
            {
                return;
            }
            speedDown.count--;
            if (speedDown.count == 0)
            {
                runMotor.Power /= ratio;
                speedDown.ration = 0;
            }
        }
    }
    /// <summary>
    /// Keeps at most one speed-up and one slow-down active, each the strongest seen, with a count
    /// of equal calls; a ratio of exactly 1 goes to the slow-down side. Example with Power 10:
    /// ratio 1.5 gives 15, then ratio 2 gives 15 / 1.5 * 2 = 20. A later 1.5 is ignored,
    /// restoreMaxSpeed(1.5) does nothing, and restoreMaxSpeed(2) returns Power to 10.
    /// </summary>
    public virtual void changeMaxSpeed(float ratio)
    {
        if (ratio > 1)
        {
            
            if (speedUp.ration == 0)
            {
                runMotor.Power *= ratio;
                speedUp.ration = ratio;
                speedUp.count = 1;
            }
            else if (ratio > speedUp.ration)
            {
                float powerOld = runMotor.Power;
                powerOld /= speedUp.ration;
                powerOld *= ratio;
                runMotor.Power = (powerOld);
                speedUp.ration = ratio;
                speedUp.count = 1;
            }
            else if(ratio == speedUp.ration)
            {
                speedUp.count++;
            }
        }
        else
        {
            if (speedDown.ration == 0)
            {
                runMotor.Power *= ratio;
                speedDown.ration = ratio;
                speedDown.count = 1;
            }
            else if (ratio < speedDown.ration)
            {
                float powerOld = runMotor.Power;
                powerOld /= speedDown.ration;
                powerOld *= ratio;
                runMotor.Power = (powerOld);
                speedDown.ration = ratio;
                speedDown.count = 1;
            }
            else if(speedDown.ration == ratio)
            {
                speedDown.count++;
            }
        }
    }
    /// <summary>
    /// Both base and current power are scaled, and restoreBasePower divides by the same ratio.
    /// Every change must therefore be undone with its exact ratio to return to the start.
    /// </summary>
    public virtual void changeBasePower(float ratio){
        runMotor.BasePower *= ratio;
        runMotor.Power *= ratio;
    }
    public virtual void restoreBasePower(float ratio)
    {
        runMotor.BasePower /= ratio;
        runMotor.Power /= ratio;
    }
    public virtual void changeJumpSpeed(float ratio)
    {
        JumpSpeed *= ratio;
    }
    public virtual void restoreJumpSpeed(float ratio)
    {
        JumpSpeed /= ratio;
    }
    /// <summary>
    /// Stores the active ratio, with 0 meaning none, and how many equal ratio calls are stacked on
    /// it.
    /// </summary>
    private struct SpeedRation
    {
        public float ration;
        public int count;
    }
    private SpeedRation speedUp;
    private SpeedRation speedDown;
    #endregion
    /// <summary>
    /// Only y is fixed between jumps. jump() copies the current horizontal speed into x just before
    /// applying it.
    /// </summary>
    internal Vector2 commonJumpVector = new Vector2(0, MAX_JUMP_SPEED);
    internal Vector2 maxSpeedLimitVector = new Vector2(MAX_X_SPEED, 0);
    /// <summary>
    /// Applied in FixedUpdate while climbing and moving upward.
    /// </summary>
    private Vector2 climbForce = new Vector2(0f, 2.25f);
	private Vector2 tmpVector = new Vector2();
    /// <summary>
    /// Cleared for 0.5 s after each successful trySetProp, so a second prop cannot be taken within
    /// that time.
    /// </summary>
    bool canPickUpProp = true;
    private bool canGrab = true;
    private bool canStand = true;
    protected Quaternion viewTransRotation = Quaternion.identity;
    /// <summary>
    /// Timer used by FixedUpdate's push for a hero stuck in place. It is a field, unlike the local
    /// of the same name in sparkView.
    /// </summary>
    private float t = 0;

    #region Get/Set Properties
    public bool CanRotation = true;
    public Action<PropBase> OnHeroPickUpProp;
    #endregion

    #region IsOnGround
    /// <summary>
    /// Animator triggers fire only on real transitions: landing sends aboutOnGround and refunds the
    /// air jump; leaving the ground sends aboutOnAir, plus aboutClimb while climbing. The onGround
    /// and onAir bools are rewritten on every set.
    /// </summary>
    public bool IsOnGround
    {
        get
        {
            return isOnGround;
        }
        set
        {
            if (isOnGround == false && value == true)
            {
                setAnimatorTrigger("aboutOnGround");
                airJumped = false;
            }
            else if (isOnGround == true && value == false)
            {
                setAnimatorTrigger("aboutOnAir");
                if (climbing == true)
                {
                    setAnimatorTrigger("aboutClimb");
                }
            }
            isOnGround = value;
            setAnimatorBool("onGround", value);
            setAnimatorBool("onAir", !value);

            // Ground smoke runs only while grounded and in Run status; every other combination
            // stops it.
            if (value == true && runStatus == HeroRunStatus.Run)
            {
                if (effectManger != null)
                {
                    effectManger.PlayGroundSmoke();
                }
            }
            else
            {
                if (effectManger != null)
                {
                    effectManger.StopGroundSmoke();
                }
            }
        }
    }
    #endregion

    #region Climb

    public bool Climbing
    {
        get
        {
            return climbing;
        }
        set
        {
            // Starting a climb cancels any downward speed, keeping the horizontal speed, and
            // refunds the air jump. Ending a climb sends aboutOnAir. The climbing bool is
            // rewritten on every set.
            if (climbing == false && value == true)
            {
                setAnimatorTrigger("aboutClimb");
                if (cachedRigidBody2D.velocity.y < 0)
                {
                    tmpVector.x = cachedRigidBody2D.velocity.x;
                    tmpVector.y = 0f;
                    cachedRigidBody2D.velocity = tmpVector;
                }
                airJumped = false;
            }
            else if (climbing == true && value == false)
            {
                setAnimatorTrigger("aboutOnAir");
            }

            climbing = value;
            setAnimatorBool("climbing", value);
        }
    }

    #endregion
    public float ClimbSpeed
    {
        get
        {
            return climbSpeed;
        }
        set
        {
            climbSpeed = value;
        }
    }
	/// <summary>
	/// Types 1-5 and 8 come from currentView, which is the pet's holder while mounted. Types 6 and
	/// 7 are fixed children, and 9 is the hero's root transform. Any other type returns null.
	/// </summary>
	public Transform GetPropHolder(int type)
	{
        switch (type)
        {
            case 1:
                return currentView.ShieldHolder;
            case 2:
                return currentView.SpeedHolder;
            case 3:
                return currentView.OctopusHolder;
            case 4:
                return currentView.VertigoHolder;
            case 5:
                return currentView.PumpkinHolder;
            case 6:
                return WandHolder;
            case 7:
                return MissileHolder;
            case 8:
                return currentView.PetSkillHolder;
            case 9:
                return cachedTransform;
            default:
                return null;
        }
	}

    public bool IsNetworkOwner
    {
        get { return networkView.owner == uLink.Network.player; }
    }

    #region RPC
    /// <summary>
    /// Knocks the hero down for duration seconds: no grabbing, no standing (which stops the run
    /// motor and raises friction) and no control. The hit coroutine plays GetUp and restores all
    /// three through HeroGetUp.
    /// </summary>
    [RPC]
    public void hitByRocket(float duration)
    {
        animationBroadcaster.playAnimation("ViewHolder", playerAnimator, "RocketHit");
        CanGrab = false;
        CanStand = false;
        // This assigns the field, not the virtual Controllable property, so an override of the
        // setter is not run here; HeroGetUp later goes through the property.
        controllable = false;
        StartCoroutine(hit(duration));
    }

    IEnumerator hit(float duration)
    {
        SparkLog.Log("play RockHit,duration="+duration);
        yield return new WaitForSeconds(duration);
        SparkLog.Log("play run");
        animationBroadcaster.playAnimation("ViewHolder", playerAnimator, "GetUp");
        
        HeroGetUp();
        SparkLog.Log("hero get up");
    }

    /// <summary>
    /// Stops the hero dead and disables grab and stand. Nothing in this method schedules their
    /// return.
    /// </summary>
    [RPC]
    public void hitByLightening()
    {
        StartCoroutine(playAnimation("LighteningHit"));
        CanGrab = false;
        CanStand = false;
        cachedRigidBody2D.velocity = Vector3.zero;
    }

    /// <summary>
    /// Runs only on the server. Each enemy other than the caster is hit: an AI enemy directly
    /// through sheeped, any other hero through a castSheeped RPC to its owner. The caster is
    /// resolved from ownerViewId.
    /// </summary>
    [RPC]
    public void castSheep(float duration, string hitEffect, float ration, float staAttackValue, uLink.NetworkViewID ownerViewId)
    {
        if (SparkNetwork.isServer)
        {
            List<Hero> targets = battleManager.Heros;
            targets = RemoveFriends(targets);
            foreach (Hero hero in targets)
            {
                if (hero == this)
                {
                    continue;
                }
                if(hero is AI)
                {
                    Hero castHero = this.GetComponentByViewID<Hero>(ownerViewId);
                    hero.sheeped(duration, hitEffect, ration, staAttackValue, castHero);
                    continue;
                }
                SparkNetworkView.serverCallRPC(hero.networkView, "castSheeped", uLink.RPCMode.Owner, duration, hitEffect, ration, staAttackValue, ownerViewId);
            }
        }
    }

    /// <summary>
    /// On the server, this forwards the call to the target's owner. On the owning client, it
    /// resolves the caster and applies the morph through sheeped.
    /// </summary>
    [RPC]
    public void castSheeped(float duration, string hitEffect, float ration, float staAttackValue, uLink.NetworkViewID ownerViewId)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "castSheeped", uLink.RPCMode.Owner, duration, hitEffect, ration, staAttackValue, ownerViewId);
        }
        else
        {
            Hero castHero = this.GetComponentByViewID<Hero>(ownerViewId);
            sheeped(duration, hitEffect, ration, staAttackValue, castHero);
        }
    }

    /// <summary>
    /// The morph runs on the server (for AI targets), on the owning client, or in PVE. Other
    /// clients ignore the call.
    /// </summary>
    public void sheeped(float duration, string hitEffect, float ration, float staAttackValue, Hero owner = null)
    {
        if (SparkNetwork.isServer)
        {
            StartCoroutine(hitByMorph(duration, hitEffect, ration, staAttackValue, owner));
        }
        else
        {
            if (networkView.isOwner || ClientBattleManager.Instance.IsPVE)
            {
                StartCoroutine(hitByMorph(duration, hitEffect, ration, staAttackValue, owner));
            }
        }
    }

    /// <summary>
    /// Shows the morph light for 1 second, then applies the hit effect. On a client with
    /// BuffReserve7 reflecting and a known caster, the same morph is sent back to the caster
    /// instead, locally in PVE or by RPC in PVP, and this hero gets no effect.
    /// </summary>
    IEnumerator hitByMorph(float duration, string hitEffect, float ration, float staAttackValue, Hero owner)
    {
        string clientPrefab = "Client/Props/Morph/MorphLight";
        float DelayTime = 1f;
        AttackSt attack = new AttackSt(staAttackValue, 1, owner);
        if (SparkNetwork.isServer)
        {
            int lightingId = battleManager.serverBattleManger.ServerInstantiatePrefab(clientPrefab, Vector3.zero, networkView.viewID, 6);
            yield return new WaitForSeconds(DelayTime);
            setPropEffect(hitEffect, attack, duration, ration);
            battleManager.serverBattleManger.serverDestroyGO(lightingId);
        }
        else
        {
            GameObject lighting = RMDEMO_Client.Instance.prefabInstantiate(clientPrefab, string.Empty, Vector3.zero, networkView.viewID, WandHolder, 6);
            BuffReserve7 buff = GetComponent<BuffReserve7>();
            if (buff != null && buff.IsMorphReflect(this) && owner != null)
            {
                yield return new WaitForSeconds(DelayTime);
                if (ClientBattleManager.Instance.IsPVE)
                {
                    owner.sheeped(duration, hitEffect, ration, staAttackValue, this);
                }
                else
                {
                    SparkNetworkView.clientCallRPC(owner.networkView, "castSheeped", duration, hitEffect, ration, staAttackValue, networkView.viewID);
                }
                RMDEMO_Client.Instance.destroyNetworkGO(lighting);
            }
            else
            {
                yield return new WaitForSeconds(DelayTime);
                setPropEffect(hitEffect, attack, duration, ration);
                RMDEMO_Client.Instance.destroyNetworkGO(lighting);
            }
        }
    }

    /// <summary>
    /// On the server, an AI target is hit at once and a player target is forwarded to its owner. On
    /// a client, only the owner applies the hit.
    /// </summary>
    [RPC]
    internal void castJellyfish(string effectName, int jellyfishCount, uLink.NetworkViewID ownerViewId)
    {
        if (SparkNetwork.isServer)
        {
            if(this is AI)
            {
                Hero castHero = this.GetComponentByViewID<Hero>(ownerViewId);
                jellyfished(effectName, jellyfishCount, castHero);
            }
            else
            {
                SparkNetworkView.serverCallRPC(networkView, "castJellyfish", uLink.RPCMode.Owner, effectName, jellyfishCount, ownerViewId);
            }
            return;
        }

        if(networkView.isOwner)
        {
            Hero castHero = this.GetComponentByViewID<Hero>(ownerViewId);
            jellyfished(effectName, jellyfishCount, castHero);
        }
    }

    /// <summary>
    /// A proxy forwards the hit to the server using the caster's view id; the owning copy starts
    /// the hit coroutine.
    /// </summary>
    internal void jellyfished(string effectName, int jellyfishCount, Hero owner)
    {
        if(networkView.isProxy)
        {
            SparkNetworkView.clientCallRPC(networkView, "castJellyfish", effectName, jellyfishCount, owner.networkView.viewID);
            return;
        }
        StartCoroutine(hitByJellyfish(effectName, jellyfishCount, owner));
    }

    System.Collections.IEnumerator hitByJellyfish(string effect, int jellyfishCount, Hero owner)
    {
        GameObject lighting = null;
        if (!SparkNetwork.isServer)
        {
            string lightPrefab = "Client/Mechanism/JellyFishLight";
            lighting = RMDEMO_Client.Instance.prefabInstantiate(lightPrefab, string.Empty, Vector3.zero, networkView.viewID, WandHolder, 6);
            Animator anim = lighting.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                // The light animation has three tiers: up to 3 jellyfish plays "1", 4 to 7 plays
                // "2", and 8 or more plays "3".
                if (jellyfishCount <= 3)
                {
                    anim.Play("1");
                }
                else if (jellyfishCount <= 7)
                {
                    anim.Play("2");
                }
                else
                {
                    anim.Play("3");
                }

            }
        }


        // While mounted, each jellyfish drains 1% of max energy; 5 jellyfish drain 5%. The drain
        // can end the mount through reduceEnergy.
        if (mounting)
        {
            float per = jellyfishCount / 100f;
            reduceEnergy(per);
        }
        setPropEffect(effect, jellyfishCount, owner);

        yield return new WaitForSeconds(0.5f);
        if (!SparkNetwork.isServer)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(lighting);
        }
    }

    /// <summary>
    /// The server relays the call to everyone except the owner. The owner echoes it to the server,
    /// and every client, owner included, runs the blink locally.
    /// </summary>
    [RPC]
    public void SparkView(float time)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "SparkView", uLink.RPCMode.AllExceptOwner, time);
            return;
        }
        if (networkView.isOwner)
        {
            SparkNetworkView.clientCallRPC(networkView, "SparkView", time);
        }
        StartCoroutine(sparkView(time));
    }

    /// <summary>
    /// Fades every sprite from opaque to clear over 0.5 s, snaps it back and repeats until duration
    /// has passed. It always ends fully opaque: a duration of 2 gives four fades. Sprites destroyed
    /// during the blink are skipped.
    /// </summary>
    IEnumerator sparkView(float duration)
    {
        SpriteRenderer[] sprites = currentView.GetComponentsInChildren<SpriteRenderer>(true);
        Color color = Color.white;
        float t = 0;
        float allt = 0;
        float T = 0.5f;
        while (true)
        {
            t += Time.deltaTime / T;
            allt += Time.deltaTime;
            for (int i = 0; i < sprites.Length; i++)
            {
                if (sprites[i] == null)
                {
                    continue;
                }
                color = sprites[i].color;
                color.a = Mathf.Lerp(1, 0, t);
                if (t >= 1 || allt >= duration)
                {
                    t = 0;
                    color.a = 1;
                }
                sprites[i].color = color;
            }
            if (allt >= duration)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The owner only sends the change to the server; the server relays it to the other clients.
    /// Those clients turn it into a hero-pad state: pet while mounted, otherwise speed or shield
    /// for these two prop base ids, and no type set for any other id.
    /// </summary>
    [RPC]
    public void SetPropEffectIcon(int propBaseId, bool mounting, bool enable)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "SetPropEffectIcon", uLink.RPCMode.AllExceptOwner, propBaseId, mounting, enable);
        }
        else
        {
            if (networkView.isOwner)
            {
                SparkNetworkView.clientCallRPC(networkView, "SetPropEffectIcon", propBaseId, mounting, enable);
                return;
            }
            UIShowHeroPad.HeroStateData data = new UIShowHeroPad.HeroStateData();
            data.enable = enable;
            if (mounting)
            {
                data.type = UIShowHeroPad.HeroStateType.pet;
            }
            else
            {
                if (propBaseId == 1060)
                {
                    data.type = UIShowHeroPad.HeroStateType.speed;
                }
                if (propBaseId == 1070)
                {
                    data.type = UIShowHeroPad.HeroStateType.shield;
                }
            }

            SparkNotificationExtension.PostEvent(this, EvtType.OnHeroPropState, ClientBattleManager.Evt2String[EvtType.OnHeroPropState], data);
        }
    }

    /// <summary>
    /// Sets the shared material of the PhysicalAttribute3 collider to 0 friction (free running) or
    /// 1000 (gripped), creating a material if none is set. Toggling the collider off and on makes
    /// the physics engine register it again with the changed material.
    /// </summary>
    private void changeFriction(bool isZero)
    {
        CircleCollider2D coll = cachedTransform.FindChild("PhysicalCheck/PhysicalAttribute3").GetComponent<CircleCollider2D>();
        PhysicsMaterial2D mat = coll.sharedMaterial;
        if (mat == null)
        {
            mat = new PhysicsMaterial2D();
        }
        if (isZero)
        {
            mat.friction = 0;
        }
        else
        {
            mat.friction = 1000;
        }
        coll.sharedMaterial = mat;
        coll.enabled = false;
        coll.enabled = true;
    }

    /// <summary>
    /// Undoes DisableControl and the knock-downs: grab, stand (which restores the motor and zero
    /// friction) and control all come back.
    /// </summary>
    internal void HeroGetUp()
    {
        CanGrab = true;
        CanStand = true;
        Controllable = true;
    }

    internal void DisableControl()
    {
        CanGrab = false;
        CanStand = false;
        Controllable = false;
    }

    /// <summary>
    /// While mounting, the animator bool is not touched, because mount() has already set it false
    /// for the pet pose.
    /// </summary>
    public bool CanGrab
    {
        get { return canGrab; }
        set
        {
            canGrab = value;
            if (!mounting)
            {
                setAnimatorBool("canGrab", value);
            }
        }
    }

    public bool CanStand
    {
        get { return canStand; }
        // Standing also drives the run motor and friction: true runs with zero friction, false
        // stops the motor and grips with friction 1000. As with CanGrab, the animator is left
        // alone while mounting.
        set
        {
            canStand = value;
            if (!mounting)
            {
                setAnimatorBool("canStand", value);
            }
            runMotor.enabled = value;
            changeFriction(value);
        }
    }

    /// <summary>
    /// Same as the CanStand setter but leaves friction as it is, so the hero can stop or run
    /// without the grip change.
    /// </summary>
    public void SetHeroStand(bool stand)
    {
        canStand = stand;
        if (!mounting)
        {
            setAnimatorBool("canStand", stand);
        }
        runMotor.enabled = stand;
    }

    /// <summary>
    /// Calls Play again every frame until layer 0 actually reports the requested state. It does
    /// nothing while there is no animator or the character view is inactive.
    /// </summary>
    private IEnumerator playAnimation(string stateName)
    {
        if (playerAnimator != null && CharacterView.activeInHierarchy)
        {
            playerAnimator.Play(stateName);
            while (!playerAnimator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
            {
                yield return null;
                playerAnimator.Play(stateName);
            }
        }
    }

    /// <summary>
    /// Broadcasts to every child with an AniEventSetTrigger receiver. Unlike the bool and float
    /// versions below, this also runs on the server.
    /// </summary>
    private void setAnimatorTrigger(string trigger)
    {
        BroadcastMessage("AniEventSetTrigger", trigger, SendMessageOptions.DontRequireReceiver);
    }

    public void setAnimatorBool(string name, bool b)
    {
        if (SparkNetwork.isServer)
        {
            return;
        }
        BroadcastMessage("AniEventSetBool", new object[] { name, b }, SendMessageOptions.DontRequireReceiver);
    }

    protected void setAnimatorFloat(string name, float f)
    {
        if (SparkNetwork.isServer)
        {
            return;
        }
        BroadcastMessage("AniEventSetFloat", new object[] { name, f }, SendMessageOptions.DontRequireReceiver);
    }
	#endregion

    #region Property
    /// <summary>
    /// The live list of active prop effects. setPropEffect adds to it and removePropEffect takes
    /// entries out; the jump and mount paths scan it for the effects they must end.
    /// </summary>
    public System.Collections.Generic.List<PropEffect> CurrentPropEffect
    {
        get { return _curPropEffect; }
    }
    private System.Collections.Generic.List<PropEffect> _curPropEffect = new System.Collections.Generic.List<PropEffect>();

    public PropBase[] CurrentProp
	{
		get
		{
			return currentProp;
		}
        set
        {
            currentProp = value;
        }
    }

    public int[] CurrentPropId
    {
        get
        {
            return currentPropId;
        }
    }

    /// <summary>
    /// Puts a new prop component in the first free slot. It fails for the black man, when every
    /// slot is full, or within 0.5 s of the previous pickup. For the local player, the UI
    /// notification and the rising icon happen before the prop id is checked.
    /// </summary>
    public virtual PropBase trySetProp(int propId)
    {
        if (IsBlackMan)
        {
            return null;
        }
        int target = GetEmptyPropIndex();
        if(target == -1)
        {
            return null;
        }
        if (canPickUpProp == true)
        {
            if (this is Player)
            {
                SetPropData data = new SetPropData();
                data.propIndex = target;
                data.propId = propId;
                SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnPlayerPickUpPropEvt], data);
                StartCoroutine(SetPropHolderIcon(propId));
            }
            // An id with no component mapping is logged and nothing is stored. The slot stays
            // free, and the pickup cooldown does not start.
            if (PropBase.PropId2Comp.ContainsKey(propId) == false)
            {
                SparkLog.LogError("prop id Error,id=" + propId);
                return null;
            }
            PropBase prop = cachedGameObject.AddComponent(PropBase.PropId2Comp[propId]) as PropBase;
            if (OnHeroPickUpProp != null)
            {
                OnHeroPickUpProp(prop);
            }
            // The component goes into the slot only after OnHeroPickUpProp has seen it, so
            // listeners observe the new prop before it is stored.
            currentProp[target] = prop;
            currentPropId[target] = propId;
            canPickUpProp = false;
            StartCoroutine(CountDownNextProp());
            return prop;
        }
        return null;
    }

    /// <summary>
    /// Returns the first slot holding no prop, or -1 when all are filled.
    /// </summary>
    private int GetEmptyPropIndex()
    {
        for (int i = 0; i < this.currentProp.Length; i++)
        {
            if(this.currentProp[i] == null)
            {
                return i;
            }
        }
        return -1;
    }

    private System.Collections.IEnumerator CountDownNextProp()
    {
        yield return new WaitForSeconds(0.5f);
        canPickUpProp = true;
    }
    /// <summary>
    /// This is a separate one-second cooldown for pickups made on a remote copy, independent of the
    /// 0.5 s local cooldown.
    /// </summary>
    private bool canPickUpPropProxy = true;
    public bool CanPickUpPropProxy
    {
        get { return canPickUpPropProxy; }
    }
    public void PickUpPropProxy()
    {
        canPickUpPropProxy = false;
        StartCoroutine(ColdDownPickupPropProxy());
    }

    IEnumerator ColdDownPickupPropProxy()
    {
        yield return new WaitForSeconds(1f);
        canPickUpPropProxy = true;
    }

	/// <summary>
	/// When items are blocked, the only way through is a Buff1015 holder using a propUniqueNWater
	/// prop, which Buff1015 itself handles.
	/// </summary>
	public virtual bool tryUseProp(int propIndex)
	{
		if (CanUseItem)
		{
            return usePropIngoreDebuff(propIndex);
		}
		else
		{
            if(GetComponent<Buff1015>() != null && CurrentProp[propIndex] is propUniqueNWater)
            {
                return GetComponent<Buff1015>().UseUniqueOnDebuff(propIndex);
            }
			return false;
		}
	}

    /// <summary>
    /// Fails for missing slots, out-of-range indexes (index 2 of a two-slot array returns false)
    /// and empty slots. Otherwise it posts the use event, breaks any snowball, leaves any cannon,
    /// then uses the prop.
    /// </summary>
    public virtual bool usePropIngoreDebuff(int propIndex)
    {
        if (currentProp == null)
        {
            return false;
        }
        if (currentProp.Length < propIndex + 1)
        {
            return false;
        }
        if (currentProp[propIndex] != null)
        {
            SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnPlayerUsePropEvt], propIndex);
            for (int i = 0; i < CurrentPropEffect.Count; i++)
            {
                if (CurrentPropEffect[i] is UniqueWaterEffect)
                {
                    ((UniqueWaterEffect)CurrentPropEffect[i]).DestroySnowBall();
                }

                if (CurrentPropEffect[i] is SitOnCannonEffect)
                {
                    CurrentPropEffect[i].DestroyMe();
                }
            }
            useProp(propIndex);
            return true;
        }
        return false;
    }
    #endregion

    #region Energy
    /// <summary>
    /// Pickups add energy even while mounted, unlike addEnergy.
    /// </summary>
    public void PickUpEnergy(float percent,int energyNum)
    {
        addEnergyIngoreMount(percent, energyNum);
    }

    /// <summary>
    /// A zero percent does nothing. The local player receives the energy after the fly animation,
    /// and only when energyNum is positive; everyone else, or a zero energyNum, gets it at once.
    /// The gain is percent of maxEnergy, so 0.1 adds 10 out of 100.
    /// </summary>
    protected void addEnergyIngoreMount(float percent, int energyNum)
    {
        if (percent == 0)
        {
            return;
        }
        if (this is Player && energyNum > 0)
        {
            SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnSkillValueAdd], energyNum);
            StartCoroutine(addEnergyDelay(percent, FlyStamina.AnimationTime));
        }
        else
        {
            Energy += maxEnergy * percent;
        }
    }

    /// <summary>
    /// Energy gain is skipped entirely while mounted; use PickUpEnergy to add energy regardless.
    /// </summary>
    public void addEnergy(float percent,int flyEnergyBalll)
    {
        if (!mounting)
        {
            addEnergyIngoreMount(percent, flyEnergyBalll);
        }
    }

    IEnumerator addEnergyDelay(float percent, float time)
    {
        yield return new WaitForSeconds(time);
        Energy += maxEnergy * percent;
    } 

    /// <summary>
    /// Removes percent of maxEnergy, unless mounted with the attribute that protects pet energy. If
    /// energy reaches 0 while mounted, the hero dismounts.
    /// </summary>
    public void reduceEnergy(float percent)
    {
        if (mounting&&heroAttr.notReduceEnergyOnPet)
        {
            return;
        }
        Energy -= maxEnergy * percent;
        if (Energy <= 0 && mounting)
        {
            tryDismount();
        }
    }

    /// <summary>
    /// Grants the energy for using this prop type first, with 2 fly balls when that type also has
    /// attack-bonus energy and 1 otherwise. Then it runs the prop. An exception is logged, and the
    /// component is destroyed and the slot cleared either way.
    /// </summary>
    protected virtual void useProp(int index)
    {
        try
        {
            float reduceEnergyPer = energyAddtionRation(currentProp[index]);
             
            float energyAdd = energyAddRation(currentProp[index]);
            if (reduceEnergyPer > 0)
            {
                addEnergy(energyAdd, 2);
            }
            else
            {
                addEnergy(energyAdd, 1);

            }
            currentProp[index].useProp();
        }
        catch (System.Exception e)
        {
            e.GetType();
            SparkLog.Log("Prop Exception.\n" + e.StackTrace);
        }
        Destroy(currentProp[index]);
        currentProp[index] = null;
        currentPropId[index] = 0;
    }

    /// <summary>
    /// Prop types map to attribute indexes 0-7 in this order: Unique, Missile, Morph, Octopus,
    /// Magnet, Robot, Speed, Shield. Any other type gives 0. energyAddRation and
    /// BestUsePropAddEnergy use the same order.
    /// </summary>
    private float energyAddtionRation(PropBase usedProp)
    {
        switch (usedProp.propType)
        {
            case PropType.Unique:
                return (heroAttr.attackAddtionEnergy[0]);
            case PropType.Missile:
                return heroAttr.attackAddtionEnergy[1];
            case PropType.Morph:
                return heroAttr.attackAddtionEnergy[2];
            case PropType.Octopus:
                return heroAttr.attackAddtionEnergy[3];
            case PropType.Magnet:
                return heroAttr.attackAddtionEnergy[4];
            case PropType.Robot:
                return heroAttr.attackAddtionEnergy[5];
            case PropType.Speed:
                return heroAttr.attackAddtionEnergy[6];
            case PropType.Shield:
                return heroAttr.attackAddtionEnergy[7];
            default:
                return 0;
        }
    }


    private float energyAddRation(PropBase usedProp)
    {
        switch (usedProp.propType)
        {
            case PropType.Unique:
                return heroAttr.usePropAddEnergy[0];
            case PropType.Missile:
                return heroAttr.usePropAddEnergy[1];
            case PropType.Morph:
                return heroAttr.usePropAddEnergy[2];
            case PropType.Octopus:
                return heroAttr.usePropAddEnergy[3];
            case PropType.Magnet:
                return heroAttr.usePropAddEnergy[4];
            case PropType.Robot:
                return heroAttr.usePropAddEnergy[5];
            case PropType.Speed:
                return heroAttr.usePropAddEnergy[6];
            case PropType.Shield:
                return heroAttr.usePropAddEnergy[7];

            default:
                return 0;
        }
    }
    /// <summary>
    /// Clears a slot without the energy gain or use logic of useProp. Only the local player posts
    /// the removal event.
    /// </summary>
    public void RemoveProp(int index)
    {
        Destroy(currentProp[index]);
           
        currentProp[index] = null;
        currentPropId[index] = 0;
        if (this is Player)
        {
            SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnRemoveProp], index);
        }
    }

    #endregion

    #region Sheep Effect
    /// <summary>
    /// Adds the named effect component and posts OnPropEffectAdd. An effect that cannot apply
    /// alongside an active one is removed again after ReduceEnergyWhenHit. Active effects it cannot
    /// stack with are removed instead. If the hit is lethal, a DieEffect replaces it; otherwise it
    /// is initialised, listed and announced. The return value is null whenever the new effect did
    /// not stay.
    /// </summary>
    public PropEffect setPropEffect(string effectName, params object[] initParams)
    {
        if (PropEffect.Effect2Comp.ContainsKey(effectName) ==false)
        {
            SparkLog.LogError(" effect name error,name="+effectName);
            return null;
        }
        Component addPropCom=cachedGameObject.AddComponent(PropEffect.Effect2Comp[effectName]);
        if ((addPropCom is PropEffect) == false)
        {
            SparkLog.LogError(effectName + " is not a PropEffect!");
            return null;
        }
        PropEffect addProp=(PropEffect)addPropCom;

        AttackSt attackSt;
        try
        {
            // The first parameter is unboxed as an AttackSt. Any other first value, such as the
            // float duration passed for DieEffect or no parameters at all, throws, and the attack
            // falls back to no owner, zero value and zero ratio.
            attackSt = (AttackSt)initParams[0]; 
        }
        catch
        {
            attackSt.owner = null;
            attackSt.attackRation = 0;
            attackSt.attackValue = 0;
        }
        EvtPropEffectAddData data = new EvtPropEffectAddData();
        data.addEffect = addProp;
        data.attackSt = attackSt;
        SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnPropEffectAdd], data);
        if (_curPropEffect.Count > 0)
        {
            // This works on a snapshot, because effects removed below may also take themselves out
            // of _curPropEffect.
            PropEffect[] effects = _curPropEffect.ToArray();
            foreach (PropEffect effect in effects)
            {
                // One incompatible active effect is enough to refuse the new effect. The hit still
                // costs pet energy or stamina through ReduceEnergyWhenHit before the new component
                // is destroyed.
                if (addProp.canApplyWith(effect) == false)
                {
                    SparkLog.Log(addProp + "can not apply with " + effect);
                    ReduceEnergyWhenHit(addProp, initParams);
                    addProp.removed = true;
                    Destroy(addProp);
                    return null;
                }
            }
            foreach (PropEffect effect in effects)
            {
                if (addProp.canStackWith(effect) == false)
                {
                    SparkLog.Log(addProp + "can not stack with " + effect);
                    // A debuff replacing a MissileSuperHitEffect whose attacker has Buff1011 has
                    // its attack ratio doubled, and the doubled struct is written back into
                    // initParams for the damage step and init.
                    if (addProp is DebuffEffect && effect is MissileSuperHitEffect && attackSt.attackRation > 0 && ((MissileSuperHitEffect)effect).attacker.GetComponent<Buff1011>() != null)
                    {
                        attackSt.attackRation *= 2;
                        initParams[0] = attackSt;
                    }
                    effect.removeEffect();
                    Destroy(effect);
                }
            }
        }
        // This call subtracts the stamina for every debuff that gets this far. It returns true
        // only when the hit is lethal; the effect is then destroyed and DieEffect is applied with
        // the revive time.
        if (CanDieEffectAdded(addProp, initParams))
        {
            PostPropEffectAddEvt(addProp, true, false, initParams);
            Destroy(addProp);
            setPropEffect("DieEffect", heroAttr.reviveTime);
            return null;
        }
        addProp.init(initParams);
        _curPropEffect.Add(addProp);
        PostPropEffectAddEvt(addProp, false, false, initParams);
        return addProp;
    }

    /// <summary>
    /// Builds an attack with only its owner set, so the posted attack value is 0.
    /// </summary>
    public void PostPropEffectManual(PropEffect addProp, bool isDie, bool isMount, Hero owner)
    {
        AttackSt attackSt = new AttackSt();
        attackSt.owner = owner;
        PostPropEffectAddEvt(addProp, isDie, isMount, attackSt);
    }

    /// <summary>
    /// Posts the local EFFECT_ADD event. The owning copy then sends the same data to the network
    /// when there is an effect or a death. The attack shown is attackValue * attackRation, so 20 *
    /// 1.5 gives 30. A non-debuff effect, a non-AttackSt first parameter or a null owner throws
    /// into the empty catch; the last of these happens only after the local event has gone out.
    /// </summary>
    private void PostPropEffectAddEvt(PropEffect addProp, bool isDie, bool isMount, params object[] ps)
    {
        try
        {
            AttackSt attackSt = (AttackSt)ps[0];
            int targetType = 0;
            if (addProp != null)
            {
                targetType = (int)((DebuffEffect)addProp).DebuffType;
            }
            float attackValue = attackSt.attackValue * attackSt.attackRation;
            DebuffEffectData data = new DebuffEffectData
            {
                owner = attackSt.owner,
                target = this,
                debuffType = targetType,
                isDie = isDie,
                isMount = isMount,
                attack = attackValue
            };
            SparkNotificationExtension.PostEvent(this, EFFECT_ADD, "onEffectAdd", data);
            if (networkView.isOwner)
            {
                if (addProp != null || isDie)
                {
                    NetWorkNotifyPropEffectAdd(attackSt.owner.networkView.viewID, targetType, isDie, isMount, attackValue);
                }
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Handles a debuff that was blocked by an active effect. HitLessEffect cancels all cost. While
    /// mounted, the hit drains pet energy instead of stamina. On foot, stamina damage still applies
    /// unless SpeedUpEffect5 shields against Octopus or UniqueFire hits.
    /// </summary>
    private void ReduceEnergyWhenHit(PropEffect addProp, params object[] ps)
    {
        if ((addProp is DebuffEffect) == false)
        {
            return;
        }
        if (GetComponent<HitLessEffect>() != null)
        {
            return;
        }
        if (mounting)
        {
            try
            {
                AttackSt attackSt = (AttackSt)ps[0];
                // The drain is the reduce time per hit for the attacker's pet level, as a share of
                // the pet duration: 2 s against a 10 s duration removes 20% of max energy. With no
                // owner, pet level 1 is used.
                int oppsitePetLevel = attackSt.owner == null ? 1 : attackSt.owner.heroAttr.PetLevel;
                float reduceTime = heroAttr.GetPetReduceTimePerHit(oppsitePetLevel);
                float per = reduceTime / heroAttr.petDurationTime;
                reduceEnergy(per);
                PostPropEffectAddEvt(addProp, false, true, ps);
                SparkLog.Log(heroAttr + " hit by " + addProp + ",reduce pet duration time =" + reduceTime);
            }
            catch
            {
                SparkLog.LogWarning("read attack struct fail!");
            }
        }
        else
        {
            if (GetComponent<SpeedUpEffect5>() != null)
            {
                if (((DebuffEffect)addProp).DebuffType == DebuffEffectType.Octopus || addProp is UniqueFireEffect)
                {
                    return;
                }
            }
            if (CanDieEffectAdded(addProp, ps))
            {
                PostPropEffectAddEvt(addProp, true, false, ps);
                Destroy(addProp);
                setPropEffect("DieEffect", heroAttr.reviveTime);
            }
        }
    }

    /// <summary>
    /// Applies a debuff's stamina damage and reports whether it killed. It returns false for
    /// non-debuffs, while a DieEffect is already present (so no damage lands during death), and
    /// whenever the attack data cannot be read.
    /// </summary>
    private bool CanDieEffectAdded(PropEffect addProp, params object[] ps)
    {
        if ((addProp is DebuffEffect) == false)
        {
            return false;
        }
        DieEffect lastEffect = GetComponent<DieEffect>();
        if(lastEffect != null)
        {
            return false;
        }
        DebuffEffect debuffEffect = (DebuffEffect)addProp;
        try
        {
            AttackSt attackSt = (AttackSt)ps[0];
            int oppsiteHeroLevel = attackSt.owner == null ? 1 : attackSt.owner.heroAttr.HeroLevel;
            float realAttack = (float)(attackSt.attackValue);
            float[] addValues = defenseAddValue(debuffEffect.DebuffType);
            // Damage is (attack * (1 + ratio) + flat) * level balance * attack ratio, where ratio
            // and flat come from defenseAddValue. Example: attack 20, ratio -0.1, flat -2, balance
            // 1, attack ratio 1 gives 20 * 0.9 - 2 = 16.
            realAttack = (realAttack * (1 + addValues[0]) + addValues[1]) * heroAttr.GetHeroLevelBalanceParam(oppsiteHeroLevel) * attackSt.attackRation;
            // A crit is possible only if the attacker's crit chance and crit multiplier minus 1
            // both exceed this hero's resistances. With crit [0.3, 2] against resistance [0.1,
            // 0.5], a roll of 0.00-0.99 below 0.2 multiplies the damage by 1.5.
            if (attackSt.owner != null && attackSt.owner.heroAttr.critical[0] > heroAttr.criticalResistance[0] && attackSt.owner.heroAttr.critical[1] - 1 > heroAttr.criticalResistance[1])
            {
                System.Random rd = new System.Random();
                int cirtValue = rd.Next(100);
                float cirt = (float)(cirtValue * 0.01);
                if (cirt < attackSt.owner.heroAttr.critical[0] - heroAttr.criticalResistance[0])
                {
                    realAttack *= attackSt.owner.heroAttr.critical[1] - heroAttr.criticalResistance[1];

                }
            }
            // Buff76 on the attacker raises the damage against a target above 75% stamina, and
            // Buff77 raises it against a target below 25%. At most one applies, since the two
            // ranges do not overlap.
            if (Stamina > maxStamina * 0.75f && attackSt.owner != null)
            {
                Buff76 buff76 = attackSt.owner.GetComponent<Buff76>();
                if (buff76 != null)
                {
                    realAttack *= 1 + buff76.AddRation;
                }
            }
            if (Stamina < maxStamina * 0.25f && attackSt.owner != null)
            {
                var buff77 = attackSt.owner.GetComponent<Buff77>();
                if (buff77 != null)
                {
                    realAttack *= 1 + buff77.AddRation;
                }
            }
            Stamina -= realAttack;
            lastReduceSta = realAttack;
            NotifyStaChange(-realAttack, (int)(debuffEffect.DebuffType), attackSt.owner);
            float energyAdd = CalcHurtAddEnergy(debuffEffect.DebuffType) * attackSt.attackRation;
            // The target gains energy for the hit type, scaled by the attack ratio. Stamina and
            // the UI are updated first.
            addEnergy(energyAdd, 1);//减蓝增加能量
            if (Stamina > 0)
            {
                return false;
            }
            // Reaching 0 stamina counts as death only for the locally simulated Player and AI.
            // Remote copies return false and wait for their owner's result.
            if (this is AI || this is Player)
            {
                return true;
            }
            return false;
        }
        catch
        {
            SparkLog.LogWarning("read attack struct fail!");
            return false;
        }
    }
    
    /// <summary>
    /// The damage dealt by the most recent hit, after all modifiers.
    /// </summary>
    public float lastReduceSta;
    /// <summary>
    /// The local player gets the stamina after the fly animation; others get it at once together
    /// with the change notice. percent is a share of maxStamina, so 0.2 of 100 adds 20.
    /// </summary>
    public void addStaPercent(float percent){
        if (this is Player)
        {
            SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnStaValueAdd], 1);
            StartCoroutine(addStaDelay(percent, FlyStamina.AnimationTime));
        }
        else
        {
            Stamina += maxStamina*percent;
            NotifyStaChange(maxStamina * percent, 0, null);
        }
    }

    public System.Collections.IEnumerator addStaDelay(float percent, float time)
    {
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
        }
        Stamina+=maxStamina*percent;
        NotifyStaChange(maxStamina * percent, 0, null);
    }

    /// <summary>
    /// Removes percent of maxStamina directly, with no defence or crit. At 0 or below it applies
    /// DieEffect and returns true. Example: 30 of 100 left with percent 0.5 ends at 0 and dies.
    /// </summary>
    public bool reduceStamina(float percent, int type = 0, Hero owner = null)
    {
        float addSta = maxStamina * percent;
        Stamina -= addSta;
        NotifyStaChange(-addSta, type, owner);
        if (Stamina <= 0)
        {
            setPropEffect("DieEffect", heroAttr.reviveTime);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The attacker is sent as its view id, with 0 meaning self-inflicted. The server relays the
    /// absolute stamina to the other clients. A client posts the change for the UI, and in PVP the
    /// local player also sends its stamina to the server.
    /// </summary>
    public void NotifyStaChange(float addSta, int param = 0, Hero owner = null)
    {
        //自己产生的扣血
        ulong ownerId = 0;
        if (owner == null)
        {
            ownerId = 0;
        }
		else
		{
            uLink.NetworkViewID id = owner.networkView.viewID;
            ownerId = (ulong)id.id;
		}

        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "changeStamina", uLink.RPCMode.OthersExceptOwner, stamina, ownerId);
        }
        else
        {
            StaChangeData data = new StaChangeData()
            {
                addSta = addSta,
                maxSta = maxStamina,
                param = param,
                currentSta = stamina,
                owner = owner
            };
            SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnStaValueChange], data);
            if (this is Player)
            {
                if (!ClientBattleManager.Instance.IsPVE)
                {
                    SparkNetworkView.clientCallRPC(networkView, "changeStamina", stamina, ownerId);
                }

            }
        }
    }

    /// <summary>
    /// Returns {ratio, flat} for the damage formula in CanDieEffectAdded: the negated per-type
    /// reduction plus the general hit bonus. Example: reduction ratio 0.1 and value 2 with no bonus
    /// gives {-0.1, -2}. Types outside the six listed get only the hit bonus.
    /// </summary>
    public float[] defenseAddValue(DebuffEffectType type)
    {
        float[] result;
        switch (type)
        {
            case DebuffEffectType.Unique:
                result = new float[2] { -heroAttr.propHitReduceRation[0], -heroAttr.propHitReduceValue[0] };
                break;
            case DebuffEffectType.Missile:
                result = new float[2] { -heroAttr.propHitReduceRation[1], -heroAttr.propHitReduceValue[1] };
                break;
            case DebuffEffectType.Morph:
                result = new float[2] { -heroAttr.propHitReduceRation[2], -heroAttr.propHitReduceValue[2] };
                break;
            case DebuffEffectType.Octopus:
                result = new float[2] { -heroAttr.propHitReduceRation[3], -heroAttr.propHitReduceValue[3] };
                break;
            case DebuffEffectType.Magnet:
                result = new float[2] { -heroAttr.propHitReduceRation[4], -heroAttr.propHitReduceValue[4] };
                break;
            case DebuffEffectType.Robot:
                result = new float[2] { -heroAttr.propHitReduceRation[5], -heroAttr.propHitReduceValue[5] };
                break;
            default:
                result = new float[2];
                break;
        }
        result[0] += heroAttr.hitValueAdd[0];
        result[1] += heroAttr.hitValueAdd[1];
        return result;
    }

    /// <summary>
    /// Energy share gained when hit by each debuff type, indexed the same way as defenseAddValue.
    /// Other types give 0.
    /// </summary>
    public float CalcHurtAddEnergy(DebuffEffectType type)
    {
        switch (type)
        {
            case DebuffEffectType.Unique:
                return heroAttr.hitAddEnergy[0];
            case DebuffEffectType.Missile:
                return heroAttr.hitAddEnergy[1];
            case DebuffEffectType.Morph:
                return heroAttr.hitAddEnergy[2];
            case DebuffEffectType.Octopus:
                return heroAttr.hitAddEnergy[3];
            case DebuffEffectType.Magnet:
                return heroAttr.hitAddEnergy[4];
            case DebuffEffectType.Robot:
                return heroAttr.hitAddEnergy[5];
            default:
                return 0;
        }
    }

    /// <summary>
    /// Unique props and unknown types earn nothing. A locally simulated Player or AI gains the
    /// energy, the server forwards the call to the owner, and a remote copy on a client forwards it
    /// to the server.
    /// </summary>
    [RPC]
    public void BestUsePropAddEnergy(int type)
    {
        float addRatio = 0;
        switch (type)
        {
            case (int)PropType.Missile:
                addRatio = heroAttr.bestUsePropAddEnergy[1];
                break;
            case (int)PropType.Morph:
                addRatio = heroAttr.bestUsePropAddEnergy[2];
                break;
            case (int)PropType.Octopus:
                addRatio = heroAttr.bestUsePropAddEnergy[3];
                break;
            case (int)PropType.Magnet:
                addRatio = heroAttr.bestUsePropAddEnergy[4];
                break;
            case (int)PropType.Robot:
                addRatio = heroAttr.bestUsePropAddEnergy[5];
                break;
            case (int)PropType.Speed:
                addRatio = heroAttr.bestUsePropAddEnergy[6];
                break;
            case (int)PropType.Shield:
                addRatio = heroAttr.bestUsePropAddEnergy[7];
                break;
            default:
                return;
        }
        if (this is Player || this is AI)
        {
            addEnergy(addRatio, 0);
        }
        else if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "BestUsePropAddEnergy", uLink.RPCMode.Owner, type);
        }
        else
        {
            SparkNetworkView.clientCallRPC(networkView, "BestUsePropAddEnergy", type);
        }
    }

    /// <summary>
    /// Takes an effect out of the active list. The component itself is not destroyed here.
    /// </summary>
    internal void removePropEffect(PropEffect propEffect)
    {
        _curPropEffect.Remove(propEffect);
    }
    #endregion

    /// <summary>
    /// Parents a prefab above the hero's head at the wand holder and destroys it after 1 second.
    /// </summary>
    internal System.Collections.IEnumerator TrigOverHead(string prefab)
    {
        GameObject sheepTrig = SparkExtensions.Clone(Resources.Load<GameObject>(prefab));
        sheepTrig.setParent(WandHolder, 1f);
        yield return new WaitForSeconds(1f);
        Destroy(sheepTrig.gameObject);
    }

    #region Special Effect
    /// <summary>
    /// On the server, an AI gets the effect at once and a player's call is forwarded to its owner.
    /// On a client, the effect is applied wherever the RPC lands.
    /// </summary>
    [RPC]
    public void heroSetEffcet(string effectName, float duration)
    {
        if (SparkNetwork.isServer)
        {
            if(this is AI)
            {
                setPropEffect(effectName, duration);
            }
            else
            {
                SparkNetworkView.serverCallRPC(networkView, "heroSetEffcet", uLink.RPCMode.Owner, effectName, duration);
            }
            return;
        }
        setPropEffect(effectName, duration);
    }

    /// <summary>
    /// Applies locally on the owner or in PVE; a remote copy asks the server, which routes the call
    /// to the owner.
    /// </summary>
    internal void networkSetEffcet(string effectName, float duration)
    {
        if (networkView.isOwner || ClientBattleManager.Instance.IsPVE)
        {
            setPropEffect(effectName, duration);
        }
        else
        {
            SparkNetworkView.clientCallRPC(networkView, "heroSetEffcet", effectName, duration);
        }
    }
    #endregion
    /// <summary>
    /// AI transforms on the server, player heroes on their owning client. A proxy forwards to the
    /// server, and the server forwards to the owner.
    /// </summary>
    [RPC]
    internal void networkOnTransfrom()
    {
        if (SparkNetwork.isServer)
        {
            if (this is AI)
            {
                transformation();
                return;
            }
            SparkNetworkView.serverCallRPC(networkView, "networkOnTransfrom", uLink.RPCMode.Owner);
        }
        else
        {
            if (networkView.isOwner)
            {
                transformation();
            }
            else if (networkView.isProxy)
            {
                SparkNetworkView.clientCallRPC(networkView, "networkOnTransfrom");
            }
        }
    }

    
    bool isTransformed = false;
    /// <summary>
    /// Works only once per hero: +2 to both base and current run power. A black man also becomes
    /// the super man.
    /// </summary>
    private void transformation()
    {
        if (isTransformed == false)
        {
            isTransformed = true;
            runMotor.BasePower += 2f;
            runMotor.Power += 2f;
            if (IsBlackMan)
            {
                GetComponent<EscapeBlackMan>().TransToSuperMan();
            }
        }
    }
    protected bool isHeroRestrict = false;
    #region RestrictHeroState
    /// <summary>
    /// The server relays the state to everyone but the owner, and the owner echoes it to the
    /// server. Each client then freezes the view animators (speed 0) and pauses every particle
    /// system, or resumes them with speed 1 and Play.
    /// </summary>
    [RPC]
    public void RestrictHeroState(bool state)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "RestrictHeroState", uLink.RPCMode.OthersExceptOwner, state);
        }
        else
        {
            if (networkView.isOwner)
            {
                SparkNetworkView.clientCallRPC(networkView, "RestrictHeroState", state);
            }
            isHeroRestrict = state;
            Transform trans = cachedTransform.Find("ViewHolder/View");
            Animator[] anims = trans.GetComponentsInChildren<Animator>();
            for (int i = 0; i < anims.Length; i++)
            {
                if (state)
                {
                    anims[i].speed = 0;
                }
                else
                {
                    anims[i].speed = 1;
                }
            }
            ParticleSystem[] particles = cachedTransform.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                if (state)
                {
                    particles[i].Pause();
                }
                else
                {
                    particles[i].Play();
                }
            }
        }
    }
    #endregion
    #region 召唤
    /// <summary>
    /// The same routing as other hits: the server hits an AI directly or forwards to the owner, a
    /// proxy forwards to the server, and the owner checks range and applies.
    /// </summary>
    [RPC]
    public void NetWorkHitByDragonShake(uLink.NetworkViewID ownerViewId)
    {
        if (SparkNetwork.isServer)
        {
            if(this is AI)
            {
                Hero castHero = this.GetComponentByViewID<Hero>(ownerViewId);
                CheckAndHitByDragon(castHero);
            }
            else
            {
                SparkNetworkView.serverCallRPC(networkView, "NetWorkHitByDragonShake", uLink.RPCMode.Owner, ownerViewId);
            }
            
        }
        else if (networkView.isProxy)
        {
            SparkNetworkView.clientCallRPC(networkView, "NetWorkHitByDragonShake", ownerViewId);
        }
        else
        {
            Hero castHero = this.GetComponentByViewID<Hero>(ownerViewId);
            CheckAndHitByDragon(castHero);
        }
    }

    /// <summary>
    /// Hits only a grounded hero within 10 units of the caster, for example 8 units away on the
    /// ground.
    /// </summary>
    public void CheckAndHitByDragon(Hero owner)
    {
        if ((owner.cachedTransform.position - cachedTransform.position).magnitude < 10 && IsOnGround)
        {
            setPropEffect("HitByDragon1Effect", owner);
        }
    }
    #endregion

    /// <summary>
    /// AI heroes never get a mini camera, neither on the server nor on the owning side. The owner
    /// asks the MiniCameraManager to follow the target hero.
    /// </summary>
    [RPC]
    public void NetWorkSetMiniCam(uLink.NetworkViewID targetViewId)
    {
        if (SparkNetwork.isServer)
        {
            if(this is AI)
            {
                return;
            }
            SparkNetworkView.serverCallRPC(networkView, "NetWorkSetMiniCam", uLink.RPCMode.Owner, targetViewId);
        }
        else if (networkView.isOwner)
        {
            if (this is AI)
            {
                return;
            }
            Hero targetHero = this.GetComponentByViewID<Hero>(targetViewId);
            SparkSingleton<MiniCameraManager>.Instance.request(targetHero, 0);
        }
        else
        {
            SparkNetworkView.clientCallRPC(networkView, "NetWorkSetMiniCam", targetViewId);
        }
    }

    #region ShowHero
    /// <summary>
    /// The owner applies the change and then sends it to the server, and the server relays it to
    /// the others. Each receiver shows or hides the character, any morph view and any mount
    /// together.
    /// </summary>
    [RPC]
    public void ShowHeroView(bool isShow)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "ShowHeroView", uLink.RPCMode.OthersExceptOwner, isShow);
        }
        else if (networkView.isOwner)
        {
            if (isShow)
            {
                CharacterView.transform.ShowGameObject("Character");
                if (morphView != null)
                {
                    morphView.transform.ShowGameObject("Character");
                }
                if (mountCom != null)
                {
                    mountCom.cachedTransform.ShowGameObject("Character");
                }
            }
            else
            {
                CharacterView.transform.HideGameObject();
                if (morphView != null)
                {
                    morphView.transform.HideGameObject();
                }
                if (mountCom != null)
                {
                    mountCom.cachedTransform.HideGameObject();
                }
            }
            SparkNetworkView.clientCallRPC(networkView, "ShowHeroView", isShow);
        }
        else
        {
            if (isShow)
            {
                CharacterView.transform.ShowGameObject("Character");
                if (morphView != null)
                {
                    morphView.transform.ShowGameObject("Character");
                }
                if (mountCom != null)
                {
                    mountCom.cachedTransform.ShowGameObject("Character");
                }
            }
            else
            {
                CharacterView.transform.HideGameObject();
                if (morphView != null)
                {
                    morphView.transform.HideGameObject();
                }
                if (mountCom != null)
                {
                    mountCom.cachedTransform.HideGameObject();
                }
            }
        }
    }

    /// <summary>
    /// Hides by scaling the view to zero, not by deactivating it, and hides the tail too; ShowView
    /// undoes both.
    /// </summary>
    public void HideView()
    {
        CharacterView.transform.localScale = Vector3.zero;
        EnableTail(false);
    }

    public void ShowView()
    {
        CharacterView.transform.localScale = Vector3.one;
        EnableTail(true);
    }

    #endregion

    #region Steel
    /// <summary>
    /// On the server, a player's notice is forwarded to its owner, while an AI falls through and
    /// posts the event on the server. A proxy forwards the notice to the server, and the owner
    /// posts the steal event.
    /// </summary>
    [RPC]
    public void NetWorkNotifyPropSteeled(int propId)
    {
        if (SparkNetwork.isServer)
        {
            if(this is AI == false)
            {
                SparkNetworkView.serverCallRPC(networkView, "NetWorkNotifyPropSteeled", uLink.RPCMode.Owner, propId);
                return;
            }
            
        }
        else if (networkView.isProxy)
        {
            SparkNetworkView.clientCallRPC(networkView, "NetWorkNotifyPropSteeled", propId);
            return;
        }
        SparkNotificationExtension.PostEvent(this, EVENT_PROP_STEEL, "onPropSteel", propId);
    }
    #endregion
    #region Morph
    [HideInInspector]
    public GameObject morphView;
    private BattleMenuLogic _battleMenu;

    /// <summary>
    /// A death notice raises the killer's run power and base power by 2, capped at 13
    /// (MAX_JUMP_SPEED): power 12 becomes 13. This happens on the server and on proxies. The server
    /// relays to the others, proxies post EFFECT_ADD, and the owner sends its own notice to the
    /// server.
    /// </summary>
    [RPC]
    public void NetWorkNotifyPropEffectAdd(uLink.NetworkViewID ownerViewId, int debuffType, bool isDie, bool isMount, float attack)
    {
        if (SparkNetwork.isServer)
        {
            Hero owner = this.GetComponentByViewID<Hero>(ownerViewId);
            if (isDie)
            {
                owner.runMotor.BasePower = owner.runMotor.Power = Mathf.Min(owner.runMotor.Power + 2, MAX_JUMP_SPEED);
            }
            SparkNetworkView.serverCallRPC(networkView, "NetWorkNotifyPropEffectAdd", uLink.RPCMode.OthersExceptOwner, ownerViewId, debuffType, isDie, isMount, attack);
        }
        else if (networkView.isProxy)
        {
            Hero owner = this.GetComponentByViewID<Hero>(ownerViewId);
            DebuffEffectData data = new DebuffEffectData()
            {
                owner = owner,
                target = this,
                debuffType = debuffType,
                isDie = isDie,
                isMount = isMount,
                attack = attack
            };
            if (isDie)
            {
                owner.runMotor.BasePower = owner.runMotor.Power = Mathf.Min(owner.runMotor.Power + 2, MAX_JUMP_SPEED);
            }
            SparkNotificationExtension.PostEvent(this, EFFECT_ADD, "onEffectAdd", data);
        }
        else if (networkView.isOwner)
        {
            SparkNetworkView.clientCallRPC(networkView, "NetWorkNotifyPropEffectAdd", ownerViewId, debuffType, isDie, isMount, attack);
        }
    }

    /// <summary>
    /// The server relays the morph. For non-AI heroes, it builds the server-side morph view only
    /// when ServerNeedMorph allows it. The morph waits until the sender's timestamp plus the sync
    /// delay, then hides the character and any mount and replaces any previous morph view.
    /// </summary>
    [RPC]
    internal IEnumerator morph(string prefabName, ulong time = 0)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "morph", uLink.RPCMode.OthersExceptOwner, prefabName, time);
            if (this is AI == false)
            {
                if (ServerNeedMorph(prefabName) == false)
                {
                    yield break;
                }
            }
        }

        // The wait is (sender time + clientDelayTime - now) / 1000 seconds. Sent at 10000 ms with
        // a 100 ms delay and received at 10050 ms, it waits 0.05 s. A time of 0 gives a negative
        // value, so there is no wait.
        float waitTime = (time + (ulong)SmoothPositionSync.clientDelayTime - (float)uLink.Network.timeInMillis) / 1000;
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }

        CharacterView.transform.HideGameObject();
        

        if (mountCom != null)
        {
            mountCom.cachedTransform.HideGameObject();
        }

        Transform parentTrans;
        if (CharacterView != null)
        {
            parentTrans = CharacterView.transform.parent;
        }
        else
        {
            parentTrans = cachedTransform.FindChild("ViewHolder/View");
        }
        if (morphView != null)
        {
            Destroy(morphView);
        }
        string prefabPath;
        if (SparkNetwork.isServer)
        {
            prefabPath = "Server/Props/Morph/" + prefabName;
        }
        else
        {
            prefabPath = "Client/Props/Morph/" + prefabName;
            if (_battleMenu == null)
            {
                _battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
            }
            if (_battleMenu != null)
            {
                _battleMenu.OnMorphAdded(this, prefabName);
            }
        }
        morphView = SparkExtensions.Clone(Resources.Load<GameObject>(prefabPath));
        morphView.setParent(parentTrans, 1f);

    }

    /// <summary>
    /// The server needs a player's morph view only if an AI enemy exists and the morph is the
    /// unique water one.
    /// </summary>
    private bool ServerNeedMorph(string prefabPath)
    {
        bool hasAI = false;
        List<Hero> targets = battleManager.Heros;
        targets = RemoveFriends(targets);
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] is AI)
            {
                hasAI = true;
                break;
            }
        }
        if (!hasAI)
        {
            return false;
        }
        return prefabPath == UniqueWaterEffect.prefabName;
    }

    private bool ServerNeedMount()
    {
        return battleManager.serverBattleManger.isAIInBattle;
    }

    /// <summary>
    /// For non-AI heroes, the server only destroys its morph view and relays. Elsewhere it waits
    /// for the synced time and shows the character again, unless the mount is a Machine1. It then
    /// restores item use, air jumps, mounting and standing.
    /// </summary>
    [RPC]
    internal IEnumerator unMorph(ulong time,bool destroyMorphView)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "unMorph", uLink.RPCMode.OthersExceptOwner, time,destroyMorphView);
            if (this is AI == false)
            {
                Destroy(morphView);
                yield break;
            }
        }
        float waitTime = (time + (ulong)SmoothPositionSync.clientDelayTime - (float)uLink.Network.timeInMillis) / 1000;
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }


        if (mountCom == null || (mountCom is Machine1) == false)
        {
            CharacterView.transform.ShowGameObject("Character");
        }  
        if (destroyMorphView)
        {
            Destroy(morphView);
            morphView = null;
        }

        CanUseItem = true;
        CanAirJump = true;
        CanMountPet = true;
        CanStand = true;
        if (!SparkNetwork.isServer)
        {
            if (_battleMenu == null)
            {
                _battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
            }
            if (_battleMenu != null)
            {
                _battleMenu.OnMorphRemoved(this);
            }
        }
    }
    #endregion

    /// <summary>
    /// The server relays to the others. Each client finds the attacker by view id, reports the
    /// difference from its current stamina with param -1, then sets the new value. An id of 0 or an
    /// unknown id leaves the owner null.
    /// </summary>
    [RPC]
    internal void changeStamina(float sta,ulong ownerViewId)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "changeStamina", uLink.RPCMode.OthersExceptOwner, sta, ownerViewId);
        }
        else
        {
            Hero owner = null;
            List<Hero> heros = ClientBattleManager.Instance.Heros;
            for (int i = 0; i < heros.Count; i++)
            {
                uLink.NetworkViewID viewId = heros[i].networkView.viewID;
                if ((ulong)viewId.id == ownerViewId)
                {
                    owner = heros[i];
                    break;
                }
            }

            StaChangeData data = new StaChangeData()
            {
                addSta = sta - Stamina,
                maxSta = maxStamina,
                param = -1,
                currentSta = sta,
                owner = owner
            };
            SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnStaValueChange], data);
            Stamina = sta;
        }
    }

    /// <summary>
    /// The server relays the energy. Clients apply it at the sender's timestamp plus the sync
    /// delay, as morph does.
    /// </summary>
    [RPC]
    internal IEnumerator changeEnergy(float energy, ulong time)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "changeEnergy", uLink.RPCMode.OthersExceptOwner, energy, time);
        }
        else
        {
            float waitTime = (time + (ulong)SmoothPositionSync.clientDelayTime - (float)uLink.Network.timeInMillis) / 1000;
            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }
            Energy = energy;
        }
    }

    #region Mount
    /// <summary>
    /// Builds the pet and seats the character in its HeroSeat. The server relays the call for
    /// player heroes and builds the pet only when an AI is in the battle. A call with a nonzero
    /// time comes from the network and also sets Energy. The pet-appear effect on clients is
    /// removed after 1 second.
    /// </summary>
    [RPC]
    public virtual IEnumerator mount(string petName, ulong time,float energy)
    {
        if (SparkNetwork.isServer)
        {
            if (this is AI == false)
            {
                SparkNetworkView.serverCallRPC(networkView, "mount", uLink.RPCMode.OthersExceptOwner, petName, time, energy);
            }
            if (ServerNeedMount() == false)
            {
                yield break;
            }
        }

        float waitTime = (time + (ulong)SmoothPositionSync.clientDelayTime - (float)uLink.Network.timeInMillis) / 1000;
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }

        GameObject petAppear = null;
        string prefab;
        if (SparkNetwork.isServer)
        {
            prefab = "Server/Pet/" + petName;
        }
        else
        {
            prefab = "Client/Pet/" + petName;

            petAppear = SparkExtensions.Clone(Resources.Load<GameObject>("Client/Others/petAppear"));
            Transform viewHolder = currentView.ShieldHolder;
            petAppear.setParent(viewHolder, 1f);
            petAppear.transform.localScale = Vector3.one *2f ;
        }
        if (time != 0)
        {
            Energy = energy;
        }

        if (energy >= MAX_ENERGY)
        {
            SparkNotificationExtension.PostEvent(this, EVENT_PLAYER_MOUNT, "onPlayerMount", null);
        }
       
        setAnimatorBool("canStand", false);
        setAnimatorBool("canGrab", false);
        GameObject pet = SparkExtensions.Clone(Resources.Load<GameObject>(prefab));
        GameObject seat = pet.FindDescendant("HeroSeat");
        pet.setParent(cachedTransform.FindChild("ViewHolder/View"),1f);
        pet.transform.localRotation = Quaternion.identity;
        if (CharacterView != null)
        {
            CharacterView.transform.parent = seat.transform;
            CharacterView.transform.localPosition = Vector3.zero;
        }
        // Effects attached to the hero's holders move into the pet's holders. Holders the pet
        // lacks keep the hero's, so GetPropHolder still finds them.
        ChangeViewHolder(pet.GetComponent<ViewHolder>());
        StartCoroutine(playAnimation("Mount"));

        AdjustPetAttr(pet);

        yield return new WaitForSeconds(1f);
        Destroy(petAppear);
	}

    private void AdjustPetAttr(GameObject pet)
    {
        float petBaseSpeed = heroAttr.petBaseSpeed;
        pet.GetComponent<Mount>().init(this, petBaseSpeed);
    }
    protected float petEnergy = 0;
    /// <summary>
    /// Capped at maxEnergy but not at zero. The local player sees it as a 0..100 percentage.
    /// </summary>
    public virtual float PetEnergy
    {
        get
        {
            return petEnergy;
        }
        set
        {
            petEnergy = value;
            if (petEnergy > maxEnergy)
            {
                petEnergy = maxEnergy;
            }
            if (this is Player)
            {
                SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnPetSkillValueChange], petEnergy / maxEnergy * MAX_ENERGY);
            }
        }
    }

    /// <summary>
    /// The server relays to everyone but the owner, and the owner echoes it to the server; every
    /// copy with a mount then enables the pet attack.
    /// </summary>
    [RPC]
    public void EnablePetAttack(float time)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "EnablePetAttack", uLink.RPCMode.AllExceptOwner, time);
        }
        else if (networkView.isOwner)
        {
            SparkNetworkView.clientCallRPC(networkView, "EnablePetAttack", time);
        }
        if (mountCom != null)
        {
            mountCom.EnablePetAttack();
        }
    }

    /// <summary>
    /// The pet skill fires only when PetEnergy is at least MAX_ENERGY (100) and a mount exists.
    /// </summary>
    public void tryDoPetSkill()
    {
        if (PetEnergy < MAX_ENERGY)
        {
            return;
        }
        if (mountCom != null)
        {
            mountCom.UsePetSkill();
        }
    }

    protected float energy;
    [HideInInspector]
    public float maxEnergy;
    /// <summary>
    /// Clamped to 0..maxEnergy. The local player's UI gets a 0..100 value, and the owning copy
    /// sends the value with the current network time. This means every change on the owner,
    /// including those from addEnergy and tryMount, is sent by RPC.
    /// </summary>
    public virtual float Energy
    {
        get
        {
            return energy;
        }
        set
        {
            energy = value;

            if (energy < 0)
            {
                energy = 0;
            }
            if (energy > maxEnergy)
            {
                energy = maxEnergy;
            }
            if (this is Player)
            {
                if (IsBlackMan)
                {
                    SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnBlackManEnergyAdd], energy / maxEnergy * MAX_ENERGY);
                }
                else
                {
                    SparkExtensions.postNotification(this, ClientBattleManager.Evt2String[EvtType.OnSkillValueChange], energy / maxEnergy * MAX_ENERGY);
                }
            }
            if (networkView.isOwner)
            {
                SparkNetworkView.clientCallRPC(networkView, "changeEnergy", energy, uLink.Network.timeInMillis);
            }
        }
    }
    #region Black Man skill
    /// <summary>
    /// Returns the EscapeBlackMan component only for the black man. The three skill methods below
    /// also require CanUseItem.
    /// </summary>
    private EscapeBlackMan GetBlackManCom()
    {
        if (IsBlackMan)
        {
            return GetComponent<EscapeBlackMan>();
        }
        return null;
    }

    public void tryDoBlackManSkill1()
    {
        EscapeBlackMan blackmanCom = GetBlackManCom();
        if (blackmanCom != null && CanUseItem == true)
        {
            blackmanCom.UseEnergyShiled();
        }
    }

    public void tryDoBlackManSkill2()
    {
        EscapeBlackMan blackmanCom = GetBlackManCom();
        if (blackmanCom != null && CanUseItem == true)
        {
            blackmanCom.QuickMove();
        }
    }

    public void tryDoBlackManSkill3()
    {
        EscapeBlackMan blackmanCom = GetBlackManCom();
        if (blackmanCom != null && CanUseItem == true)
        {
            blackmanCom.UseUniqueSkill();
        }
    }
    #endregion
    
    /// <summary>
    /// Needs mounting allowed, no black man, a pet view, and at least half of max energy. Mounting
    /// ends snowballs, slides and cannons. It costs 25% of max energy reduced by reduceMountEnergy:
    /// with 100 max and 0.2 reduction, 20 energy. It then applies PetEffect, mounts locally and
    /// announces the mount over the network unless in PVE.
    /// </summary>
    public void tryMount()
    {
        string pet = heroAttr.GetPetView();
        if (CanMountPet == false || IsBlackMan || pet == null)
        {
            return;
        }

        if (mounting == false && Energy >= maxEnergy * 0.5f)
        {
            mounting = true;

            for (int i = 0; i < CurrentPropEffect.Count; i++)
            {
                if (CurrentPropEffect[i] is UniqueWaterEffect)
                {
                    ((UniqueWaterEffect)CurrentPropEffect[i]).DestroySnowBall();
                }

                if (CurrentPropEffect[i] is SlideTrackEffect)
                {
                    ((SlideTrackEffect)CurrentPropEffect[i]).GetOffSlider();
                }

                if (CurrentPropEffect[i] is SitOnCannonEffect)
                {
                    CurrentPropEffect[i].DestroyMe();
                }
            }

            float percent = 0.25f*(1-heroAttr.reduceMountEnergy);
            Energy -= maxEnergy*percent;
            setPropEffect("PetEffect");
            if (SparkNetwork.isServer)
            {
                StartCoroutine(mount(pet, 0, Energy));
                SparkNetworkView.serverCallRPC(networkView, "mount", uLink.RPCMode.OthersExceptOwner, pet, uLink.Network.timeInMillis, energy);
            }
            else
            {
                StartCoroutine(mount(pet, 0, Energy));
                if (!ClientBattleManager.Instance.IsPVE)
                {
                    SparkNetworkView.clientCallRPC(networkView, "mount", pet, uLink.Network.timeInMillis, Energy);
                }
            }
            if (faceManager != null)
            {
                faceManager.SetHeroFace(HeroFaceManager.FaceType.Laugh);
            }
            canCancleMount = false;
            StartCoroutine(ColdDownCancleMount());
        }
    }

    IEnumerator ColdDownCancleMount()
    {
        yield return new WaitForSeconds(MOUNT_CD);
        canCancleMount = true;
    }

    /// <summary>
    /// time is in milliseconds and divided as an integer, so 1500 waits 1 s and anything under 1000
    /// waits 0. The character goes back under ViewHolder/View, PetEffect is ended, and the hero's
    /// own view holder and its effects return.
    /// </summary>
    public IEnumerator dismount(ulong time = 0)
    {
        if (time > 0)
        {
            yield return new WaitForSeconds(time / 1000);
        }
        GameObject viewHolder = SparkExtensions.FindChild(cachedGameObject, "ViewHolder/View");
        if (CharacterView != null)
        {
            CharacterView.transform.parent = viewHolder.transform;
            CharacterView.transform.localPosition = Vector3.zero;
            CharacterView.transform.localRotation = Quaternion.identity;
        }

        if (!SparkNetwork.isServer)
        {
            setAnimatorBool("canStand", true);
            setAnimatorBool("canGrab", true);
            StartCoroutine(playAnimation("run"));
        }

        mounting = false;
        PetEffect peteffect = GetComponent<PetEffect>();
        if (peteffect != null)
        {
            peteffect.DestroyMe();
        }

        ChangeViewHolder(heroView);
    }

    /// <summary>
    /// The server relays the call to others. A player's owning copy echoes it to the server; an
    /// AI's does not. Every copy with a mount starts the pet-destroy coroutine on the mount.
    /// </summary>
    [RPC]
    internal void tryDismount()
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "tryDismount", uLink.RPCMode.OthersExceptOwner);
        }
        else
        {
            if (networkView.isOwner)
            {
                if (this is AI == false)
                {
                    SparkNetworkView.clientCallRPC(networkView, "tryDismount");
                }
            }
        }
        if (mountCom != null)
        {
            mountCom.StartCoroutine(mountCom.DestroyPet());
        }
    }
    #endregion
    #region Cannon
    /// <summary>
    /// The server relays the call and detaches a player's cannon ball from its own copy. The owner
    /// only echoes to the server, and the other clients detach their local copy of the ball.
    /// </summary>
    [RPC]
    public void GetOffCannon(int networkGoId)
    {
        if (SparkNetwork.isServer)
        {
            SparkNetworkView.serverCallRPC(networkView, "GetOffCannon", uLink.RPCMode.OthersExceptOwner, networkGoId);
            if (this is AI == false)
            {
                GameObject cannonBall = battleManager.serverBattleManger.GetNetworkGo(networkGoId);
                //cannonBall could be null when the bool is get at the same time another hero hit the hero
                if(cannonBall!=null){
                    cannonBall.GetComponent<CannonBall>().DeattachFromHero();
                }
                
            }
        }
        else
        {
            if (networkView.isOwner)
            {
                SparkNetworkView.clientCallRPC(networkView, "GetOffCannon", networkGoId);
            }
            else
            {
                GameObject cannonBall = RMDEMO_Client.Instance.GetNetworkGo(networkGoId);
                if (cannonBall != null)
                {
                    cannonBall.GetComponent<CannonBall>().DeattachFromHero();
                }
            }
        }
    }
    #endregion
    #region Magnet 
    /// <summary>
    /// Runs on the server for AI, and on the owning client or in PVE for others. Direction 1 pushes
    /// forward with positive force and any other direction pulls back. The visual always plays, but
    /// a backward pull is ignored while SpeedUpEffect3 is active.
    /// </summary>
    public void magneted(int direction, float pushForce, string hitEffect, float staAttackValue, float duration, float ration, Hero owner = null)
    {
        if ((SparkNetwork.isServer && this is AI) || (networkView.isOwner || ClientBattleManager.Instance.IsPVE))
        {
            float force = direction == 1 ? pushForce : -pushForce;
            AttackSt attack = new AttackSt(staAttackValue, 1, owner);
            SpeedDownSt speedDown = new SpeedDownSt(duration, ration);
            StartCoroutine(AddMagnetEffect(force));
            if (direction == -1 && GetComponent<SpeedUpEffect3>() != null)
            {
                return;
            }
            setPropEffect(hitEffect, attack, force, speedDown);
        }
    }

    /// <summary>
    /// Chooses the forward or behind hit prefab by the sign of the force, shows it at the wand
    /// holder for 1 second, then destroys it through the server or client network helper.
    /// </summary>
    private System.Collections.IEnumerator AddMagnetEffect(float force)
    {
        string prefab = force > 0 ? "Client/Props/Magnet/magnetHitForward" : "Client/Props/Magnet/magnetHitBehind";
        int magnetEffectId = -1;
        GameObject magnetEffect = null;
        if (SparkNetwork.isServer)
        {
            magnetEffectId = battleManager.serverBattleManger.ServerInstantiatePrefab(prefab, Vector3.zero, networkView.viewID, 6);
        }
        else
        {
            magnetEffect = RMDEMO_Client.Instance.prefabInstantiate(prefab, string.Empty, Vector3.zero, networkView.viewID, WandHolder, 6);
        }
        yield return new WaitForSeconds(1f);
        if (SparkNetwork.isServer)
        {
            battleManager.serverBattleManger.serverDestroyGO(magnetEffectId);
        }
        else
        {
            RMDEMO_Client.Instance.destroyNetworkGO(magnetEffect);
        }
    }

    [RPC]
    public void castMagneted(int direction, float pushForce, string hitEffect, float staAttackValue, float duration, float ration, uLink.NetworkViewID ownerViewId)
    {
        Hero castHero = this.GetComponentByViewID<Hero>(ownerViewId);
        magneted(direction, pushForce, hitEffect, staAttackValue, duration, ration, castHero);
    }

    /// <summary>
    /// Server entry point: an AI is hit at once, and a player's hit is forwarded to its owner
    /// through castMagneted, which applies it there.
    /// </summary>
    [RPC]
    public void castMagnet(int direction, float pushForce, string hitEffect, float staAttackValue, float duration, float ration, uLink.NetworkViewID ownerViewId)
    {
        if (SparkNetwork.isServer)
        {
            if (this is AI)
            {
                Hero castHero = this.GetComponentByViewID<Hero>(ownerViewId);
                magneted(direction, pushForce, hitEffect, staAttackValue, duration, ration, castHero);
            }
            else
            {
                SparkNetworkView.serverCallRPC(networkView, "castMagneted", uLink.RPCMode.Owner, direction, pushForce, hitEffect, staAttackValue, duration, ration, ownerViewId);
            }
        }
    }
    #endregion
    #region Other Props
    /// <summary>
    /// An id of -1 means the hero has no unique prop. Otherwise it goes through the normal slot and
    /// cooldown checks of trySetProp.
    /// </summary>
    public PropBase trySetUniqueProp()
    {
        int uniquePropId = heroAttr.UniquePropId;
        if (uniquePropId != -1)
        {
            return trySetProp(uniquePropId);
        }
        return null;
    }
    #endregion

    public ViewHolder currentView;
    public GameObject CharacterView;
    /// <summary>
    /// Moves everything attached to the old holders into the new ones, then fills any holder the
    /// new view lacks with the old one, before making it current. A null argument leaves the view
    /// unchanged.
    /// </summary>
    private void ChangeViewHolder(ViewHolder newHolder)
    {
        if (newHolder == null)
        {
            return;
        }
        if (currentView != null)
        {
            SwitchTransform(currentView.ShieldHolder, newHolder.ShieldHolder);
            SwitchTransform(currentView.SpeedHolder, newHolder.SpeedHolder);
            SwitchTransform(currentView.PetSkillHolder, newHolder.PetSkillHolder);
            SwitchTransform(currentView.OctopusHolder, newHolder.OctopusHolder);
            SwitchTransform(currentView.VertigoHolder, newHolder.VertigoHolder);
            SwitchTransform(currentView.PumpkinHolder, newHolder.PumpkinHolder);
        }
        if (newHolder.ShieldHolder == null)
        {
            newHolder.ShieldHolder = currentView.ShieldHolder;
        }
        if (newHolder.SpeedHolder == null)
        {
            newHolder.SpeedHolder = currentView.SpeedHolder;
        }
        if (newHolder.PetSkillHolder == null)
        {
            newHolder.PetSkillHolder = currentView.PetSkillHolder;
        }
        if (newHolder.OctopusHolder == null)
        {
            newHolder.OctopusHolder = currentView.OctopusHolder;
        }
        if (newHolder.VertigoHolder == null)
        {
            newHolder.VertigoHolder = currentView.VertigoHolder;
        }
        if (newHolder.PumpkinHolder == null)
        {
            newHolder.PumpkinHolder = currentView.PumpkinHolder;
        }

        this.currentView = newHolder;
    }

    private void SwitchTransform(Transform oldTran, Transform newTran)
    {
        if (newTran == null)
        {
            return;
        }
        if (oldTran == null)
        {
            return;
        }
        // Children are collected into a list first, because reparenting them while iterating the
        // transform would change the set being iterated.
        List<Transform> children = new List<Transform>();
        foreach (Transform child in oldTran)
        {
            children.Add(child);
        }
        for (int i = 0; i < children.Count; i++)
        {
            children[i].gameObject.setParent(newTran, 1f);
        }
    }

    #region Set Icon wtf
    [HideInInspector]
    public bool mounting = false;
    [HideInInspector]
    public Mount mountCom;
    private bool canCancleMount = true;
    public void SetMissileHolderImg(Sprite iconName)
    {
        this.MissileHolder.GetComponent<SpriteRenderer>().sprite = iconName;
    }
    /// <summary>
    /// Shows the picked-up prop's icon above the hero and raises it 0.8 units over 0.8 s of real
    /// time, ignoring time scale. It then clears the sprite, returns the holder to its old spot and
    /// restores its alpha over 0.1 s.
    /// </summary>
    IEnumerator SetPropHolderIcon(int propId)
    {
        float tweenTime = 0.8f;
		SpriteRenderer iconRender = propHolder.GetComponent<SpriteRenderer>();

        Sprite icon = PropConfigData.Instance.GetPropIcon(propId);
		iconRender.sprite = icon;
        Vector3 newPos = propHolder.transform.localPosition + 0.8f * Vector3.up;
        TweenPosition.Begin(propHolder.gameObject, tweenTime, newPos).ignoreTimeScale = true;
        yield return StartCoroutine(this.WaitForRealSeconds(tweenTime));
        Vector3 oldPos = newPos - 0.8f * Vector3.up;
        iconRender.sprite = null;
        propHolder.transform.localPosition = oldPos;
        TweenAlpha.Begin(propHolder.gameObject, LEAN_CHANGE_SPEED, 1f).ignoreTimeScale = true;
    }
    #endregion
    #region Friend and Enemy
    /// <summary>
    /// Returns a new list of heroes that are neither this hero nor on its team. A null or empty
    /// input is returned as it is.
    /// </summary>
    public List<Hero> RemoveFriends(List<Hero> targets)
    {
        if (targets == null || targets.Count < 1)
        {
            return targets;
        }
        List<Hero> tmp = new List<Hero>();
        foreach (Hero hero in targets)
        {
            if (hero != this && IsFriend(hero) == false)
            {
                tmp.Add(hero);
            }
        }
        return tmp;
    }

    /// <summary>
    /// A hero is always its own friend. A hero with no group has no other friends, and otherwise
    /// friends share the same GroupId.
    /// </summary>
    public bool IsFriend(Hero hero)
    {
        if (this == hero)
        {
            return true;
        }
        if (GroupId == Hero.ID_OF_NO_GROUP)
        {
            return false;
        }
        if (GroupId == hero.GroupId)
        {
            return true;
        }
        return false;
    }
    #endregion
    /// <summary>
    /// Resets the first GroundCheck and the first ClimbCheck found among the children, if present.
    /// </summary>
    public void ResetPhysicalCheck()
    {
        GroundCheck groundCheck = GetComponentInChildren<GroundCheck>();
        if (groundCheck != null) 
        {
            groundCheck.Reset();
        }
		ClimbCheck climbCheck = GetComponentInChildren<ClimbCheck>();
		if (climbCheck != null)
		{
			climbCheck.Reset ();
		}
    }

    /// <summary>
    /// RunStatus only compares against Run; Ready is the value Start sets.
    /// </summary>
    public enum HeroRunStatus
    {
        Ready = 0,
        Run = 1,
        Finish = 2,
        Die = 3,
    }
}
