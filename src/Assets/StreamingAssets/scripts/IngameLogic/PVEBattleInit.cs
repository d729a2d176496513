/*
 * Sets up a single-player race scene and drives it from scene load until the player starts
 * running. Awake configures the battle manager and applies player-config levels. It then picks the
 * main, star or mist variant: it keeps that variant's opponent set and map, destroys the others,
 * and turns the player's attack-versus-stage gap into a ratio for the AI stats. Start places the
 * hero and starts preloading. When preloading finishes, the chain runs the story dialog, then an
 * optional tip menu, then the countdown, which opens the task bars and special-mode UI and calls
 * StartRun. BattleVsHeros holds the chosen opponents from Awake until StartRun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using RalbeTia.GameConfig;
using RalbeTia.Models; 

/// <summary>
/// 在战斗场景中初始化一场战斗，包括武将。
/// 1.需要存档，目前1-5是在客户端，从5到最后一关在服务器上。
/// </summary>
public class PVEBattleInit : SparkSingleton<PVEBattleInit> {

	/// <summary>
	/// Opponents placed in the scene for main levels; on star and mist levels these objects are
	/// destroyed in Awake.
	/// </summary>
	public List<AI>		MainTaskHeros;
	/// <summary>
	/// Opponents placed in the scene for star and mist levels; on main levels these objects are
	/// destroyed in Awake.
	/// </summary>
	public List<AI>		StarTaskHeros;
    public Transform    MainMap;            //对应`Main Task Arr`目前仅用于强制新手引导
    public Transform    StarTaskMap;
    public Transform    MistMap;
    public GameObject MainGuideFirst;
    public GameObject MainGuideNormal;
    public GameObject StarGuideFirst;
    public GameObject StarGuideNormal;

    /// <summary>
    /// 主线的垫刀速度修正
    /// </summary>
    public int          MainLevelSpeed ;

    /// <summary>
    /// 主线的垫刀攻击修正
    /// </summary>
    public int          MainLevelAttack;

    /// <summary>
    /// 星级的垫刀速度修正
    /// </summary>
    public int          StarLevelSpeed ;

    /// <summary>
    /// 星级的垫刀攻击修正
    /// </summary>
	public int          StarLevelAttack;

    /// <summary>
    /// Points to MainTaskHeros or StarTaskHeros itself, not a copy, so adding the mist friend later
    /// also adds it to StarTaskHeros.
    /// </summary>
    List<AI>			BattleVsHeros;

    /// <summary>
    /// Found on or added to this GameObject at the end of Awake, so it stays null on the
    /// level-10001 path that returns early; only hard mode uses it.
    /// </summary>
    PevDiffcuteModeTask pevDiffcuteModeTask;

    /// <summary>
    /// Looked up once in Start; if neither menu is open, OnPreloadPropress finishes loading by
    /// itself.
    /// </summary>
    LoadingSceneMenuLogic loadMenu;
    BlackManMatchingMenu blackMatchMenu;

	void Awake () {
		SparkSingleton<ClientBattleManager>.Instance.IsPVE = true;
        PVPPrepareMenu.selectedPVPType = 0;
		SparkSingleton<ClientBattleManager>.Instance.InitClientBattle();

        // The order matters: player-config levels are applied first, level 10001 skips all mode
        // logic, and ChangeLevelByStageConfig must add the stage's speed to MainLevelSpeed or
        // StarLevelSpeed before the Init*Level call subtracts it.
        int level = PVELevelConfig.Instance.level;
        int reqLevelDelta = 0;

        ChangeHeroAttrByPlayerCfg();
        // On this early return, the stage-config scaling, guide maps and notification listeners
        // are all skipped.
        if (SepcaliLevelProc(level, ref reqLevelDelta)) {
            InitBattleAttr(reqLevelDelta);
            return;
        }

        ChangeLevelByStageConfig();
		if (UserConfig.Instance.IsNormalMode)
		{
			InitNormalLevel(ref reqLevelDelta);
		}
		else if (UserConfig.Instance.IsOnlyHardMode)
		{
			InitStarTaskLevel(ref reqLevelDelta);
		}
		else if (UserConfig.Instance.IsMistMode)
		{
			InitMistLevel(ref reqLevelDelta);
		}

		InitBattleAttr(reqLevelDelta);
        InitGuideMap();
        // Listeners are found by method name, so renaming onPlayerTriggerStart or
        // onStarTaskComplete stops them from being called.
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
		SparkNotification.Instance.AddListener(this, "onStarTaskComplete");

        pevDiffcuteModeTask = GetComponent<PevDiffcuteModeTask>();
        if (pevDiffcuteModeTask == null)
        {
            pevDiffcuteModeTask = cachedGameObject.AddComponent<PevDiffcuteModeTask>();
        }
	}

	public void onStarTaskComplete(SparkEvent e)
	{
		// Ignores any task that isn't this level's extra condition, and reuses an open
		// TaskCompleteMenu instead of opening a second one.
		string taskID = (string)e.arg;
		//not mist mode
		if (PVELevelConfig.Instance.ExtraCondition == null)
		{
			return ;
		}

		//not star task
		if (PVELevelConfig.Instance.ExtraCondition.TaskID != taskID)
		{
			return ;
		}

		TaskCompleteMenu menu = SparkSingleton<UIManager>.Instance.getMenu<TaskCompleteMenu>();
		if (menu == null)
		{
			menu = SparkSingleton<UIManager>.Instance.popMenu<TaskCompleteMenu>("TaskCompleteMenu");
		}
		menu.TaskComplete(taskID);
	}

	public void onPlayerTriggerStart()
    {
        // Records the real start time used for race timing, and keeps the device screen from
        // sleeping during the race.
        SparkSingleton<ClientBattleManager>.Instance.StartRaceTime = Time.time;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Scales non-hero opponents to the stage: column 0 of battleRecommend and heroRecommend is
    /// used on main levels and column 1 on star levels. For example, if heroRecommend[0] is 8 and
    /// MainLevelAttack is -10, the sum is -2, so the level is clamped to 1 and PetLevel becomes 1
    /// as well.
    /// </summary>
    void ChangeLevelByStageConfig()
    {
        int level = PVELevelConfig.instance.level;

        int levelAiSpeed = 1;
        int levelAiAttack= 1;
        if (UserConfig.Instance.IsNormalMode)
        {
            levelAiSpeed = StageConfig.Instance[level].battleRecommend[0];
            levelAiAttack= StageConfig.Instance[level].heroRecommend[0];

            MainLevelSpeed += levelAiSpeed;
            for(int i = 0; i < MainTaskHeros.Count; i++)
            {
                AI ai = MainTaskHeros[i].GetComponent<AI>();
                // AIs that use a hero view keep the levels they were given in the scene.
                if(HeroConfigData.IsHeroAI(ai.AIView))
                    continue;
                
                ai.HeroLevel = levelAiAttack + MainLevelAttack;

                if(ai.HeroLevel < 1)
                    ai.HeroLevel = 1;
                ai.PetLevel = ai.HeroLevel;
            }
        }
        else if (UserConfig.Instance.IsOnlyHardMode)
        {
            levelAiSpeed = StageConfig.Instance[level].battleRecommend[1];
            levelAiAttack= StageConfig.Instance[level].heroRecommend[1];

            StarLevelSpeed += levelAiSpeed;
            for(int i = 0; i < StarTaskHeros.Count; i++)
            {
                AI ai = StarTaskHeros[i].GetComponent<AI>();
                if(HeroConfigData.IsHeroAI(ai.AIView))
                    continue;
                
                ai.HeroLevel = levelAiAttack + StarLevelAttack;

                if(ai.HeroLevel < 1)
                    ai.HeroLevel = 1;
                ai.PetLevel = ai.HeroLevel;
            }
        }
    }

    /// <summary>
    /// Builds the mist-mode helper from ChampionTaskMenuLogic.Friend. It returns null when no
    /// friend was chosen, which the caller checks before adding it to the race.
    /// </summary>
    private AI AddFriend(Vector3 pos)
    {
        if(ChampionTaskMenuLogic.Friend == null)
            return null;

        FriendData friendData = ChampionTaskMenuLogic.Friend.data;
        // Records which friend joined, so the battle manager can report it.
        SparkSingleton<ClientBattleManager>.Instance.MistFriend = friendData.id;

        GameObject friend = Resources.Load<GameObject>("Client/Character/AIBase").Clone(pos, Quaternion.identity);
        AI ai = friend.GetComponent<AI>();
        ai.AIView = (HeroView)friendData.hero.configID;
        ai.HeroLevel = friendData.hero.level;
        ai.PetLevel = friendData.pet.level;
        ai.AIPetView = (PetView)friendData.pet.configId;
        ai.AIName = friendData.name;

        List<BuffData> buffList = null;
        // The friend uses its saved hero, pet and battle props, with no buffs and one prop slot.
        ai.InitHeroAttr(friendData.hero, friendData.pet,
            0, -1, buffList, friendData.battleProps.ToArray());
        ai.InitPropCount(1);

        SparkSingleton<ClientBattleManager>.Instance.addHero(ai);
        // Putting the player and the friend both in group 1 places them on the same side.
        Player.Instance.GroupId = 1;
        ai.GroupId = 1;

        return ai;
    }

    /// <summary>
    /// Turns on the first-time guide only when the level equals the player's best level for that
    /// mode, and the normal guide otherwise. Mist mode turns off all four guides. Any guide left
    /// unassigned is skipped.
    /// </summary>
    void InitGuideMap()
    {
        int level = PVELevelConfig.Instance.level;
        if (UserConfig.Instance.IsNormalMode)
        {
            bool isFirstTime = level == UserData.Instance.bestLevel;
            if (MainGuideFirst != null)
                MainGuideFirst.SetActive(isFirstTime);
            if (MainGuideNormal != null)
                MainGuideNormal.SetActive(!isFirstTime);
            if (StarGuideFirst != null)
                StarGuideFirst.SetActive(false);
            if (StarGuideNormal != null)
                StarGuideNormal.SetActive(false);
        }
        else if (UserConfig.Instance.IsOnlyHardMode)
        {
            bool isFirstTime = level == UserData.Instance.starBestLevel;
            if (MainGuideFirst != null)
                MainGuideFirst.SetActive(false);
            if (MainGuideNormal != null)
                MainGuideNormal.SetActive(false);
            if (StarGuideFirst != null)
                StarGuideFirst.SetActive(isFirstTime);
            if (StarGuideNormal != null)
                StarGuideNormal.SetActive(!isFirstTime);
        }
        else
        {
            if (MainGuideFirst != null)
                MainGuideFirst.SetActive(false);
            if (MainGuideNormal != null)
                MainGuideNormal.SetActive(false);
            if (StarGuideFirst != null)
                StarGuideFirst.SetActive(false);
            if (StarGuideNormal != null)
                StarGuideNormal.SetActive(false);
        }
    }

    /// <summary>
    /// Applies the stat ratio for the given delta to every active opponent, names it, registers it
    /// with the battle manager and queues its hero, pet and props for preload. The player's own
    /// loadout is queued last.
    /// </summary>
    void InitBattleAttr(int reqLevelDelta)
	{
		// 解决 关卡 差值 带来的 mr不统一。
        OneBattleRation ration = PVEBattleRatio.Instance.GetOneRation(reqLevelDelta);
        HeroData hd = new HeroData();
        PetData pd = new PetData();
        for (int i = 0; i < BattleVsHeros.Count; i++)
        {
            // Opponent sets that weren't chosen were destroyed earlier in Awake; inactive objects
            // are skipped so they are never registered or preloaded.
            if (!BattleVsHeros[i].cachedGameObject.activeInHierarchy)    //不应该是负责创建地图的脚本来销毁对象的
                continue;

            BattleVsHeros[i].InitAIAttr(ration);

            if (HeroConfigData.IsHeroAI(BattleVsHeros[i].AIView))
            {
                //Hero英雄已经设置了名称;
                BattleVsHeros[i].AIName = HeroConfigData.Instance.GetOneHeroSpecData((int)BattleVsHeros[i].AIView).name;
            }
            else if (BattleVsHeros[i].AIName == "无敌AI")
            {
                BattleVsHeros[i].AIName = nameRamdonConfig.Instance.pleaseGivemeAName(true);
            }

            SparkSingleton<ClientBattleManager>.Instance.addHero(BattleVsHeros[i]);

            // The same hd and pd objects are filled again for each opponent before they are passed
            // to the preload call.
            hd.configID = (int)BattleVsHeros[i].AIView;
            hd.level = BattleVsHeros[i].HeroLevel;
            hd.star = BattleVsHeros[i].HeroStar;
            pd.configId = (int)BattleVsHeros[i].AIPetView;
            pd.level = BattleVsHeros[i].PetLevel;
            pd.star = BattleVsHeros[i].PetStar;

            SparkSingleton<PreLoadManager>.Instance.SetPreLoadResources(hd, pd, BattleVsHeros[i].InitBattleProp(), -1);
        }

        SparkSingleton<PreLoadManager>.Instance.SetPreLoadResources(
            UserData.Instance.CurrentHero,
            UserData.Instance.CurrentPet,
            UserData.Instance.getPropIds(),
            UserData.Instance.tail);
    }

    /// <summary>
    /// Overwrites the current hero level and pet with the values from PlayerConfig. It first saves
    /// the old values into the config, so that code elsewhere can put them back. If no pet is
    /// equipped, only the hero level is changed.
    /// </summary>
    void ChangeHeroAttrByPlayerCfg()
    {
        PlayerConfig playerCfg = PlayerConfig.Instance;
        if (playerCfg == null)
            return;

        //修改英雄等级
        HeroData hd = UserData.Instance.CurrentHero;
        playerCfg.oldHeroLevel = hd.level;
        hd.level = playerCfg.HeroLevel;

        //修改宠物等级
        PetData pd = UserData.Instance.CurrentPet;
        if (Object.ReferenceEquals(pd, null))
            return;
        playerCfg.oldPetLevel = pd.level;
        playerCfg.oldPetView  = (PetView)pd.configId;
        playerCfg.oldPetStar  = pd.star;
        // Switches the equipped pet to the configured view and then edits that pet's data; if the
        // player doesn't own it, the level and star are left unchanged.
        UserData.Instance.currentPetCfg = (ushort)playerCfg.petView;
        PetData curPd = UserData.Instance.GetPetDataByCfgId((int)playerCfg.petView);
        if (curPd != null) 
        {
            curPd.level = playerCfg.PetLevel;
            curPd.star  = playerCfg.PetStar;
        }
    }

    /// <summary>
    /// Keeps the main map and main opponents and destroys the star and mist maps. For example, if
    /// UserAttack is 120 and MainLevelSpeed is 5 + 100 = 105, reqLevelDelta becomes 15.
    /// </summary>
    void InitNormalLevel(ref int reqLevelDelta)
    {
        BattleVsHeros = MainTaskHeros;
		HideHero(StarTaskHeros);
		ShowHero(MainTaskHeros);
        if (StarTaskMap != null)
            Destroy(StarTaskMap.gameObject);
        if (MistMap != null)
            Destroy(MistMap.gameObject);

        if (MainMap != null)
            MainMap.gameObject.SetActive(true);

		reqLevelDelta = (int)(SparkSingleton<UserAttrManager>.Instance.UserAttack - MainLevelSpeed);
    }

    /// <summary>
    /// Same as the main setup, but for star levels: it keeps the star map and opponents and
    /// measures the gap against StarLevelSpeed.
    /// </summary>
    void InitStarTaskLevel(ref int reqLevelDelta)
    {
        BattleVsHeros = StarTaskHeros;
		HideHero(MainTaskHeros);
		ShowHero(StarTaskHeros);
        if (StarTaskMap != null)
            StarTaskMap.gameObject.SetActive(true);

        if (MainMap != null)
            Destroy(MainMap.gameObject);
        if (MistMap != null)
            Destroy(MistMap.gameObject);

		reqLevelDelta = (int)(SparkSingleton<UserAttrManager>.Instance.UserAttack - StarLevelSpeed);
    }

    /// <summary>
    /// Mist levels reuse the star opponents and star map. Their delta depends only on MistLevel, so
    /// MistLevel 2 gives -3, whatever the player's attack.
    /// </summary>
    void InitMistLevel(ref int reqLevelDelta)
    {
        BattleVsHeros = StarTaskHeros;
        HideHero(MainTaskHeros);
        ShowHero(StarTaskHeros);
        if (StarTaskMap != null)
            StarTaskMap.gameObject.SetActive(true);

        if (MainMap != null)
            Destroy(MainMap.gameObject);

        if (MistMap != null)
        {
            MistMap.gameObject.SetActive(true);
            // MistTask holds pairs, and the even entries are stage ids; the last non-zero one
            // wins. For [3, 41, 0, 0, 5, 17], foundStage is 5.
            int foundStage = 0;
            List<int> mistTask = SparkSingleton<ClientBattleManager>.Instance.MistTask;
            for (int i = 0; i < mistTask.Count; i += 2)
            {
                if (mistTask[i] != 0)
                {
                    foundStage = mistTask[i];
                }
            }

            if (foundStage == 0)  //一关都没打过
            {
                Destroy(MistMap.gameObject);
                return;
            }
            else
            {
                // Only the child of MistMap whose name matches this stage's map code is kept. The
                // others are first collected and then destroyed, so the loop over childCount isn't
                // affected.
                string mapCode = ChampStage.mapCode2String[foundStage];
                List<Transform> mapToDestroy = new List<Transform>();
                for (int i = 0; i < MistMap.childCount; i++)
                {
                    if (MistMap.GetChild(i).name != mapCode)
                        mapToDestroy.Add(MistMap.GetChild(i));
                }
                for (int i = 0; i < mapToDestroy.Count; i++)
                {
                    Destroy(mapToDestroy[i].gameObject);
                }
            }
        }

        AdjustAIAttr();
        reqLevelDelta = -(SparkSingleton<ClientBattleManager>.instance.MistLevel + 1);
    }

    /// <summary>
    /// Makes each mist opponent mirror the player: same hero and pet levels, a random player hero
    /// view and a random available pet. Each battle prop gets a random level from 1 to 5, because
    /// the int Random.Range excludes 6.
    /// </summary>
    void AdjustAIAttr()
    {
        List<PetView> pv = PetConfigData.Instance.GetAllAviablePets();
        for (int i = 0; i < BattleVsHeros.Count; i++)
        {
            BattleVsHeros[i].HeroLevel = UserData.Instance.CurrentHero.level;
            BattleVsHeros[i].AIView = HeroConfigData.PlayerView.PickRandom();
            BattleVsHeros[i].PetLevel = UserData.Instance.CurrentPet.level;
            BattleVsHeros[i].AIPetView = pv.PickRandom();

            for (int j = 0; j < BattleVsHeros[i].battleProp.Length; j++)
            {
                BattleVsHeros[i].battleProp[j].level = Random.Range(1, 6);
            }
        }
    }

    bool SepcaliLevelProc(int level, ref int reqLevelDelta)
	{
		// Level 10001 always uses the main-level setup, whatever mode is set.
		if(level == 10001)
		{
			InitNormalLevel(ref reqLevelDelta);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Pauses the camera's starting patrol tween while the story plays and resumes it afterwards;
    /// if there is no CamStartPatrol, it just runs the story.
    /// </summary>
    IEnumerator ShowStroyDialogPre()
    {
        CamStartPatrol camStart = FindObjectOfType<CamStartPatrol>();
        if(camStart != null)
            camStart.EnableTween(false);
        yield return StartCoroutine(ShowStoryDialog());
        if(camStart != null)
            camStart.EnableTween(true);
    }

	/// <summary>
	/// Creates a StoryManager if needed, waits for the opening story to end, then continues with
	/// StartGame.
	/// </summary>
	IEnumerator ShowStoryDialog()
	{
		StoryManager manager = SparkSingleton<StoryManager>.Instance;
		if (manager == null)
		{
			manager = cachedGameObject.AddComponent<StoryManager>();
		}
		yield return StartCoroutine(manager.ShowStoryOnBegin(null));
		StartGame();
    }
    
    /// <summary>
    /// Destroys each listed opponent's GameObject; the destruction happens at the end of the frame.
    /// </summary>
    void HideHero(List<AI> heros)
    {
        for (int i = 0; i < heros.Count; i++)
        {
            Destroy(heros[i].gameObject);
        }
    }

    void ShowHero(List<AI> heroes)
    {
        foreach (AI AI in heroes)
        {
            AI.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Measures the track from the start point to the finish point along x, so a finish at x=500
	/// and a start at x=20 give a LevelDistance of 480. It then wires the finish callback and
	/// spawns the player hero.
	/// </summary>
	void Start()
	{
		EndPointCheck endP = FindObjectOfType<EndPointCheck>();
		if (endP == null)
		{
			Debug.LogError("没有终点！");
		}
		Transform startP = GameObject.Find("StartPoint").transform;
		SparkSingleton<ClientBattleManager>.Instance.LevelDistance = endP.cachedTransform.position.x - startP.position.x;
		SparkSingleton<ClientBattleManager>.Instance.MapStartPos = startP.position.x;		//地图起始位置

		endP.onGameFinish = SparkSingleton<ClientBattleManager>.Instance.onGameFinish;

        Vector3 pos = startP.position;

        // In black-man mode, the black man spawns at its own marker if there is one; everyone else
        // spawns at StartPoint.
        if(PlayerConfig.Instance != null && PlayerConfig.Instance.isBlackManMode)
        {
            if(PlayerConfig.Instance.isBlackMan)
            {
                //黑人起始位置
                GameObject blackPos = GameObject.Find("StartPointBundle/BlackManPos/1");
                if(blackPos != null)
                    pos = blackPos.transform.position;
            }
        }

        Resources.Load<GameObject>("Client/Character/HeroBase").Clone(pos, Quaternion.identity);

        loadMenu = SparkSingleton<UIManager>.Instance.getMenu<LoadingSceneMenuLogic>();
        blackMatchMenu = SparkSingleton<UIManager>.Instance.getMenu<BlackManMatchingMenu>();

        SparkSingleton<UIManager>.Instance.unpopMenu<UpperBarLogic>();
        // Preload progress goes to OnPreloadPropress, which continues the start chain when loading
        // is done.
        SparkSingleton<PreLoadManager>.Instance.StartPreLoad(OnPreloadPropress);
    }

    /// <summary>
    /// Level 10001 goes straight to the countdown. Other levels show the tip menu only on the
    /// player's frontier level in the current mode, when TaskExplainConfig allows it. The menu
    /// calls StartCountDown when it is closed.
    /// </summary>
    void StartGame()
    {
        int level = PVELevelConfig.Instance.level;

        if(level ==  10001)//第一关不显示说明界面
        {
            StartCountDown();
            return;
        }

		if (UserConfig.Instance.IsNormalMode)
		{
			TaskExplainConfig config = GetComponent<TaskExplainConfig>();
		    if (config != null && config.IsNormalLevelShow && level == UserData.Instance.bestLevel)
			{
				TipMenuBeforeBattle menu = SparkSingleton<UIManager>.Instance.popMenu<TipMenuBeforeBattle>("TipsMenuBeforeBattle");
				
				menu.StartCoroutine(menu.InitTip(config.typeNormal, true, StartCountDown));
			}
			else
			{
				StartCountDown();
			}
		}
		else
		{
			TaskExplainConfig config = GetComponent<TaskExplainConfig>();
            if (config != null && config.IsHardLevelShow && level == UserData.Instance.starBestLevel)
			{
				TipMenuBeforeBattle menu = SparkSingleton<UIManager>.Instance.popMenu<TipMenuBeforeBattle>("TipsMenuBeforeBattle");
				menu.StartCoroutine(menu.InitTip(config.typeHard, true, StartCountDown));
			}
			else
			{
				StartCountDown();
			}
		}
    }

	/// <summary>
	/// Opens the battle panel, fills the task bar and difficulty tasks, applies the special mode,
	/// then starts the race.
	/// </summary>
	void StartCountDown()
	{
		BattleMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<BattleMenuLogic>("BattlePanel");
		menu.PVElevel = PVELevelConfig.Instance.level;

        PopTaskBar();
        InitPevDiffcuteTask();

		SpecialModeInit();    //首先执行特殊模式的初始化,因为启起点前,有些特殊模式要影响启动
		StartRun();
	}

    /// <summary>
    /// When neither loading menu is open, this continues the chain directly once progress reaches
    /// 1. Otherwise the loading menu, which is checked first, is given the progress and decides
    /// when to call OnLoadMenuUnpop.
    /// </summary>
    private void OnPreloadPropress(float progress)
    {
        if (loadMenu == null && blackMatchMenu == null)
        {
            if (progress >= 1.0f)
                OnLoadMenuUnpop();
            return;
        }

        if(loadMenu != null)
            loadMenu.OnPreloadProgress(progress, OnLoadMenuUnpop);
        else if(blackMatchMenu !=  null)
            blackMatchMenu.OnPreloadProgress(progress, OnLoadMenuUnpop);
    }

    /// <summary>
    /// Runs once loading is done: the player joins group 1 if any opponent is in group 1, the mist
    /// friend spawns 2 units behind the player on x, and then the story starts.
    /// </summary>
    void OnLoadMenuUnpop()
    {
        for (int i = 0; i < BattleVsHeros.Count; i++)
        {
            if (BattleVsHeros[i].GroupId == 1)
            {
                Player.Instance.GroupId = 1;
            }
        }

        if (UserConfig.Instance.IsMistMode)
        {
            AI friend = AddFriend(Player.Instance.cachedTransform.position + (Vector3.left * 2.0f));

            if (friend != null)
                BattleVsHeros.Add(friend);
        }

        StartCoroutine(ShowStroyDialogPre());
    }

    void AddBattleTipManager()
    {
        if (UserData.Instance.bestLevel >= 15)
            return ;

        BattleTipManager mgr = SparkSingleton<BattleTipManager>.Instance;
        if (mgr == null)
            mgr = cachedGameObject.AddComponent<BattleTipManager>();
    }

    /// <summary>
    /// Not used in mist mode. The trigger is parented to the player so it moves with them, and it
    /// is told whether the level is star-only.
    /// </summary>
    void AddAdjustAiTrig()
    {
        if (UserConfig.Instance.IsMistMode)
            return ;

        GameObject trig = GameObject.Find("AdjustAITrig");
        if (trig != null)
        {
            trig.setParent(Player.Instance.cachedTransform);
            trig.GetComponent<TrigToAdjustAIPower>().Init(UserConfig.Instance.IsOnlyHardMode);
        }
    }

    /// <summary>
    /// Only star levels set up difficulty tasks. Each stage task array holds the task id at index
    /// 0, the target at index 1 and the star id at index 2. Saved completion flags come from
    /// LevelData, or all false if the level has never been played.
    /// </summary>
    void InitPevDiffcuteTask()
    {
        int level = PVELevelConfig.Instance.level;

        // pevDiffcuteModeTask
        List<int> taskIds = null;
        List<int> starIds = null;
        List<int> targets = null;
        List<bool> termRecorder = null;

        if (UserConfig.Instance.IsOnlyHardMode)
        {
            OneStageConfig oneStage = StageConfig.Instance[level];
            taskIds = new List<int>() { oneStage.task0[0], oneStage.task1[0], oneStage.task2[0], };
            targets = new List<int>() { oneStage.task0[1], oneStage.task1[1], oneStage.task2[1], };
            starIds = new List<int>() { oneStage.task0[2], oneStage.task1[2], oneStage.task2[2], };
            LevelData lvlData = UserData.Instance.GetLevelData(level);
            if (lvlData == null)
            {
                termRecorder = new List<bool>() { false, false, false, };
            }
            else
            {
                termRecorder = new List<bool>() { lvlData.task0, lvlData.task1, lvlData.task2, };
            }

            pevDiffcuteModeTask.InitTask(taskIds, starIds, termRecorder, targets);
        }
    }


    /// <summary>
    /// Star levels show the stage's three tasks with their saved completion state. Mist levels
    /// build the bar from the MistTask pairs and skip any pair the config can't resolve.
    /// </summary>
    void PopTaskBar()
	{
		int level = PVELevelConfig.Instance.level;

		List<int> taskIds = null;
		List<int> starIds = null;
		List<bool> termRecorder = null;

		if (UserConfig.Instance.IsOnlyHardMode)
		{
			OneStageConfig oneStage = StageConfig.Instance[level];

			taskIds = new List<int>() { oneStage.task0[0],  oneStage.task1[0],  oneStage.task2[0], };
			starIds = new List<int>() { oneStage.task0[2],  oneStage.task1[2],  oneStage.task2[2], };
			LevelData lvlData = UserData.Instance.GetLevelData(level);
			if (lvlData == null)
			{
				termRecorder = new List<bool>() { false, false, false, };
			}
			else
			{
			    termRecorder = new List<bool>() { lvlData.task0, lvlData.task1, lvlData.task2, };
			}

			TaskBarMenu taskBar = SparkSingleton<UIManager>.Instance.popMenu<TaskBarMenu>("TaskBarMenu");
			taskBar.InitTask(taskIds, starIds, termRecorder);
		}
		else if (UserConfig.Instance.IsMistMode)
		{
			List<int> mistTask = SparkSingleton<ClientBattleManager>.Instance.MistTask;
			starIds = new List<int>();
			taskIds = new List<int>();
			for (int i = 0; i < mistTask.Count; i+=2)
			{
				// Looks up the pair under the current MistStage: index 1 of the result is the star
				// id, and the second entry of the pair is the task id shown.
				List<int> value = ChampStage.Instance.GetTaskValue(SparkSingleton<ClientBattleManager>.Instance.MistStage, mistTask[i], mistTask[i + 1]);
				if (value == null)
				{
					Spark.SparkLog.LogError("champStage config error,MistStage=" + SparkSingleton<ClientBattleManager>.Instance.MistStage +",taskid="
                        + mistTask[i] +"," + mistTask[i+1]);
					continue;
				}
				starIds.Add(value[1]);
				taskIds.Add(mistTask[i+1]);
			}

			//不会恢复的
			termRecorder = new List<bool>() { false, false, false, };
			if (taskIds.Count == starIds.Count && taskIds.Count > 0)
			{
				TaskBarMenu taskBar = SparkSingleton<UIManager>.Instance.popMenu<TaskBarMenu>("TaskBarMenu");
				taskBar.InitTask(taskIds, starIds, termRecorder);
			}
		}
	}

    /// <summary>
    /// Reads the stage's mode list, hardMode or mainTask depending on IsHardMode(), and uses its
    /// first entry to pick a setup: 4 opens the countdown menu, 3 opens the prop battle menu, 1 and
    /// 2 reset the camera for their mode component, and any other value does nothing.
    /// </summary>
    void SpecialModeInit() //特殊模式的初始化
    {
        int level = PVELevelConfig.Instance.level;
        if (level == 10001) //第一关不显示
            return;

        HardModeConfig hardModeCfg = GetComponent<HardModeConfig>();
        List<int> specialMode;
        int initValue = 0;
        if (UserConfig.Instance.IsHardMode())
        {
            specialMode = StageConfig.Instance[level].hardMode;
            if (hardModeCfg != null)
                initValue = hardModeCfg.initValueHard; //起点数量3个
        }
        else
        {
            specialMode = StageConfig.Instance[level].mainTask;
            if (hardModeCfg != null)
                initValue = hardModeCfg.initValueNormal; // 起点数量1个
        }
                
        switch (specialMode[0])
        {
            case 4:
                CountDownMenu menu = SparkSingleton<UIManager>.Instance.popMenu<CountDownMenu>("CountDownMenu");
                menu.Init(initValue);
                break;
            case 3:
                PropBattleMenu menu_ = SparkSingleton<UIManager>.Instance.popMenu<PropBattleMenu>("PropBattle");
                menu_.Init(initValue);
                break;
            case 1:
				this.GetComponent<GoAfterMode>().ResetCameraPos(); 
				break;
            case 2:
				this.GetComponent<GoBeforeMode>().ResetCameraPos(); 
				break;
            default:
				break;
        }
    }

	/// <summary>
	/// The player is registered here, later than the opponents, which were registered in
	/// InitBattleAttr. Each remaining opponent starts running right away, while the player may wait
	/// in PlayerStartRun.
	/// </summary>
	void StartRun()
	{
        SparkSingleton<ClientBattleManager>.Instance.addHero(Player.Instance);

        StartCoroutine(PlayerStartRun());

		for(int i = 0; i < BattleVsHeros.Count; i++)
		{
			if(BattleVsHeros[i] != null)
				BattleVsHeros[i].startRun();
		}

        SparkSingleton<AudioManager>.Instance.PlayRandomMusic(AudioManager.MusicType.Battle1, 
            AudioManager.MusicType.Battle2,  AudioManager.MusicType.Battle3);

        AddAdjustAiTrig();

        InitPlayerPropCount();
        // 大逃杀开启计算
        if (PlayerConfig.Instance != null && PlayerConfig.Instance.isBlackManMode)
            SparkSingleton<ClientBattleManager>.Instance.InitInfoForBlackManModePVE();
    }

    /// <summary>
    /// Without black-man mode the player starts at once. As the black man with a delay of 8, it
    /// waits 2 seconds, plays the spawn effect, then waits 6 more. With a delay of 6 or less it
    /// just waits the delay. A runner with a delay of 3 waits 2.5 seconds, shows the appear effect,
    /// then waits 0.5.
    /// </summary>
    IEnumerator PlayerStartRun()
    {
        float delayTime = 0.0f;
        PlayerConfig playerCfg = PlayerConfig.Instance;
        if(playerCfg != null && playerCfg.isBlackManMode)
        {
            delayTime = playerCfg.StartRunDelayTime;

            if(playerCfg.isBlackMan)
            {
                //显示技能条上的进度读条显示
                if(playerCfg.FillEnergyTimeBalckMan > 0.0f)
                    SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().ShowCenterEnergy(true, playerCfg.FillEnergyTimeBalckMan, 0);

                //比真人多0.5秒延时
                if(delayTime > 6.0f)
                {
                    yield return new WaitForSeconds(delayTime - 6.0f);

                    GameObject effect = Resources.Load<GameObject>("Client/Character/Effect/appearEffectBlack").Clone();
                    GameObject startBundle = GameObject.Find("StartPointBundle");
                    effect.transform.position = startBundle.FindChild("StartPoint").transform.position;

                    Vector3 myPos = startBundle.FindChild("BlackManPos/1").transform.position;
                    effect.GetComponent<BlackManSpawnEffect>().Begin(myPos, true);

                    yield return new WaitForSeconds(6.0f);
                }
                else
                {
                    yield return new WaitForSeconds(delayTime);
                }
            }
            else
            {
                //显示技能条上的进度读条显示
                if(playerCfg.FillEnergyTimeRunner > 0.0f)
                    SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().ShowCenterEnergy(false, playerCfg.FillEnergyTimeRunner, playerCfg.RunnerSpwanIndex);
                //显示黑人技能条上的进度读条显示
                if(playerCfg.FillEnergyTimeBalckMan > 0.0f)
                    SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().ShowLeftEnergy(playerCfg.FillEnergyTimeBalckMan);

                //真人，延时到黑人跑动一段后开始跑动
                yield return new WaitForSeconds(delayTime - 0.5f);
                GameObject effect = Resources.Load<GameObject>("Client/Character/Effect/appearEffect").Clone();
                effect.transform.position = Player.Instance.cachedTransform.position;
                effect.transform.localScale = Vector3.one;
                yield return new WaitForSeconds(0.5f);
            }
        }

        Player.Instance.startRun();
    }


    /// <summary>
    /// Tutorial levels and modes other than main or star use type 0. Type 3 always gives one prop
    /// slot. Every other type gives two slots once unlock 300 is reached, and one slot before that.
    /// </summary>
    void InitPlayerPropCount()
    {
        int level = PVELevelConfig.Instance.level;
        int type;
        if (PVELevelConfig.Instance.IsTeachLevel)
            type = 0;
        else if (UserConfig.Instance.IsOnlyHardMode)
            type = StageConfig.Instance[level].hardMode[0];
        else if (UserConfig.Instance.IsNormalMode)
            type = StageConfig.Instance[level].mainTask[0];
        else
            type = 0;

        switch (type)
        {
            case 3:
                Player.Instance.InitPropCount(1);
                break;
            default:
                if (UnlockEventConfig.Instance.IsUnlockNewFunction(300))
                {
                    Player.Instance.InitPropCount(2);
                }
                else
                {
                    Player.Instance.InitPropCount(1);
                }
                break;
        }
    }
}
