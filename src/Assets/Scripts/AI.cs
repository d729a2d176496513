using System.Collections;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

/// <summary>
/// A hero the game drives: the rivals of a PVE level (placed in the scene or cloned from Client/Character/AIBase) and
/// the AI racers of a PVP race on the game server (Server/Character/NetworkAIBase). It is not made by HeroInit and
/// Hero.Awake leaves it alone: its look (AIView, AIPetView), levels and stars are set on it, and InitAIAttr builds its
/// numbers from them, scaled by the battle ration of the race. Level triggers steer it by AITag; a prop it gets is used
/// a moment later as long as canUseProp.
/// </summary>
public class AI : Hero
{
    private const float MIN_USE_PROP_TIME = 1f;
    private const float MAX_USE_PROP_TIME = 3f;

    public HeroView AIView = HeroView.HeroFire;
    public PetView AIPetView = PetView.Monkey1;
    public int HeroLevel = 1;
    public int PetLevel = 1;
    public int HeroStar = 1;
    public int PetStar = 1;
    // "无敌AI" asks PVEBattleInit for a random name
    public string AIName = "无敌AI";
    public string AITag;
    public bool ShowOnRunProgBar = true;
    public bool canUseProp = true;
    public BattleProp[] battleProp = new BattleProp[0];

    // the ration of a PVP race, set by the game server before the AI starts
    [HideInInspector]
    public OneBattleRation challenger;

    protected override void Start()
    {
        InitView();
        base.Start();
        if (SparkNetwork.isServer && challenger != null)
        {
            InitAIAttr(challenger);
        }
    }

    /// <summary>
    /// Builds the AI's numbers as a player's are built from its hero, pet, equipment (the AI equipment of its level)
    /// and battle props, then applies the ration: speed scales its running power, staminaRatio its stamina,
    /// attackRatio its prop attacks, missile is how many props it can hold (0: none). A 0 speed/ratio keeps the value.
    /// </summary>
    public void InitAIAttr(OneBattleRation ration)
    {
        InitView();

        HeroData heroData = new HeroData();
        heroData.configID = (int)AIView;
        heroData.level = HeroLevel;
        heroData.star = HeroStar;

        PetData petData = new PetData();
        petData.configId = (int)AIPetView;
        petData.level = PetLevel;
        petData.star = PetStar;

        InitHeroAttr(heroData, petData, 0, -1, GetCfgBuffData(HeroLevel), InitBattleProp());

        if (ration.speed > 0)
        {
            changeBasePower(ration.speed);
        }
        if (ration.staminaRatio > 0)
        {
            maxStamina *= ration.staminaRatio;
            stamina = maxStamina;
        }
        if (ration.attackRatio > 0)
        {
            heroAttr.attackValueAdd[0] += ration.attackRatio - 1f;
        }
        InitPropCount(ration.missile);
    }

    /// <summary>
    /// The battle prop ids of the AI, one per prop kind in store order (PropConfigData.BaseId2StoreIndex): a prop of
    /// level n is its base id + n - 1 (level 1 = propMissile1 = 1010); 0 where the AI has none.
    /// </summary>
    public int[] InitBattleProp()
    {
        int[] propIds = new int[PropConfigData.PROP_COUNT];
        for (int i = 0; i < battleProp.Length; i++)
        {
            if (battleProp[i] == null || battleProp[i].level <= 0)
            {
                continue;
            }
            int baseId = (int)battleProp[i].propId;
            int index = PropConfigData.BaseId2StoreIndex(baseId);
            if (index < 0 || index >= propIds.Length)
            {
                continue;
            }
            propIds[index] = baseId + battleProp[i].level - 1;
        }
        return propIds;
    }

    public override PropBase trySetProp(int propId)
    {
        PropBase prop = base.trySetProp(propId);
        if (prop != null && canUseProp)
        {
            StartCoroutine(DelayUseProp(Random.Range(MIN_USE_PROP_TIME, MAX_USE_PROP_TIME)));
        }
        return prop;
    }

    IEnumerator DelayUseProp(float time)
    {
        yield return new WaitForSeconds(time);
        if (canUseProp)
        {
            UseProp();
        }
    }

    /// <summary>
    /// Uses the first prop the AI holds.
    /// </summary>
    public void UseProp()
    {
        if (CurrentProp == null)
        {
            return;
        }
        for (int i = 0; i < CurrentProp.Length; i++)
        {
            if (CurrentProp[i] != null)
            {
                tryUseProp(i);
                return;
            }
        }
    }

    /// <summary>
    /// On the game server the AI is the owner of its hero: it stands up and runs there (the clients get the startRun RPC).
    /// </summary>
    public override void startRun()
    {
        base.startRun();
        if (SparkNetwork.isServer)
        {
            CanStand = true;
            Controllable = true;
        }
    }

    // puts the view of AIView under ViewHolder/View unless the AI already has one (a level can place it), so that the
    // AI can run as soon as a trigger spawns it
    void InitView()
    {
        if (CharacterView == null)
        {
            Transform viewHolder = cachedTransform.Find("ViewHolder/View");
            if (viewHolder.childCount > 0)
            {
                CharacterView = viewHolder.GetChild(0).gameObject;
            }
            else
            {
                string url = SparkNetwork.isServer ? "Server/Character/View/CommView" : "Client/Character/View/" + HeroConfigData.GetHeroView(AIView);
                GameObject view = Resources.Load<GameObject>(url).Clone();
                view.transform.parent = viewHolder;
                view.transform.localPosition = Vector3.zero;
                view.transform.localScale = Vector3.one;
                view.name = HeroConfigData.GetHeroView(AIView);
                CharacterView = view;
            }
        }
        if (playerAnimator == null)
        {
            playerAnimator = viewTrans.GetComponentInChildren<Animator>();
            currentAnimator = playerAnimator;
        }
    }
}
