/*
 * Drives the PVE level-select screen, where levels are grouped ten to a scene and one scene's map
 * prefab is shown at a time under the Center grid. onStart reads progress from UserData, picks the
 * starting scene and the mode (normal or hard), then calls MenuButtonState. MenuButtonState sets
 * the arrow buttons and a lock state, which then drives the cloud animation, shows or hides the
 * unlock panel and loads the scene's LevelMap through AddMapHolder. Clicks on the arrows, the mode
 * switches, the "Champin" switch and the unlock button change currentSence or switchStatus and run
 * MenuButtonState again. A ShowStory coroutine started on open runs the level-up popup, the
 * new-function notice, the map story and several guides in turn, and UserConfig holds the chosen
 * mode and is saved locally when the object is destroyed.
 */
using CommonData;
using DG.Tweening;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using URPlatformSDK;

using URSharedLogic;

using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// Level selection screen logic class
/// </summary>
public class SelectLevelMenu : URMenuBase
{
    #region Public property

    /// <summary>
    /// Store the current best rank
    /// </summary>
    public static int BestRank = -1;

    #endregion Public property

    /// <summary>
    /// Resource path prefix for scene maps; AddMapHolder appends the scene number plus one, so
    /// scene 0 loads levelPrefabPath + "1".
    /// </summary>
    public string levelPrefabPath;

    public Transform switchCommon;
    public Transform switchHard;
    public Transform switchMist;
    public Transform SwitchBtn;


    public GameObject LeftButton;
    public GameObject RightButton;

    public Animator newRankAnimator;
    public UILabel rankLabel;

    //显示星星
    public UIShowStarBox StarBox;
    public Animator cloudAnim;

    public UIGrid Center;
    /// <summary>
    /// Index of the scene being shown; scene n holds levels n*10 through n*10+9, matching the
    /// ranges counted by GetSenceStarCount.
    /// </summary>
    int currentSence;
    int normalBestLevel;
    /// <summary>
    /// Copied from starBestLevel in onStart and then capped there, so hard mode cannot go past the
    /// last level of the scene before the one holding bestLevel.
    /// </summary>
    int hardBestLevel;

    bool isLastSence;
    bool isMistOpen;

    /// <summary>
    /// Overwritten by each GetSenceStarCount call.
    /// </summary>
    int sumStarNum;

    //唯一一个物体
    GameObject Map;
    public GameObject yun;
    //记录当前页面的状态 0：查看已解锁的关卡 1：会显示关卡遮罩 2：显示解锁菜单
    int currentState;
    public UI2DSprite MapTitle;
    public UILabel MapTips;
    public UILabel LockTips;
    //解锁需要的道具
    int needCost;
    public UILabel cost;
    //当前地图的Id
    int needUnlockMapId;
    public GameObject LockMenu;

    public Animator boxAnim;

    public enum SwitchStatus
    {
        Normal = 1,
        Hard = 2,
        None = 3,
    }

    /// <summary>
    /// Stays None until onStart sets Normal or Hard; the "Champin" switch never stores a value
    /// here.
    /// </summary>
    SwitchStatus switchStatus = SwitchStatus.None;

    /// <summary>
    /// -1 means no override; any other value becomes the starting scene in AdjustBestLevel, unless
    /// NeedStory has pinned scene 0.
    /// </summary>
    public int ScrollToSence = -1;

    /// <summary>
    /// The map instance currently under Center; AddMapHolder replaces it only when the requested
    /// scene differs.
    /// </summary>
    public LevelMap levelMap
    {
        get;
        private set;
    }
    public override void onStart()
    {
        base.onStart();
        Sys.Single<ClientBattleManager>().IsPVE = true;
        UpperBarLogic.Instance.hideMe();
        // The static rank is seeded only while it still holds -1, so later opens keep the previous
        // value for RankLabelCoroutine to compare against.
        if (BestRank == -1) { BestRank = LevelRankConfig.Instance.getLevelRank(UserData.Instance.bestLevel); }
        bool isStory = NeedStory();
        normalBestLevel = UserData.Instance.bestLevel;
        hardBestLevel = UserData.Instance.starBestLevel;
        // Last level of the scene before the one holding bestLevel: bestLevel 25 gives 19, while
        // bestLevel 5 gives -1, which is raised to 0 below.
        int temp = (normalBestLevel / 10) * 10 - 1;

        InitMistBtn();

        StartCoroutine(ShowStory());
        if (temp < 0) { temp = 0; }
        // Caps hard progress at that level; with bestLevel 25 and starBestLevel 30, hardBestLevel
        // becomes 19, so hard mode reaches only scene 1.
        if (hardBestLevel > temp) { hardBestLevel = temp; }
        StartCoroutine(RankLabelCoroutine());
        // Mist mode is not kept across opens; the screen always starts in normal or hard mode.
        if (UserConfig.Instance.IsMistMode)
        {
            UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Normal);
        }
        bool isHardMode = UserConfig.Instance.IsOnlyHardMode;
        switchStatus = isHardMode ? SelectLevelMenu.SwitchStatus.Hard : SelectLevelMenu.SwitchStatus.Normal;
        // Must run after switchStatus is set and before StartInitMap, because MenuButtonState
        // reads both currentSence and switchStatus.
        AdjustBestLevel(isStory);
        StartInitMap();

    }

    void StartInitMap()
    {
        MenuButtonState();
    }

    /// <summary>
    /// Shows the rank stored from the previous open; if the rank for the current bestLevel is a
    /// smaller number, it stores it and updates the label after 0.2 seconds so the change is
    /// visible.
    /// </summary>
    IEnumerator RankLabelCoroutine()
    {
        rankLabel.text = BestRank.ToString();
        int currentBestRank = LevelRankConfig.Instance.getLevelRank(UserData.Instance.bestLevel);
        if (currentBestRank < BestRank)
        {
            BestRank = currentBestRank;
            yield return new WaitForSeconds(0.2f);
            rankLabel.text = currentBestRank.ToString();
        }
    }

    bool NeedStory()
    {
        bool isStory = false;
        // Only at bestLevel exactly 9, with story 11 or guide ID2215 still pending, is the view
        // pinned to scene 0; AdjustBestLevel then returns early so this scene is kept.
        if (UserData.Instance.bestLevel == 9)
        {
            if (!Sys.Single<StoryManager>().IsStoryShowed(11) || !Sys.Single<GuideManagerEx>().HasGuided(GuideManagerEx.GuideId.ID2215))
            {
                isStory = true;
            }
            if (isStory)
            {
                currentSence = 0;
            }
        }
        return isStory;
    }

    IEnumerator ShowStory()
    {
        // Each yield waits for the previous popup or notice to finish, so the level-up popup, the
        // new-function notice and the map story show one after another before any guide check
        // runs.
        yield return StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu());
        // At level 6 the mist switch is set up again once the level-up popup has closed.
        if (UserData.Instance.level == 6) { InitMistBtn(); }
        yield return StartCoroutine(CheckNewFunction());
        // story
        if (UserConfig.Instance.IsNormalMode)
        {
            // The map story id comes from the stage config of bestLevel; 0 means there is no story
            // to show.
            int story = StageConfig.Instance.getConfig(UserData.Instance.bestLevel).mapStory;
            if (story != 0)
            {
                yield return StartCoroutine(Sys.Single<StoryManager>().ShowStoryDialog(story));
            }
        }

        if (UserData.Instance.bestLevel == 1)//玩到第二关弹
        {
            Sys.Single<GuideManagerEx>().ActiveGuide(GuideManagerEx.GuideId.ID2257);
        }

        if (UserData.Instance.Equips.Count == 1)
        {
            var eq = UserData.Instance.Equips[0];
            if (UserData.Instance.GetEquipHero(eq) == null)
            {
                Sys.Single<GuideManagerEx>().ActiveGuide(GuideManagerEx.GuideId.ID2236);
            }
        }

        if (UserData.Instance.level >= 1 && UserData.Instance.level <= 3 && UserData.Instance.CurrentHero.level < 2)
        {
            Sys.Single<GuideManagerEx>().ActiveGuide(GuideManagerEx.GuideId.ID2209);
        }


        if (UserData.Instance.growthTask == 2 && !UserData.Instance.IsPropHasUpgrade())
        {
            Sys.Single<GuideManagerEx>().ActiveGuide(GuideManagerEx.GuideId.ID2211);
        }

        if (UserData.Instance.bestLevel == 6)
        {
            var equip = UserData.Instance.Equips;
            bool canEvo = false;
            // The guide fires if at least one equipment entry passes CanEvo (any result other than
            // -1) and has enough evolution resources.
            for (int i = 0; i < equip.Count; i++)
            {
                if (EquipConfig.Instance.CanEvo(equip[i].equip, equip[i].enchant, equip[i].evoCount) == -1) { continue; }
                if (EquipConfig.Instance.IsEvoResEnough(equip[i].equip, equip[i].enchant))
                {
                    canEvo = true;
                }
            }
            if (canEvo)
            {
                Sys.Single<GuideManagerEx>().ActiveGuide(GuideManagerEx.GuideId.ID2253);
            }
        }

        if (UserData.Instance.bestLevel == 10)
        {
            Sys.Single<GuideManagerEx>().ActiveGuide(GuideManagerEx.GuideId.ID2215);
        }

        if (UserData.Instance.level == 6)
        {
            Sys.Single<GuideManagerEx>().ActiveGuide(GuideManagerEx.GuideId.ID2256);
        }

        if (UserConfig.Instance.IsHardMode())
        {
            // Counts stars of scene 0 only (levels 0 to 9); each level has three task flags, so
            // the total is at most 30.
            int allLevelStar = GetSenceStarCount(0);
            bool isGuide = false;
            if (UserData.Instance.OpenedTreasureBoxes.Count == 0 && allLevelStar >= 10)
            {
                isGuide = Sys.Single<GuideManagerEx>().ActiveGuide(GuideManagerEx.GuideId.ID2216);
            }
            // When the treasure-box guide starts, the coroutine waits on the star box component
            // found under this menu before continuing.
            if (isGuide)
            {
                UIShowStarBox menu = cachedGameObject.GetComponentInChildren<UIShowStarBox>();
                yield return StartCoroutine(EventWaiter.Wait(menu));
                yield return null;
            }
        }

        PopWeakGuide();
    }

    /// <summary>
    /// Finger callback for the hard-mode guide: a pointer aimed at "lvButton1" on LevelMap is moved
    /// to the next hard level, e.g. starBestLevel 3 gives "lvButton4".
    /// </summary>
    void ChangeLvButtonNameHard(FingerData finger)
    {
        if (finger.btnName.Equals("lvButton1") && finger.menuName.Equals("LevelMap"))
        {
            int level = UserData.Instance.starBestLevel + 1;
            finger.btnName = "lvButton" + level;

        }
    }

    /// <summary>
    /// Same retargeting for normal mode, using bestLevel, so bestLevel 3 points the finger at
    /// "lvButton4".
    /// </summary>
    void ChangeLvButtonName(FingerData finger)
    {
        if (finger.btnName.Equals("lvButton1") && finger.menuName.Equals("LevelMap"))
        {
            int level = UserData.Instance.bestLevel + 1;
            finger.btnName = "lvButton" + level;

        }
    }

    /// <summary>
    /// 弱引导
    /// </summary>
    public void PopWeakGuide()
    {
        var growthTask = UserData.Instance.growthTask;
        var isPop = false;

        if (!isPop) { return; }

        var isHardMode = UserConfig.Instance.IsHardMode();
        if (currentSence > 0)
        {
            Sys.Single<GuideManagerEx>().StopGuide(GuideManagerEx.GuideId.ID2301);
            Sys.Single<GuideManagerEx>().StopGuide(GuideManagerEx.GuideId.ID2302);
            Sys.Single<GuideManagerEx>().StopGuide(GuideManagerEx.GuideId.ID2314);
            return;
        }
        if (isHardMode)
        {
            Sys.Single<GuideManagerEx>().StopGuide(GuideManagerEx.GuideId.ID2301);

            if (growthTask == 5 && currentSence == 0 && UserData.Instance.starBestLevel < 5)
            {
                Sys.Single<GuideManagerEx>().ActiveDonotSaveGuide(GuideManagerEx.GuideId.ID2302, ChangeLvButtonNameHard);
            }
        }
        else
        {
            Sys.Single<GuideManagerEx>().StopGuide(GuideManagerEx.GuideId.ID2302);
            if (growthTask == 1
                || growthTask == 2
                || growthTask == 4)
            {
                if (currentSence == 0)
                {
                    Sys.Single<GuideManagerEx>().ActiveDonotSaveGuide(GuideManagerEx.GuideId.ID2301, ChangeLvButtonName);
                }
            }
            if (growthTask == 5 && !UserConfig.Instance.IsOnlyHardMode)
            {
                Sys.Single<GuideManagerEx>().ActiveDonotSaveGuide(GuideManagerEx.GuideId.ID2314);
            }
        }
    }

    IEnumerator CheckNewFunction()
    {
        // The new-function notice ID8 shows only at level 6 while no mist stage has been set
        // (stage -1).
        var manger = Sys.Single<NewFunctionManager>();

        if (UserData.Instance.level == 6 && UserData.Instance.MistInfo.stage == -1)
        {
            yield return manger.StartCoroutine(manger.ActiveNewFun(NewFunctionManager.FunId.ID8));
        }


    }
    /// <summary>
    /// Sets the mode toggle, then picks the starting scene. Hard mode uses starBestLevel/10 capped
    /// at hardBestLevel/10. Normal mode uses bestLevel/10, steps back one if that is beyond
    /// unlockedScene, and steps back again if it is past the last configured scene; e.g. bestLevel
    /// 20 with unlockedScene 1 gives scene 1.
    /// </summary>
    void AdjustBestLevel(bool isStory)
    {

        if (UserConfig.Instance.IsHardMode())
        {
            switchHard.GetComponentInChildren<UIToggle>().value = true;
        }
        else
        {
            switchCommon.GetComponentInChildren<UIToggle>().value = true;
        }

        if (isStory) { return; }
        if (ScrollToSence != -1) { currentSence = ScrollToSence; }
        else if (UserConfig.Instance.IsHardMode())
        {
            currentSence = UserData.Instance.starBestLevel / 10;
            int maxStarLevelInScene = hardBestLevel / 10;
            if (currentSence >= maxStarLevelInScene) { currentSence = maxStarLevelInScene; }

        }
        else
        {
            currentSence = UserData.Instance.bestLevel / 10;
            if (currentSence > UserData.Instance.unlockedScene && currentSence != 0)
            {
                currentSence--;
            }
            if (currentSence > StageUnlockConfig.Instance.Count - 1)
            {
                currentSence--;
            }

        }
    }

    /// <summary>
    /// Shows the mode switch only once bestLevel reaches 10; in hard mode it also shows the star
    /// box and writes Hard into UserConfig.
    /// </summary>
    void InitSwitchBtn()
    {
        if (UserData.Instance.bestLevel >= 10)
        {
            SwitchBtn.gameObject.SetActive(true);
        }
        else
        {
            SwitchBtn.gameObject.SetActive(false);
            return;
        }

        var switchStatus = UserConfig.Instance.IsHardMode() ? SelectLevelMenu.SwitchStatus.Hard : SelectLevelMenu.SwitchStatus.Normal;

        if (switchStatus == SelectLevelMenu.SwitchStatus.Normal)
        {
            switchCommon.GetComponentInChildren<UIToggle>().value = true;
            StarBox.gameObject.SetActive(false);
        }
        else
        {
            switchHard.GetComponentInChildren<UIToggle>().value = true;
            StarBox.gameObject.SetActive(true);
            UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Hard);
        }
        InitMistBtn();
    }

    /// <summary>
    /// Grays the mist switch below level 6; isMistOpen then decides whether a "Champin" click opens
    /// anything.
    /// </summary>
    void InitMistBtn()
    {
        if (UserData.Instance.level < 6)
        {
            SparkExtensions.BeGray(switchMist.gameObject);
            isMistOpen = false;
        }
        else
        {
            SparkExtensions.BeColours(switchMist.gameObject);
            isMistOpen = true;
        }
    }

    /// <summary>
    /// Adds one star for each true task flag on every stored level from sence*10 to sence*10+9;
    /// e.g. scene 1 with level 10 at (true, true, false) and level 11 at (true, false, false) gives
    /// 3.
    /// </summary>
    int GetSenceStarCount(int sence)
    {
        int minLevel = sence * 10;
        int maxLevel = sence * 10 + 9;
        sumStarNum = 0;
        var levelDatas = UserData.Instance.Levels.FindAll(s => s.level >= minLevel && s.level <= maxLevel);
        for (int i = 0; i < levelDatas.Count; i++)
        {
            if (levelDatas[i].task0) { sumStarNum++; }
            if (levelDatas[i].task1) { sumStarNum++; }
            if (levelDatas[i].task2) { sumStarNum++; }
        }
        return sumStarNum;
    }

    IEnumerator ChangeSelectMap(SwitchStatus status)
    {
        switchStatus = status;
        if (switchStatus == SwitchStatus.Normal)
        {
            StartCoroutine(AddMapHolder(currentSence));
            UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Normal);

        }
        else if (switchStatus == SwitchStatus.Hard)
        {
            // Clamps the scene to the last reachable hard scene, e.g. hardBestLevel 19 limits
            // currentSence to 1.
            int BestStarScene = hardBestLevel / 10;
            if (currentSence >= BestStarScene) { currentSence = BestStarScene; }

            StartCoroutine(AddMapHolder(currentSence));
            UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Hard);
        }

        // MenuButtonState requests the same scene again, which AddMapHolder handles by only
        // reapplying the mode; PopWeakGuide runs one frame later.
        MenuButtonState();
        yield return null;
        PopWeakGuide();
    }

    public override void OnClick(GameObject btn)
    {
        // Clicks are ignored while disabled or fading out, and base.OnClick runs only after both
        // checks pass.
        if (!this.OnClickEnable) { return; }
        if (this.isFadeOut) { return; }
        base.OnClick(btn);
        switch (btn.name)
        {
            #region LeftAndRight

            case "btnLeft":
                {
                    ClickLeft();
                }
                break;
            //向右
            case "btnRight":
                {
                    ClickRight();
                }
                break;

            //普通
            case "common":
                {
                    // Clicking the mode that is already active does nothing.
                    if (switchStatus != SwitchStatus.Normal)
                    {
                        ClickMode(this.switchCommon);
                        StartCoroutine(ChangeSelectMap(SwitchStatus.Normal));
                    }

                }
                break;
            //困难
            case "hard":
                {
                    if (switchStatus != SwitchStatus.Hard)
                    {
                        ClickMode(this.switchHard);
                        StartCoroutine(ChangeSelectMap(SwitchStatus.Hard));
                    }

                }
                break;
            //野人
            case "Champin":
                {
                    if (!isMistOpen)
                    {
                        URExtensions.PopCommonMenu(Sys.Single<UIManager>(), "完成第11个成长任务后开放", null);
                        return;
                    }
                    // With no mist stage or no tasks, only the task popup opens; otherwise the
                    // view first jumps to the mist stage's scene (stage 23 shows scene 2) and
                    // reloads the map if the scene changed.
                    if (UserData.Instance.MistInfo.stage == -1 || UserData.Instance.MistInfo.tasks == null || UserData.Instance.MistInfo.tasks.Count == 0)
                    {
                        ClickMode(switchMist);
                        //SetChampionTask
                        ChampionTaskMenuLogic.Popup<SelectLevelMenu>(this, "LevelSelectMenu", true, false);
                    }
                    else
                    {
                        ClickMode(switchMist);
                        int sence = UserData.Instance.MistInfo.stage / 10;
                        if (currentSence != sence)
                        {
                            currentSence = sence;
                            StartCoroutine(AddMapHolder(currentSence));
                        }

                        //SetChampionTask
                        ChampionTaskMenuLogic.Popup<SelectLevelMenu>(this, "LevelSelectMenu", true, false);
                    }
                }
                break;

            //解锁场景
            case "btnUnlock":
                {
                    CheckTokenCount();
                }
                break;

                #endregion LeftAndRight
        }
    }

    /// <summary>
    /// 向右按钮
    /// </summary>
    private void ClickRight()
    {
        // No bounds check here; this relies on MenuButtonState hiding the arrow at each end of the
        // range.
        currentSence++;
        MenuButtonState();
        PopWeakGuide();
    }

    /// <summary>
    /// 向左按钮
    /// </summary>
    private void ClickLeft()
    {
        currentSence--;
        MenuButtonState();
        PopWeakGuide();
    }

    /// <summary>
    /// 导航按钮效果
    /// </summary>
    private void MenuButtonState()
    {
        //普通模式
        if (this.switchStatus == SwitchStatus.Normal)
        {
            newRankAnimator.gameObject.SetActive(true);
            // Normal-mode state: 0 for scenes up to unlockedScene, 1 for the next scene, 2 for any
            // scene beyond; with unlockedScene 2, scenes 0 to 4 get states 0, 0, 0, 1, 2.
            if (currentSence <= UserData.Instance.unlockedScene)
            {
                currentState = 0;
                SwitchBtn.gameObject.SetActive(true);
            }
            else if (currentSence - UserData.Instance.unlockedScene == 1)
            {
                currentState = 1;
                SwitchBtn.gameObject.SetActive(false);
            }

            else
            {

                currentState = 2;
                SwitchBtn.gameObject.SetActive(false);
            }

            // The hard switch is colored once normalBestLevel reaches 10.
            if (normalBestLevel / 10 != 0)
            {
                //困难模式转换按钮
                SparkExtensions.BeColours(switchHard.gameObject);
            }
            else
            {
                SparkExtensions.BeGray(switchHard.gameObject);
            }

            // The last-scene check comes first, so with a single configured scene only the left
            // arrow shows.
            if (currentSence - (StageUnlockConfig.Instance.Count - 1) == 0)
            {
                RightButton.SetActive(false);
                LeftButton.SetActive(true);
            }
            else if (currentSence == 0)
            {
                RightButton.SetActive(true);
                LeftButton.SetActive(false);
            }
            else
            {
                RightButton.SetActive(true);
                LeftButton.SetActive(true);
            }

        }

        //困难模式
        else if (this.switchStatus == SwitchStatus.Hard)
        {
            newRankAnimator.gameObject.SetActive(false);
            //控制可以看到最大关卡
            if (hardBestLevel / 10 == 0)
            {
                RightButton.SetActive(false);
                LeftButton.SetActive(false);
            }
            else if (currentSence < hardBestLevel / 10)
            {
                if (currentSence == 0)
                {
                    RightButton.SetActive(true);
                    LeftButton.SetActive(false);
                }
                else
                {
                    RightButton.SetActive(true);
                    LeftButton.SetActive(true);
                }
            }
            else if (currentSence == hardBestLevel / 10)
            {
                RightButton.SetActive(false);
                LeftButton.SetActive(true);
            }

        }

        // The cloud animation and the lock panel both follow currentState, and UnLockMenuState
        // also loads the scene's map.
        StartCoroutine(playCloud());
        UnLockMenuState();

    }

    /// <summary>
    /// Keeps the current map when it already shows CurrentScene and only reapplies the mode;
    /// otherwise it destroys Center's first child, loads and instantiates the prefab
    /// levelPrefabPath + (CurrentScene+1), and hands the new map the shared star box and box
    /// animator.
    /// </summary>
    private IEnumerator AddMapHolder(int CurrentScene)
    {
        if (levelMap == null || levelMap.Scene != CurrentScene)
        {
            DestoryMap();
            GameObject getMap = Resources.Load<GameObject>(string.Concat(levelPrefabPath, (CurrentScene + 1)));
            GameObject Map = UnityEngine.Object.Instantiate(getMap) as GameObject;
            Map.setParent(this.Center.transform, 1.0f);
            levelMap = Map.GetComponent<LevelMap>();
            levelMap.starBox = this.StarBox;
            levelMap.boxAnim = this.boxAnim;
        }

        levelMap.onSwitchStatus(switchStatus);
        yield return null;
    }

    //播放进入或退出动画
    IEnumerator playCloud()
    {
        switch (currentState)
        {
            case 0:
                // Turning the object off and on restarts the animator before it plays "yunOut" for
                // unlocked scenes or "yunIn" for locked ones.
                cloudAnim.gameObject.SetActive(false);
                cloudAnim.gameObject.SetActive(true);
                cloudAnim.Play("yunOut");
                break;
            case 1:
            case 2:
                cloudAnim.gameObject.SetActive(false);
                cloudAnim.gameObject.SetActive(true);
                cloudAnim.Play("yunIn");
                break;
        }
        yield return null;

    }


    #region UnLockMenu

    void UnLockMenuState()
    {
        // Locked states show the unlock panel filled in for the current scene and hide the rank
        // animator; every state then goes on to load the scene's map.
        switch (currentState)
        {
            case 0:
                LockMenu.SetActive(false);
                break;
            case 1:
            case 2:
                newRankAnimator.gameObject.SetActive(false);
                LockMenu.SetActive(true);
                UnLockMenuInfo(currentSence);
                break;
        }
        StartCoroutine(AddMapHolder(currentSence));
    }
    void UpdateUnLockScene()
    {
        MenuButtonState();
    }

    void DestoryMap()
    {
        // Only the first child of Center is removed, which is where AddMapHolder places each map.
        if (Center.GetChildList().Count != 0)
        {
            Destroy(Center.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// The scene name is built from the two parameters, e.g. {2, 5} gives "Map_2_5".
    /// Random.Range(0, 100) yields 0 to 99, so each tip kind shows about half the time, and the
    /// RMDEMO_Manager checks run before the menu closes.
    /// </summary>
    void LoadScene(int[] param)
    {
        URExtensions.UnloadMainMenuUI(Sys.Single<UIManager>());
        int tmpRadom = UnityEngine.Random.Range(0, 100);
        LoadingSceneMenuLogic loading = Sys.Single<UIManager>().popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu");
        loading.sceneName = "Map_" + param[0] + "_" + param[1];
        loading.level = normalBestLevel;
        if (tmpRadom < 50)
        {
            loading.isShowCenterTextTip = true;
        }
        else
        {
            loading.isShowImgTipMenu = true;
        }
        Sys.Single<RMDEMO_Manager>().CheckTail();
        Sys.Single<RMDEMO_Manager>().CheckTmpHero();
        Sys.Single<RMDEMO_Manager>().CheckTmpPet();
        Sys.Single<RMDEMO_Manager>().CheckTmpProp();
        unpopMe();

    }
    /// <summary>
    /// 每一个地图关卡信息
    /// </summary>
    public void UnLockMenuInfo(int mapId)
    {
        // Stores the scene id and unlock cost that CheckTokenCount will use.
        needUnlockMapId = mapId;

        var stageUnlokConfig = StageUnlockConfig.Instance.get(mapId);

        // Title sprites are numbered from one, so scene 0 uses "Title1".
        MapTitle.sprite2D = PreLoadManager.Instance.GetMapTitle("Title" + (mapId + 1));
        MapTips.text = string.Format("队伍等级{0}级解锁", stageUnlokConfig.cost);
        needCost = stageUnlokConfig.cost;
    }

    void CheckTokenCount()
    {
        // Checks the count of item 10004 against needCost before asking the server. On success,
        // unlockedScene goes up by one, the local count drops by needCost (floored at 0, using the
        // count read before the request), and MenuButtonState runs again through
        // UpdateUnLockScene.
        int tokenCount = UserData.Instance.GetItemNum(10004);
        if (tokenCount >= needCost)
        {
            StartCoroutine(URRestClient.Instance.unlockScene(needUnlockMapId, delegate (CommonResult result)
            {
                if (result.Success)
                {
                    UserData.Instance.unlockedScene++;
                    int restCount = tokenCount - needCost;
                    if (restCount <= 0)
                    {
                        restCount = 0;
                    }
                    UserData.Instance.SetItemNum(10004, restCount);
                    LockMenu.SetActive(false);
                    UpdateUnLockScene();
                }
                else
                {
                    URExtensions.PopCommonMenu(Sys.Single<UIManager>(), result.Message, null);
                }
            }));
        }
        else
        {
            URExtensions.PopCommonMenu(Sys.Single<UIManager>(), "勋章不足!", null);
        }

    }
    #endregion UnLockMenu

    /// <summary>
    /// Sets the toggle on target itself, not on its children; a target without a UIToggle is left
    /// unchanged.
    /// </summary>
    void ClickMode(Transform target)
    {
        UIToggle toggle = target.GetComponent<UIToggle>();
        if (toggle != null)
        {
            toggle.value = true;
        }
    }

    /// <summary>
    /// Saves the mode choices written through SetPVEMode while the screen was open.
    /// </summary>
    void OnDestroy()
    {
        UserConfig.Instance.localSave();
    }
}
