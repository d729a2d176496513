/*
 * Runs the client's start-up and login sequence as a singleton component, then keeps account state
 * in line with the clock. Start opens the start menu and finds the lobby client, and doLogin
 * chains REST login, TCP start-up and the user-data fetch into AfterGetUserData. AfterGetUserData
 * runs the later steps strictly in order: friends, mail, config files, server settings, manager
 * creation, logged rewards, expiry checks and activity flags. Only then does it pick the tutorial
 * scene or the queued main menus. The expiry checks all compare UserDataExt.startTime plus a
 * stored seconds count against ClientTime.Now and reset heroes, pets, props and the tail once they
 * lapse.
 */
using UnityEngine;
using uLink;
using uLobbyClient;
using RestSharp.Deserializers;
using System.Collections;
using System.Collections.Generic;
using System;
using RalbeTia;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System.Linq;
using Spark;

public class RMDEMO_Manager : SparkSingleton<RMDEMO_Manager>
{
    LobbyClient lobbyClient;
    private StartCheckLogintMenu startMenu;

    //版本号
     public static int Ver = 105;

    public bool EnableLog = false;

    /// <summary>
    /// Every pause and resume is reported to the TCP client as a user log line.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        URTCPClient.Instance.sendUserLog("游戏", pause ? "暂停" : "继续");
    }

    public void OnApplicationQuit() {
        // Restores the system sleep timeout before quitting, so a timeout changed elsewhere does
        // not outlive the app.
        UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
        URTCPClient.Instance.sendUserLog("游戏", "退出");
    }

   public void OnApplicationFocus(bool  focus ){
        URTCPClient.Instance.sendUserLog("游戏", focus ? "获得焦点" : "失去焦点");
        // Losing focus also hands the sleep timeout back to the system setting; regaining focus
        // leaves it as it is.
        if (!focus)
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
   }

    void Awake()
    {
        // The codecs and log switch are set up only on the object that won the singleton, so a
        // duplicate manager's Awake does not register them a second time.
        if (RMDEMO_Manager.Instance == this)
        {
            // Registers read and write handlers for these result types with uLink's
            // BitStreamCodec, so they can travel in network messages as single values or arrays.
            BitStreamCodec.AddAndMakeArray<PVPBountyRaceResult>(PVPBountyRaceResult.ReadMyClass, PVPBountyRaceResult.WriteMyClass);
            BitStreamCodec.AddAndMakeArray<AccountWaitInfo>(AccountWaitInfo.ReadMyClass, AccountWaitInfo.WriteMyClass);
            // Logging is forced off here whatever the inspector holds, and that value is pushed to
            // SparkLog.
            EnableLog = false;
            SparkLog.EnableLog = EnableLog;
            
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
        }
    }

    // Use this for initialization
    public void Start()
    {
        StartLoad();
    }

    private void StartLoad()
    {
        // The start menu stays open during the whole login chain; doLogin and unpopStartMenu use
        // this reference later.
        startMenu = SparkSingleton<UIManager>.Instance.popMenu<StartCheckLogintMenu>("StartCheckLoginMenu");

        // The resource paths handed to the start menu for it to use during start-up.
        startMenu.resoures = new string[]{
           "Client/UI720/MainMenu",
           "Client/UI720/UpperBar",
           "Client/UI720/PetMenu",
           "Client/UI720/HeroMenu",
           "Client/UI720/PropUnlockMenu",
           "Client/UI720/EquipmentMenu",
           "Client/UI720/SeasonTaskMenu",
           "Client/UI720/MatchMenu",
           "Client/UI720/ActivityMenu02",
           "Client/Images/IconRef"
            };

        lobbyClient = GetComponentInChildren<LobbyClient>();


    }

    public void doLogin()
    {
        // The login button is disabled while the request runs and is enabled again only on the
        // login-failure path below.
        startMenu.setLoginBtnActive(false);
        startMenu.SetLoginInfo("获取账号信息");

        // Login runs in three chained stages: REST login, then the user-data fetch, then
        // AfterGetUserData; each later stage starts only from the success callback of the stage
        // before it.
        StartCoroutine(SparkSingleton<URRestClient>.Instance.doLogin((success, result) =>
       {
           //result should be true.
           if (success  && result.Success == true)
           {
               SparkLog.Log(("------:" + result.Success + result.Message + result.Token));
               if (URTCPClient.Instance != null)
               {
                   // The TCP client is started only once the REST login has succeeded, because
                   // AfterGetUserData reads friends and mail through it.
                   URTCPClient.Instance.StartUp();
               }
               

               StartCoroutine(SparkSingleton<URRestClient>.Instance.getUserData((suc, userdata) =>
               {
                   if (suc)
                   {
                       // The fetched user data replaces the global UserData instance before any
                       // later step reads it.
                       UserData.Instance = userdata;
                       StartCoroutine(AfterGetUserData());

                   }
                   else
                   {
					   CommonMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu");
                       menu.setText("用户信息获取失败");
                       // If fetching user data fails, pressing OK on the dialog runs the whole
                       // login again from the start.
                       menu.onOKClicked = doLogin;

                   }
               }));
           }
           else
           {
			   CommonMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu");
               // A login failure shows the server's message and gives the button back, so the user
               // can retry by hand.
               menu.setText(result.Message);
               startMenu.setLoginBtnActive(true);
           }
       }
    ));
    }

    IEnumerator AfterGetUserData()
    {
        // Each yield below waits for its request to finish, so the steps run one after another and
        // later ones can use the data stored by earlier ones.
        yield return StartCoroutine(URTCPClient.Instance.getFriendsList((suc, fl) =>
        {
            // A friend list that arrives without a list gets an empty one, so later code can walk
            // it without a null check.
            if (fl.list == null) fl.list = new List<FriendRelation>();
            UserData.Instance.friendList = fl;
        }
          ));

        yield return StartCoroutine(URTCPClient.Instance.getMailList((suc, list) =>
        {
            UserData.Instance.mailList = list;
        }));

        // Stays null unless the config-version request succeeds, and in that case the local config
        // files are not checked.
        string cfgFile = null;
        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.getCfgVersion((CommonResult r) =>
        {
            if (r.Success)
                cfgFile = r.Message;

        }));


        if (cfgFile != null)
        {
            var configManager = new ConfigFileManager();
            // Builds the version file from the server's message, and CheckAllFiles then brings the
            // local config files in line with it.
            configManager.BuildVersionFile(cfgFile);

            yield return StartCoroutine(configManager.CheckAllFiles());
        }

        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.getServerConfig((r)=>{
            if(r.ContainsKey("ShowWXIcon"))
            {
                // Server settings are kept in player prefs. ShowWXIcon must be an integer string
                // or int.Parse throws inside the callback.
                SparkSingleton<PlayerPrefsManager>.Instance.SetInt( SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.ShowWeiChat],int.Parse(r["ShowWXIcon"]));
            }

            if(r.ContainsKey("RankTime"))
            {
                var times = r["RankTime"].Split(',');
                // RankTime is split on commas, and only its first four parts are stored, one in
                // each RankTime1 to RankTime4 key. With fewer than four parts nothing is stored;
                // with "1,2,3,4,5" the 5 is ignored.
                if(times.Length >= 4)
                {
                    SparkSingleton<PlayerPrefsManager>.Instance.SetInt( SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.RankTime1],int.Parse(times[0]));
                    SparkSingleton<PlayerPrefsManager>.Instance.SetInt( SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.RankTime2],int.Parse(times[1]));
                    SparkSingleton<PlayerPrefsManager>.Instance.SetInt( SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.RankTime3],int.Parse(times[2]));
                    SparkSingleton<PlayerPrefsManager>.Instance.SetInt( SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.RankTime4],int.Parse(times[3]));
                }

            }
           
        }));

        // The managers must exist before the reward and expiry steps, because checkLadderResult,
        // CheckTmpProp and showMainMenu reach them through their singleton instances.
        AddAndInitGameManager();


        // Logged rewards are applied before the expiry checks and the menus, so the upper bar and
        // user data already hold them when the menus open.
        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.getLoggedRewards(checkLadderResult));

        CheckAfterLogin();

        Init24HourActivity();

        Init8DaysActivity();


        UpgradeMenu.NormaliseOldUserProcess();

        // A first login is taken to be an account whose name still equals its user ID and whose
        // bestLevel is 0. Such an account goes straight to the tutorial scene, and the main menu
        // is never built.
        if (UserData.Instance.name == UserData.Instance.UserID.ToString() && UserData.Instance.bestLevel == 0)
        {
            SparkSingleton<UIManager>.Instance.unpopMenu(startMenu);
            FirstLogin();
            yield break;
        }

        // The main menu is built first and the start menu closes one frame later (see
        // unpopStartMenu), so the screen is never left without a menu.
        StartCoroutine(showMainMenu());
        StartCoroutine(unpopStartMenu());

    }

    void Init24HourActivity()
    {
        
        // SingleOrDefault throws if more than one task status has this type, so the status list
        // may hold at most one entry per type.
        var firstActivity = UserData.Instance.TaskStatuses.SingleOrDefault(s => s.type == (int)ActiveType.First24Reward);
        if (firstActivity != null)
        {
            if (firstActivity.rewardGot)
            {
                FirstActivity24.isAllow = false;
            }
            else
            {
                
                // The task's val is a Unix timestamp, and the activity runs for one day from that
                // moment.
                FirstActivity24.timeFirst = System.DateTime.Now.FromUnixTime ( UserData.Instance.TaskStatuses.SingleOrDefault(s => s.type == (int)ActiveType.First24Reward).val);
                var laterTime = FirstActivity24.timeFirst.AddDays(1) - ClientTime.Now;
                // A negative remaining time marks the 24-hour window as closed. For example, a
                // start 25 hours ago leaves -1 hour, so isAllow becomes false.
                if (laterTime.Hours < 0 || laterTime.Minutes < 0 || laterTime.Seconds < 0)
                {
                    FirstActivity24.isAllow = false;
                }
                else
                {
                    FirstActivity24.isAllow = true;
                }
            }
        }
        else
        {
            FirstActivity24.isAllow = false;
        }

    }


    void Init8DaysActivity()
    {
        // Registration day counts as day 1. A player who registered three days ago is on day 4.
        ActivityManager.daysDruing = (int)ActivityManager.GetDuringDays( System.DateTime.Now.FromUnixTime(UserData.Instance.registerTime), ClientTime.Now)  + 1 ;
             // The check-in popup can only appear during days 1 to 8.
             if (ActivityManager.daysDruing < 9)
        {
            // The popup is needed when the digit string of today's day number is missing from the
            // weekly check-in string. On day 4 with "123", "4" is absent, so isNeeedPopup becomes
            // true. showMainMenu then keeps LoginPackageLoigc in the menu queue.
            if (!UserData.Instance.checkInData.weekDaysStr.ToString().Contains(ActivityManager.daysDruing.ToString()))
            {
                ActivityManager.isNeeedPopup = true;
            }
            else
            {
               
                ActivityManager.isNeeedPopup = false;
                    
            }
        }
        else
        {
            ActivityManager.isNeeedPopup = false;
        }

        int maxDays = FirstWeekRewardConfig.Instance.Count<System.Collections.Generic.KeyValuePair<string, OneFirstWeekReward>>();
    }




    void FirstLogin()
    {
        // A first-time player is put in Normal PVE mode and sent to the tutorial scene through the
        // loading menu, which loads the scene named here.
        UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Normal);
        
        var loadingScene = SparkSingleton<UIManager>.Instance.popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu");
        loadingScene.sceneName = "Teach_0_0";
    }

    void createDailyTaskManager()
    {
        // Each create method looks for a child by name before adding one, so calling it again does
        // not make a second manager.
        if (cachedTransform.Find("DailyTaskManager") == null)
        {
            var dtm = new GameObject("DailyTaskManager", typeof(DailyTaskManager));
            dtm.transform.parent = cachedTransform;
        }
    }

   void createBlackTaskManger()
    {
        if (cachedTransform.Find("BlackTaskManager") == null)
        {
            var blktm = new GameObject("BlackTaskManager", typeof(BlackTaskManager));
            blktm.transform.parent = cachedTransform;
        }
    }

    void createGrowthTaskManager()
    {
        if (cachedTransform.Find("GrowthTaskManager") == null)
        {
            GameObject gtm2 = new GameObject("GrowthTaskManager", typeof(GrowthTaskManager2));
            gtm2.transform.parent = cachedTransform;
        }
    }

    void createActiveTaskManager()
    {
        if (cachedTransform.Find("ActiveTaskManager") == null)
        {
            GameObject atm = new GameObject("ActiveTaskManager", typeof(ActiveTaskManager));
            atm.transform.parent = cachedTransform;
        }

    }

    IEnumerator unpopStartMenu()
    {
        // Waits one frame, so the main menu started in the same step is already up when the start
        // menu closes.
        yield return null;
        startMenu.unpopMe();
    }

    public IEnumerator showMainMenu()
    {
        // Players who have not finished guide 2100 get only the plain main menu, with no sign-in
        // logic and no queued popups.
        if (UserData.Instance.finishedGuides.Contains(2100) /* the main menu guide (TeachLevel) */)
        {
            bool needSignIn = false;
            if (UserData.Instance.bestLevel >= 0) // unlocked everyday reward.
            {
                // LoginRewardConfig must be built before IsTodayChecked can be asked.
                yield return StartCoroutine(LoginRewardConfig.buildInstance());
                if (!LoginRewardConfig.IsTodayChecked())
                {
                    short  daynum = UserData.Instance.checkInData.checkin;
                    int nowday = ClientTime.Now.Day;
                    // Compares the stored check-in day with today's day of the month.
                    if (daynum < nowday)
                    {
                        needSignIn = true;
                    }

                }
            }

            //荒野砦垒5日的签到信息
            if (UserData.Instance.signDataNew != null)
            {
                // Whatever the block above decided, needSignIn is set again here: it comes from
                // IsNeedSignIn when signDataNew exists and is true when it does not.
                needSignIn = IsNeedSignIn();
            }
            else
            {
                needSignIn = true;
            }
            
            ActivityManager.Instance.IsNeedDailySign = needSignIn;
            //ready to show main menu.

            if (UpperBarLogic.Instance == null)
            {
                //first session.
                SparkSingleton<UIManager>.Instance.popMenu<UpperBarLogic>("UpperBar", false);
            }

            // The menus open in this order and MainMenu is always last. Each rule below removes
            // entries that do not apply, and QueueMenus then opens what is left.
            var queueMenus = new List<string> { "LoginPackageLoigc","FirstBuyMenu", "LoginChargeMenu", "LoginActiveMenu", "First24hourAvtMenu", "ActivityMenu02", "MainMenu" };
            if (!ActivityManager.isNeeedPopup)
            {
                queueMenus.Remove("LoginPackageLoigc");
            }

            if ( UserData.Instance.costRMB > 0)
            {
               
                var bagItem = UserData.Instance.Items.FirstOrDefault(item => item.itemId == 14006);
                var count = bagItem == null ? 0 : bagItem.count;
                // The first-buy offer is dropped only for a paying player who has hero config 103
                // unlocked or holds at least 30 of item 14006. A missing item counts as 0.
                if (UserData.Instance.Heroes.Any(h => h.configID == 103 && h.unlocked) || count >= 30)
                {
                    queueMenus.Remove("FirstBuyMenu");
                }
            }
            // The first-buy menu and the charge menu never appear together: if first-buy stays,
            // the charge menu is dropped. Otherwise the charge menu is dropped when there is no
            // charge activity or every one of its rewards is taken.
            if (queueMenus.Contains("FirstBuyMenu"))
            {
                queueMenus.Remove("LoginChargeMenu");
            }
            else
            {
                //有充值限购礼包
                var chargeActivity = ActiveTaskManager.Instance.CurrentActiveByType((int)ActiveType.Charge);
                if (chargeActivity == null || chargeActivity.Count == 0 || chargeActivity.All(act => act.rewardGot))
                {
                    queueMenus.Remove("LoginChargeMenu");
                }
            }
            
            if (ActiveTaskManager.Instance.CurrentActiveByType((int)ActiveType.LoginedCollect).Count == 0 &&  
                ActiveTaskManager.Instance.CurrentActiveByType((int) ActiveType.SerialLogined).Count == 0)
            {
                queueMenus.Remove("LoginActiveMenu");
            }
          
            if (!needSignIn )
            {
                queueMenus.Remove("ActivityMenu02");
            }

            // When anything besides MainMenu is queued, the open main menu is closed so the queue
            // can lead with the popups. This runs before the 24-hour entry is filtered, so that
            // entry still counts toward this check.
            if (queueMenus.Count > 1)
            {
                SparkSingleton<UIManager>.Instance.unpopMenu("MainMenu");
            }

            ///24小时在线狂欢
            if (FirstActivity24.isAllow == false)
            {
                if (queueMenus.Contains("First24hourAvtMenu"))
                {
                    queueMenus.Remove("First24hourAvtMenu");
                }
            }

            URExtensions.QueueMenus(SparkSingleton<UIManager>.Instance, queueMenus);

        }
        else
        {
            URExtensions.LoadMainMenuUI(SparkSingleton<UIManager>.instance, "MainMenu", null);

        }



        yield return null;
    }


    void PreLoad()
    {
        // Preloads the current hero's front-view resource, and OnHeroLoaded then preloads the pet,
        // so the two loads happen one after the other.
        string currentHero = UserData.Instance.GetCurrentHeroView();
        SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes("Client/Character/FrontView/" + currentHero + "Front", OnHeroLoaded);
    }

    void OnHeroLoaded()
    {
        PetData petData = UserData.Instance.CurrentPet;

        // With no current pet only the hero is preloaded.
        if (petData == null)
        {
            return;
        }

        string petResName = PetConfigData.Instance.GetPetViewName(petData.configId, petData.star);
        string petres = "Client/Pet/" + petResName;
        SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes(petres);
    }

    bool IsNeedSignIn()
    {
        DateTime startTime = DateTime.Parse(DailySignConfig.Instance.startTime);
        DateTime now = ClientTime.Now;

        // Counts whole days since the configured start. Starting at 10:00 three days ago and
        // checking at 09:00 gives 2.9 days, which floors to 2.
        int day = (int)Mathf.Floor((float)(now - startTime).TotalDays);

        // The day index wraps around the reward count and picks one character of signDataNew,
        // where '0' means that day is not signed yet. With 5 rewards, day 7 reads index 2.
        return UserData.Instance.signDataNew[day % DailySignConfig.Instance.loginReward.Count] == '0';

    }
    
    public IEnumerator checkLadderResult(LogRewardResult result)
    {
        // A null result applies no rewards and ends the coroutine at once.
        if (result == null)
        {
            yield break;
        }

        JsonDeserializer jd = new JsonDeserializer();

        List<List<BagItem>> logReward = new List<List<BagItem>>();
        // Each log entry carries a JSON content string whose shape depends on its type: 0 is a
        // rank result and 1 to 5 are bounty results. Any other type is skipped.
        foreach (RalbeTia.Models.LogReward it in result.logs)
        {
            switch (it.type)
            {
                case 0://rank pvp
                    var rReward = jd.Deserialize<RankPVPResult>(it.content);
                    // First throws if the player's id is not among the match entries, and that
                    // stops every entry after this one.
                    var personalrankData = rReward.matchDatas.First(s => s.id == (int)UserData.Instance.id);
                    RMDEMO_Client.Instance.SetPVPReward(personalrankData, null);
                    if (UpperBarLogic.Instance != null)
                    {
                        UpperBarLogic.Instance.updateValues();
                    }
                    break;
                case 1://lords party
                case 2://valley
                case 3://alliance
                case 4://tower
                case 5://Heroes
                    var bReward =jd.Deserialize<RalbeTia.Models.BountyPVPResult>(it.content);
                    var personalbountData = bReward.matchDatas.First(s => s.id == (int)UserData.Instance.id);
                    RMDEMO_Client.Instance.SetPVPReward(null, personalbountData);
                    if (UpperBarLogic.Instance != null)
                    {
                        UpperBarLogic.Instance.updateValues();
                    }
                    break;
            }
        }

        yield return null;
    }


    void AddAndInitGameManager()
    {
        // Every helper is added only when missing, so running this after an earlier login does not
        // stack duplicate components.
        if (cachedTransform.Find("GuideManager") == null)
        {
            var guidManager = new GameObject("GuideManager", typeof(GuideManager));
            guidManager.transform.parent = cachedTransform;
        }

        if (cachedGameObject.GetComponent<AccountBuffManager>() == null)
        {
            cachedGameObject.AddComponent<AccountBuffManager>();
        }

        if (cachedGameObject.GetComponent<GuideManagerEx>() == null)
        {
            cachedGameObject.AddComponent<GuideManagerEx>();
        }

		if (cachedGameObject.GetComponent<NewFunctionManager>() == null)
		{
			cachedGameObject.AddComponent<NewFunctionManager>();
		}

        if (cachedGameObject.GetComponent<ExpManager>() == null)
        {
            // ExpManager and PlayerRankManager are initialised as soon as they are added. The
            // others here get no Init call at this point.
            cachedGameObject.AddComponent<ExpManager>().Init();
        }

        if (cachedGameObject.GetComponent<PlayerRankManager>() == null)
        {
            cachedGameObject.AddComponent<PlayerRankManager>().Init();
        }
        
        if ( cachedGameObject.GetComponent<UserAttrManager>() == null )
        {
            cachedGameObject.AddComponent<UserAttrManager>();
        }

        #region 相关任务逻辑类型的Game Object
        this.createDailyTaskManager();
        this.createBlackTaskManger();
        this.createGrowthTaskManager();
        this.createActiveTaskManager();
        #endregion

        // Init is called on every run, even when the manager already existed, so each of these is
        // set up again from the current user data.
        SparkSingleton<DailyTaskManager>.Instance.Init();
        SparkSingleton<BlackTaskManager>.Instance.Init();
        SparkSingleton<GrowthTaskManager2>.Instance.Init();
        SparkSingleton<GuideManager2>.Instance.Init();
        SparkSingleton<ActiveTaskManager>.Instance.Init();
    }


    void CheckAfterLogin()
    {
        CheckTail();
        CheckTmpHero();
        CheckTmpPet();
        CheckTmpProp();

        // If the player owns pet 550 but has no pet in battle, the server is asked to make 550 the
        // battle pet. The local value changes only after the server confirms.
        if (UserData.Instance.GetPetDataByCfgId(550) != null)
            if (UserData.Instance.currentPetCfg == 0)
        {
            SparkSingleton<URRestClient>.Instance.StartCoroutine(SparkSingleton<URRestClient>.Instance.toBattlePet(550, res =>
                        {
                            if (res.Success)
                            {
                                UserData.Instance.currentPetCfg = 550;
                            }
                        }));
                }
    }
    public void CheckTail()
    {
        // A tail of -1 means none is equipped, so there is nothing to check.
        if (UserData.Instance.tail == -1)
        {
            return;
        }

        ItemData tail = UserData.Instance.Items.SingleOrDefault(s => s.itemId == UserData.Instance.tail);

        if (tail == null)
        {
            return;
        }

        // The item's count is used as seconds from UserDataExt.startTime. A count of 3600 expires
        // one hour after that time; once that is past, the count is zeroed and the tail is
        // cleared.
        DateTime expire = UserDataExt.startTime.AddSeconds(tail.count);

        if (expire < ClientTime.Now)
        {
            tail.count = 0;
            UserData.Instance.tail = -1;
        }
    }

    public void CheckOneTail(ItemData tail)
    {
        if (tail == null)
        {
            return;
        }

        // Same expiry rule as CheckTail, but it only zeroes this item's count and leaves the
        // equipped tail as it is.
        DateTime expire = UserDataExt.startTime.AddSeconds(tail.count);

        if (expire < ClientTime.Now)
        {
            tail.count = 0;
        }
    }

    public void CheckTmpHero()
    {
        HeroData cur = UserData.Instance.CurrentHero;
        // Every hero's timer is refreshed before the current hero is judged.
        CheckHeroTime();
        if (cur == null)
        {
            return;
        }

        if (cur.unlocked)
        {
            return;
        }

        // A current hero that is neither unlocked nor on a timed unlock falls back to hero config
        // 100, as does one whose timer has run out.
        if (!cur.expireUnlocked)
        {
            UserData.Instance.currentHeroCfg = 100;
        }
        else
        {
            DateTime expire = UserDataExt.startTime.AddSeconds(cur.expire);

            if (expire < ClientTime.Now)
            {
                cur.expireUnlocked = false;
                UserData.Instance.currentHeroCfg = 100;
            }
            else
            {
                // A current hero still on a valid timed unlock takes the account level.
                cur.level = UserData.Instance.level;
            }
        }
    }

    void CheckHeroTime()
    {
        foreach (HeroData hd in UserData.Instance.Heroes)
        {
            if (hd.expireUnlocked)
            {
                DateTime expire = UserDataExt.startTime.AddSeconds(hd.expire);

                if (expire < ClientTime.Now)
                {
                    hd.expireUnlocked = false;
                    hd.expire = 0;
                }
                else
                {
                    // Heroes on a still-valid timed unlock are set one level above the account
                    // level.
                    hd.level = UserData.Instance.level + 1;
                }
            }
        }
    }

    public void CheckTmpPet()
    {
        PetData cur = UserData.Instance.CurrentPet;
        CheckPetTime();
        if (cur == null)
        {
            return;
        }

        if (cur.unlocked)
        {
            return;
        }

        if (!cur.expireUnlocked)
        {
            // Same fallback rules as CheckTmpHero, with pet config 550 as the fallback pet.
            UserData.Instance.currentPetCfg = 550;
        }
        else
        {
            DateTime expire = UserDataExt.startTime.AddSeconds(cur.expire);

            if (expire < ClientTime.Now)
            {
                cur.expireUnlocked = false;
                UserData.Instance.currentPetCfg = 550;
            }
            else
            {
                cur.level = UserData.Instance.level;
            }
        }
    }

    void CheckPetTime()
    {
        foreach (PetData pd in UserData.Instance.Pets)
        {
            if (pd.expireUnlocked)
            {
                DateTime expire = UserDataExt.startTime.AddSeconds(pd.expire);

                if (expire < ClientTime.Now)
                {
                    pd.expireUnlocked = false;
                    pd.expire = 0;
                }
                else
                {
                    pd.level = UserData.Instance.level + 1;
                }
            }
        }
    }

    public void CheckTmpProp()
    {
        UserData userdata = UserData.Instance;
        CheckPropTime();

        // Each of the seven prop slots is checked on its own and gets back the best prop it may
        // still use, or 0 when none is left.
        userdata.prop0 = GetAvalibleProp(userdata, userdata.prop0,0);
        userdata.prop1 = GetAvalibleProp (userdata, userdata.prop1,0);
        userdata.prop2 = GetAvalibleProp (userdata, userdata.prop2,0);
        userdata.prop3 = GetAvalibleProp (userdata, userdata.prop3,0);
        userdata.prop4 = GetAvalibleProp (userdata, userdata.prop4,0);
        userdata.prop5 = GetAvalibleProp (userdata, userdata.prop5,0);
        userdata.prop6 = GetAvalibleProp (userdata, userdata.prop6,0);
        // The prop-unlock guide is told to re-check its condition after the slots may have
        // changed.
        SparkSingleton<GuideManager>.Instance.UpdateCondtion(GuideManager.GuideId.PropUnlock);
    }

    void CheckPropTime()
    {
        foreach (PropData pd in UserData.Instance.Props)
        {
            if (pd.expireUnlocked)
            {
                DateTime expire = UserDataExt.startTime.AddSeconds(pd.expire);

                if (expire < ClientTime.Now)
                {
                    pd.expireUnlocked = false;
                    pd.expire = 0;
                }
            }
        }
    }

    int GetAvalibleProp(UserData userdata, int propId, int repeatCount)
    {
        repeatCount++;
        if (repeatCount == 6)
        {
            return 0;
        }

        // 0 stands for an empty slot and is returned as it is.
        if (propId == 0)
        {
            return 0;
        }

        PropData prop = userdata.Props.SingleOrDefault(s => s.propCfg == propId);

        if (prop == null)
        {
            return 0;
        }

        if (prop.unlocked)
        {
            return propId;
        }

        // A prop that is not owned steps down to the next lower id, but never past a multiple of
        // 10. For example, a locked 23 tries 22 and returns 22 if that one is unlocked, while a
        // locked 20 returns 0.
        if (!prop.expireUnlocked)
        {
            if (propId%10 == 0)
            {
                return 0;
            }
            return GetAvalibleProp(userdata, propId - 1,repeatCount + 1);
        }

        DateTime expire = UserDataExt.startTime.AddSeconds(prop.expire);

        // A timed unlock that has run out is cleared and the search goes on from the next lower
        // id.
        if (expire < ClientTime.Now)
        {
            prop.expireUnlocked = false;

            return GetAvalibleProp (userdata, propId - 1,repeatCount + 1);
        }
        else
        {
            return propId;
        }
    }

    #region  升级检测
    /// <summary>
    /// Public entry that runs the new-function check and then the level-up check as one coroutine.
    /// </summary>
    public void CheckPopMenu()
    {
        StartCoroutine(checkPopMenu());
    }

    private IEnumerator checkPopMenu()
    {

        // The new-function popups finish before the level-up menu is checked.
        yield return StartCoroutine(CheckNewFunction());

        yield return StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu());
    }
    

    /// <summary>
    ///查看是否有新功能
    /// </summary>
    private IEnumerator CheckNewFunction()
    {
        NewFunctionManager manger = SparkSingleton<NewFunctionManager>.Instance;
        int userLevel = UserData.Instance.level + 1;

        // Each function id is activated only if the unlock config reports it as newly unlocked.
        // ID5 is handled before ID9, and the second waits for the first to finish.
        if (UnlockEventConfig.Instance.IsUnlockNewFunction((int)NewFunState.FUNID5))
        {
            yield return manger.StartCoroutine(manger.ActiveNewFun(NewFunctionManager.FunId.ID5));
        }
		if (UnlockEventConfig.Instance.IsUnlockNewFunction((int)NewFunState.FUNID9))
		{
			yield return manger.StartCoroutine(manger.ActiveNewFun(NewFunctionManager.FunId.ID9));
		}
    }
    #endregion
   
}
