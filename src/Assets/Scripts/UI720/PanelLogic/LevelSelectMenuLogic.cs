/*
 * Runs the level selection screen. It builds a horizontal strip of map prefabs whose level items
 * are numbered map * 10 + slot, and scrolls between maps by arrow buttons or drags. It also fills
 * the info panel (title, recommended power, rewards, hard-mode tasks, star box and start or unlock
 * button) for the chosen level. ShowSelectMenu starts StartInit, which waits for SetMapList to
 * create the maps before it places the scroll view, selects the level and lines the map index up
 * through UpdateMapByIndex. levelSelectData holds the shared state: targetLevelIndex and
 * targetMapIndex are the selection, currentLevelIndex is the limit GetBtnState checks, and the
 * click counter tracks the scroll target in cell widths. Starting a level sends a server request,
 * saves the chosen level and mode in PlayerPrefsManager for the return trip, and loads the map
 * scene.
 */
using SparkPlugins;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
public class LevelSelectMenuLogic : URMenuBase
{
    #region 界面元素变量
    /// <summary>
    /// Parent grid of the map prefabs. Its children must be named map0, map1 and so on, because
    /// most lookups here use FindChild("map" + index).
    /// </summary>
    public GameObject mapListGrid;
    /// <summary>
    /// Mode buttons: index 0 is the normal button (named "simple") and index 1 the hard button,
    /// which OnEnable hides until hard mode is unlocked.
    /// </summary>
    public List<GameObject> btnList;
    /// <summary>
    /// Three task rows, indexed 0 to 2, filled by SetModeTaskInfo in hard-only mode.
    /// </summary>
    public List<UIShowTaskInfo> uiShowTaskInfo;
    public GameObject startBtn;
    /// <summary>
    /// Index 0 is the left arrow (toward lower map indices) and index 1 the right arrow. OnClick
    /// dispatches on their names, and UpdateMapByIndex also presses them from code.
    /// </summary>
    public List<GameObject> arrowBtnList;
    public GameObject container;
    /// <summary>
    /// Pool for reward slots the current level does not need; RewardListAutoScaling parks surplus
    /// slots here instead of destroying them.
    /// </summary>
    public GameObject tempContainer;
    public GameObject rewardGrid;
    public GameObject rewardPrefab;
    /// <summary>
    /// Treasure box for the current map's stars; SetLevelBaseInfo shows it only in hard-only mode.
    /// </summary>
    public GameObject starBox;
    public GameObject unlockBtn;
    public GameObject mapScrollView;
    /// <summary>
    /// Its alpha fades while a map is dragged (HideHUD) and recovers after release (DisHUD).
    /// </summary>
    public UIWidget HUD;
    public LevelSelectData levelSelectData;
    public Sprite hardArrow;
    public Sprite normalArrow;
    /// <summary>
    /// True from StartScroll until UpdateDragMap sees the scroll view reach its target; while true,
    /// every map collider is off.
    /// </summary>
    private bool isMoving;
    /// <summary>
    /// Result of GetBtnState. startGame allows entry, needPastLevel means the level lies beyond
    /// currentLevelIndex, and needSimpleLevel means hard mode for that map needs more normal-mode
    /// progress.
    /// </summary>
    public enum buttonState
    {
        startGame, needPastLevel, needSimpleLevel
    }

    /// <summary>
    /// Chooses how GetIntoMap picks the mode and the level to select.
    /// </summary>
    public enum comesFrom
    {
        mainMenu, games
    }

    /// <summary>
    /// When set, GetIntoMap selects currentLevelIndex instead of the stored level, star tweens play
    /// from the level before the target, and a full star box is not animated.
    /// </summary>
    public static bool isBestLevel = false;
    /// <summary>
    /// When false, UpdateDragMap leaves map scale and alpha alone but still checks for the end of a
    /// scroll.
    /// </summary>
    public bool isNeedEffect = true;
    /// <summary>
    /// StarBoxEffectLevel runs its star tweens only when this list holds exactly three entries;
    /// null or any other count skips them.
    /// </summary>
    public static List<bool> completeLevelTask;
    public Sprite treasureBoxOpened;
    public Sprite treasureBoxUnopened;
    #endregion

    /// <summary>
    /// Signed count of cell widths the scroll view is aimed at. The spring target x is click *
    /// cellWidth, so showing map 2 means click is -2.
    /// </summary>
    private int click;
    /// <summary>
    /// While true, CheckMapIndex changes the map without reselecting a level. It stays true until
    /// the first UpdateMapByIndex finishes.
    /// </summary>
    private bool isStartChangeMap = true;

    /// <summary>
    /// The checks are ordered, so hard mode returns 0 whatever the indices are. Otherwise the
    /// result is 1 when a map other than the first is targeted, 2 when a non-zero level is targeted
    /// on map 0, and 3 for map 0 with level 0.
    /// </summary>
    public override int getMenuState(int param)
    {
        if (levelSelectData.currentMode == LevelSelectData.modeType.hardMode)
        {
            return 0;
        }
        if (levelSelectData.targetMapIndex != 0)
        {
            return 1;
        }
        if (levelSelectData.targetLevelIndex != 0)
        {
            return 2;
        }
        return 3;
    }

    void OnEnable()
    {
        // The hard-mode button appears only when isDifficultMeet is set. Its ready and New markers
        // stay visible until feature entry 1301 is marked shown, which OnClickModeBtn does on a
        // switch to hard mode.
        if (UnlockDisplayEvent.isDifficultMeet)
        {
            btnList[1].SetActive(true);
            if (NewFunConfig.Instance["1301"].IsShowed)
            {
                btnList[1].transform.FindChild("ready").gameObject.SetActive(false);
                btnList[1].transform.FindChild("New").gameObject.SetActive(false);
            }
            else
            {
                btnList[1].transform.FindChild("ready").gameObject.SetActive(true);
                btnList[1].transform.FindChild("New").gameObject.SetActive(true);
            }
        }
        else
        {
            btnList[1].SetActive(false);
        }
        // Resets the box to its idle animation; InitStarBoxInfo replays the StarBox animation only
        // for a full, unopened box.
        SparkExtensions.FindChild(starBox, "StarBox").GetComponent<Animator>().Play("Empty");
        // Starts the per-frame loop that scales the maps and detects when a scroll has ended.
        StartCoroutine(UpdateDragMap());
    }
    public void GetIntoMap(comesFrom state)
    {
        switch (state)
        {
            // Defaults to normal mode, switches to hard once bestLevel reaches MaxLevel, and
            // selects currentLevelIndex.
            case comesFrom.mainMenu:
                UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Normal);
                if (RalbeTia.Models.UserData.Instance.bestLevel >= StageConfig.Instance.MaxLevel)
                {
                    UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Hard);
                }
                levelSelectData.targetLevelIndex = levelSelectData.currentLevelIndex;
                // The map index starts at 0 because UpdateMapByIndex later presses the arrow
                // buttons until it matches the selected level's map, which also moves click along
                // with it.
                levelSelectData.targetMapIndex = 0;
                ShowSelectMenu(levelSelectData.targetLevelIndex);
                break;

            case comesFrom.games:
                // Restores the mode EnterLevel saved: 0 means normal and any other stored value
                // means hard.
                if (SparkSingleton<PlayerPrefsManager>.Instance.GetInt("targetMode") == 0)
                {
                    UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Normal);
                }
                else
                {
                    UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Hard);
                }
                levelSelectData.targetLevelIndex = SparkSingleton<PlayerPrefsManager>.Instance.GetInt("targetLevel");
                levelSelectData.targetMapIndex = 0;
                // With isBestLevel set, the stored level is replaced by currentLevelIndex before
                // the menu opens.
                if (!isBestLevel)
                {
                    ShowSelectMenu(levelSelectData.targetLevelIndex);
                }
                else
                {
                    levelSelectData.targetLevelIndex = levelSelectData.currentLevelIndex;
                    ShowSelectMenu(levelSelectData.currentLevelIndex);
                }
                break;
        }
    }

    /// <summary>
    /// 弹出选关Menu
    /// </summary>
    public void ShowSelectMenu(int level)
    {
        // The panel clone and the popup, story and sound calls run immediately, while building the
        // map strip and selecting the level continue asynchronously in StartInit.
        GameObject go = Resources.Load<GameObject>("Client/UI720/SetPanel").Clone();
        go.setParent(transform);
        SparkSingleton<RMDEMO_Manager>.Instance.CheckPopMenu();
        ShowStoryIfNeed();
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.adventure);
        StartCoroutine(StartInit(level));
    }

    private IEnumerator StartInit(int level)
    {
        //初始化模式选择按钮
        foreach (GameObject modeBtn in btnList)
        {
            UIEventListener listener = UIEventListener.Get(modeBtn);
            listener.onClick += OnClickModeBtn;
        }
        // 初始化宝箱
        UIEventListener boxListner = UIEventListener.Get(starBox);
        boxListner.onClick += OnClickStarBox;

        // Picks the hard button (1) in hard mode and the normal button (0) otherwise.
        int btnIndex = (UserConfig.Instance.IsHardMode() ? 1 : 0);
        float gridCellWidth = mapListGrid.GetComponent<UIGrid>().cellWidth;
        // Waits until every map prefab exists, since the positioning and UpdateMenuUI below look
        // up map and level children by name.
        yield return StartCoroutine(SetMapList());
        // Moves the content left by one cell width per map and shifts the clip offset right by the
        // same amount, so the panel shows that map. For example, level 23 is in map 2, which gives
        // x = -2 * cellWidth.
        mapScrollView.transform.localPosition = new Vector3(-gridCellWidth * (level / 10), 0, 0);
        mapScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(gridCellWidth * (level / 10), 0);
        // UpdateMenuUI selects the level item. InitMode then highlights the mode button, refreshes
        // all level items and runs UpdateMapByIndex so targetMapIndex and click match the level's
        // map.
        UpdateMenuUI(level);
        InitMode(btnList[btnIndex]);
        StartCoroutine(UpdateDragMap());
        SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
        // The weak guide is installed only when no other guide is current and the normal button is
        // the active one, on top of the bestLevel limit.
        if (SparkSingleton<GuideManager2>.Instance.CurrentGuide == null && btnIndex == 0 && RalbeTia.Models.UserData.Instance.bestLevel < 20)
        {
            //在关卡未满20前显示引导
            ShowWeakGuide();
        }
    }

    private void ShowWeakGuide()
    {
        // Non-blocking guide 2300 that points a finger at the UnLockLevel button of GatesMenu,
        // with next guide, story and route all set to -1.
        GuideEntry newGuide = new GuideEntry()
        {
            id = 2300,
            block = false,
            Finger = new FingerData() { menuName = "GatesMenu", btnName = "UnLockLevel" },
            nextGuide = -1,
            StoryId = -1,
            targetRouteId = -1,
            markLater = false
        };
        SparkSingleton<GuideManager2>.Instance.CurrentGuide = newGuide;
    }

    /// <summary>
    /// Menu界面打开初始化
    /// </summary>
    /// <param name="targetLevel"></param>
    private void UpdateMenuUI(int targetLevel)
    {
        // Splits the level into map and slot: level 23 picks child 3 of map2/levelList, and
        // clicking that item from code makes it the selection.
        Transform grid = mapListGrid.transform.FindChild("map" + targetLevel / 10).FindChild("levelList");
        grid.GetChild(targetLevel % 10).GetComponent<LevelSelectItem>().OnClickLevelItem();
        CheckArrowBtnState();
        InitMapInfo(targetLevel / 10);
        // Only slot 0 combined with isBestLevel is skipped. StarBoxEffectLevel would do nothing
        // there anyway, because its isBestLevel branch also requires a non-zero slot.
        if (targetLevel % 10 != 0 || !isBestLevel)
            StarBoxEffectLevel(targetLevel);
    }

    /// <summary>
    /// 打开选关界面，加载难度切换的星星特效，进入关卡（相应的levelItem显示）
    /// </summary>
    /// <param name="targetLevel">目标关卡</param>
    private void StarBoxEffectLevel(int targetLevel)
    {
        // With isBestLevel set, the tween plays on the level before the target, so target 14
        // animates map1 child 3. The non-zero slot check keeps target - 1 inside the same map.
        if (completeLevelTask != null && completeLevelTask.Count == 3 && isBestLevel && targetLevel % 10 != 0)
        {
            Transform grid = mapListGrid.transform.FindChild("map" + ((targetLevel - 1) / 10)).FindChild("levelList");
            StartCoroutine(grid.GetChild((targetLevel - 1) % 10).GetComponent<LevelSelectItem>().StarTweenToBox(completeLevelTask));
        }

        // Without isBestLevel, the tween plays on the target level itself.
        if (completeLevelTask != null && completeLevelTask.Count == 3 && !isBestLevel)
        {
            Transform grid = mapListGrid.transform.FindChild("map" + targetLevel / 10).FindChild("levelList");
            StartCoroutine(grid.GetChild(targetLevel % 10).GetComponent<LevelSelectItem>().StarTweenToBox(completeLevelTask));
        }
    }

    /// <summary>
    /// 更新面板
    /// </summary>
    /// <param name="_level"></param>
    public void SetLevelBaseInfo(int _level)
    {
        // Refreshes every part of the info panel for one level. The reward list compares the level
        // with currentLevelIndex to choose between all drops and the first-clear reward.
        SetModeTitle(_level);  //选关界面Title
        SetHeroRecommend(_level);
        SetLevelRewardList(_level, levelSelectData.currentLevelIndex);  //选关界面Reward
        SetModeTaskInfo(_level);
        SetGameBtnState(GetBtnState(_level)); //选关界面GameBtn
        // The star box is shown only in hard-only mode.
        starBox.SetActive(UserConfig.Instance.IsOnlyHardMode);
        SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
    }
    /// <summary>
    /// 选关界面Title
    /// </summary>
    /// <param name="_level"></param>
    private void SetModeTitle(int _level)
    {
        UILabel levelName = container.transform.FindChild("LevelInfomation/LevelName").GetComponent<UILabel>();
        UILabel levelDes = container.transform.FindChild("LevelInfomation/LevelDes").GetComponent<UILabel>();
        UILabel modeLabel = container.transform.FindChild("LevelInfomation/ModeLabel").GetComponent<UILabel>();
        UILabel modeIntro = container.transform.FindChild("LevelInfomation/ModeIntro").GetComponent<UILabel>();
        UI2DSprite modeIcon = container.transform.FindChild("LevelInfomation/ModeIcon").GetComponent<UI2DSprite>();

        // Title, description and mode label come from the stage config. The icon sprite is named
        // "mode" plus the first entry of hardMode or of mainTask, depending on the mode.
        OneStageConfig config = StageConfig.Instance.getConfig(_level);
        levelName.text = config.name;
        levelDes.text = config.des;
        modeLabel.text = StageConfig.Instance.GetModeLabel(_level, (int)levelSelectData.currentMode);
        int index = UserConfig.Instance.IsOnlyHardMode ? config.hardMode[0] : config.mainTask[0];
        modeIcon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetMapTitle("mode" + index.ToString());

        // Hard-only mode tints the name, intro and drop labels pink and titles the intro as
        // challenge tasks. Otherwise they are tinted cyan with a level information title.
        if (UserConfig.Instance.IsOnlyHardMode)
        {
            levelName.color = new Color(1, 0.38f, 0.976f, 1);
            modeIntro.color = new Color(1, 0.38f, 0.976f, 1);
            container.transform.FindChild("LevelInfomation/DropDes").GetComponent<UILabel>().color = new Color(1, 0.38f, 0.976f, 1);
            modeIntro.text = "挑战任务";
        }
        else
        {
            levelName.color = new Color(0.016f, 0.851f, 1, 1);
            modeIntro.color = new Color(0.016f, 0.851f, 1, 1);
            container.transform.FindChild("LevelInfomation/DropDes").GetComponent<UILabel>().color = new Color(0.016f, 0.851f, 1, 1);
            modeIntro.text = "关卡信息";
        }
    }

    private void SetHeroRecommend(int level)
    {
        int rec;
        // battleRecommend holds the normal-mode value at index 0 and the value for the other mode
        // at index 1.
        rec = UserConfig.Instance.IsNormalMode ? StageConfig.Instance.getConfig(level).battleRecommend[0] : StageConfig.Instance.getConfig(level).battleRecommend[1];

        UILabel label = SparkExtensions.FindChild(container, "LevelInfomation/HeroRecommend").GetComponent<UILabel>();
        // When the recommended power exceeds the player's attack, the number is wrapped in NGUI's
        // [FF0000]...[-] color tags so it shows in red.
        string _rec = rec <= SparkSingleton<UserAttrManager>.Instance.UserAttack ? rec.ToString() : "[FF0000]" + rec.ToString() + "[-]";
        label.text = "（推荐战斗力：" + _rec + ")";
    }


    /// <summary>
    /// 关卡掉落更新
    /// </summary>
    /// <param name="level"></param>
    /// <param name="reachLevel"></param>
    private void SetLevelRewardList(int level, int reachLevel)
    {
        UILabel dropLabel = container.transform.FindChild("LevelInfomation/DropDes").GetComponent<UILabel>();
        OneStageConfig config = StageConfig.Instance[level];
        List<BagItem> value = new List<BagItem>();
        // All possible drops are listed when the level is below reachLevel, or when bestLevel
        // (normal mode) or starBestLevel (hard-only mode) has reached MaxLevel. Otherwise only the
        // first-clear reward is listed.
        if (level < reachLevel || (UserConfig.Instance.IsNormalMode && RalbeTia.Models.UserData.Instance.bestLevel > StageConfig.Instance.MaxLevel - 1) || (UserConfig.Instance.IsOnlyHardMode && RalbeTia.Models.UserData.Instance.starBestLevel > StageConfig.Instance.MaxLevel - 1))
        {
            // The regular and special loot ids are each expanded into item lists and appended,
            // taking the hard or easy set according to the mode.
            var lootCountList = UserConfig.Instance.IsOnlyHardMode ? config.hardReward : config.easyReward;
            foreach (int reward in lootCountList)
            {
                value.AddRange(LootConfig.Instance.GetLootItem(reward));
            }
            lootCountList = UserConfig.Instance.IsOnlyHardMode ? config.hardSpecial : config.easySpecial;
            foreach (int reward in lootCountList)
            {
                value.AddRange(LootConfig.Instance.GetLootItem(reward));
            }
            dropLabel.text = "可能掉落";
        }
        else
        {
            // The first-clear loot id is entry 3 of mainTask or of hardMode.
            int count = UserConfig.Instance.IsNormalMode ? config.mainTask[3] : config.hardMode[3];
            value.AddRange(LootConfig.Instance.GetLootItem(count));
            dropLabel.text = "首次通关";
        }
        // Makes the grid hold exactly value.Count slots before they are filled by index below.
        RewardListAutoScaling(value.Count);
        for (int i = 0; i < value.Count; i++)
        {
            GameObject icon = rewardGrid.transform.GetChild(i).gameObject;
            // Each reused slot hides its first child and clears the previous icon before the new
            // item's icon prefab is put under its icon node.
            icon.transform.GetChild(0).gameObject.SetActive(false);
            Transform iconImage = SparkExtensions.FindChild(icon, "icon").transform;
            iconImage.DestroyAllChildren();
            GameObject iiPrefab = ItemConfig.Instance.GetItemIconPrefab(value[i].id.ToString());
            iiPrefab.setParent(iconImage);
            iconImage.GetComponent<UIShowItemInfo>().itemID = value[i].id;

            icon.setParent(rewardGrid.transform);
        }
        // Lays the filled grid out immediately rather than waiting for the next update.
        rewardGrid.GetComponent<UIGrid>().Reposition();
    }
    /// <summary>
    /// 关卡掉落自动调整行列
    /// </summary>
    /// <param name="count"></param>
    private void RewardListAutoScaling(int count)
    {
        //先将临时容器中的items放回奖励列表
        foreach (Transform child in tempContainer.GetComponent<UIGrid>().GetChildList())
        {
            child.SetParent(rewardGrid.transform);
        }
        //按数量补充或移出子节点
        int countDiff = count - rewardGrid.transform.childCount;
        // Example: with 2 slots in the grid and 3 pooled, the grid holds 5 after the return. For 4
        // rewards, one slot then goes back to the pool; for 7 rewards, two new prefab clones are
        // added.
        if (countDiff > 0)
        {
            for (int i = 0; i < countDiff; i++)
            {
                GameObject rewardObj = rewardPrefab.Clone();
                rewardObj.setParent(rewardGrid.transform);
            }
        }
        else if (countDiff < 0)
        {
            for (int i = 0; i < Mathf.Abs(countDiff); i++)
            {
                // Always moves the grid's first child, so surplus slots are taken from the front.
                rewardGrid.transform.GetChild(0).SetParent(tempContainer.transform);
            }
        }
        // repositionNow makes NGUI lay the grid out again on its next update.
        rewardGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    private void SetModeTaskInfo(int _level)
    {
        GameObject starTaskObj = SparkExtensions.FindChild(container, "LevelInfomation/StarTask").gameObject;
        GameObject LevelDesObj = container.transform.FindChild("LevelInfomation/LevelDes").gameObject;
        // Hard-only mode swaps the level description for the three task rows. Task i of the stage
        // config goes to uiShowTaskInfo[i], with its completion state taken from the saved level
        // data.
        if (UserConfig.Instance.IsOnlyHardMode)
        {
            LevelDesObj.SetActive(false);
            starTaskObj.SetActive(true);
            int objCount = starTaskObj.transform.childCount;
            LevelData levelData = UserData.Instance.GetLevelData(_level);
            OneStageConfig levelConfig = StageConfig.Instance.getConfig(_level);
            //没有关卡数据时视为任务均未完成
            if (levelData == null)
                levelData = new LevelData() { task0 = false, task1 = false, task2 = false };
            uiShowTaskInfo[0].ShowTask(levelConfig.task0, levelData.task0);
            uiShowTaskInfo[1].ShowTask(levelConfig.task1, levelData.task1);
            uiShowTaskInfo[2].ShowTask(levelConfig.task2, levelData.task2);

            // Completed tasks are tinted gold and open ones grey.
            ChangeLabelColor(uiShowTaskInfo[0], levelData.task0);
            ChangeLabelColor(uiShowTaskInfo[1], levelData.task1);
            ChangeLabelColor(uiShowTaskInfo[2], levelData.task2);
        }
        else
        {
            LevelDesObj.SetActive(true);
            starTaskObj.SetActive(false);
        }
    }

    /// <summary>
    /// 修改任务完成情况的label颜色
    /// </summary>
    /// <param name="label"></param>
    /// <param name="iscomplete"></param>
    private void ChangeLabelColor(UIShowTaskInfo label, bool iscomplete)
    {
        if (iscomplete)
        {
            label.transform.FindChild("txtDescribe2").GetComponent<UILabel>().color = new Color(1f, 0.894f, 0.302f);
            label.transform.FindChild("title").GetComponent<UILabel>().color = new Color(1f, 0.894f, 0.302f);
        }
        else
        {
            label.transform.FindChild("txtDescribe2").GetComponent<UILabel>().color = new Color(0.757f, 0.757f, 0.757f);
            label.transform.FindChild("title").GetComponent<UILabel>().color = new Color(0.757f, 0.757f, 0.757f);
        }
    }
    /// <summary>
    /// 选关界面GameBtn
    /// </summary>
    private void SetGameBtnState(buttonState btnState)
    {
        // Exactly one of startBtn and unlockBtn is visible. On the unlock button, tips2 explains
        // needSimpleLevel and tips3 explains needPastLevel.
        startBtn.SetActive(btnState == buttonState.startGame);
        unlockBtn.SetActive(!(btnState == buttonState.startGame));
        unlockBtn.transform.FindChild("tips2").gameObject.SetActive(btnState == buttonState.needSimpleLevel);
        unlockBtn.transform.FindChild("tips3").gameObject.SetActive(btnState == buttonState.needPastLevel);
    }
    private buttonState GetBtnState(int levelIndex)
    {
        // Normal mode only compares the level with currentLevelIndex.
        if (UserConfig.Instance.IsNormalMode)
        {
            if (levelSelectData.currentLevelIndex >= levelIndex)
            {
                return buttonState.startGame;
            }
            return buttonState.needPastLevel;
        }
        int preMapIndex = -1;
        // preMapIndex is the last map whose hard levels are open: bestLevel / 10 - 1, or the last
        // map once bestLevel reaches MaxLevel. For example, bestLevel 23 gives 1, so level 25
        // returns needSimpleLevel; bestLevel 7 gives -1, and every hard level returns
        // needSimpleLevel.
        if (RalbeTia.Models.UserData.Instance.bestLevel >= StageConfig.Instance.MaxLevel)
        {
            preMapIndex = StageConfig.Instance.levelCounts.Count - 1;
        }
        else
        {
            preMapIndex = RalbeTia.Models.UserData.Instance.bestLevel / 10 - 1;
        }
        if (preMapIndex == -1 || levelIndex / 10 > preMapIndex)
        {
            return buttonState.needSimpleLevel;
        }
        // Inside an open map, levels past currentLevelIndex still need the previous level.
        if (levelIndex > levelSelectData.currentLevelIndex)
        {
            return buttonState.needPastLevel;
        }
        return buttonState.startGame;
    }

    private void InitStarBoxInfo(int mapIndex)
    {
        // A map's box is full at 15 stars, and the label shows the count out of 15.
        int starCount = levelSelectData.GetCurrentMapStarCount(mapIndex);
        UILabel starNum = SparkExtensions.FindChild(starBox, "starNum").GetComponent<UILabel>();
        starNum.text = starCount + "/" + 15;
        // A full, unopened box shows the closed sprite with the StarBox animation, unless
        // isBestLevel is set. A full, opened box shows the opened sprite. Every other case,
        // including a full box while isBestLevel is set, shows the closed sprite idle.
        if (starCount == 15 && !UserData.Instance.OpenedTreasureBoxes.Contains(mapIndex) && !LevelSelectMenuLogic.isBestLevel)
        {
            SparkExtensions.FindChild(starBox, "StarBox").GetComponent<UI2DSprite>().sprite2D = this.treasureBoxUnopened;
            SparkExtensions.FindChild(starBox, "StarBox").GetComponent<Animator>().enabled = true;
            SparkExtensions.FindChild(starBox, "StarBox").GetComponent<Animator>().Play("StarBox");
        }
        else if (starCount == 15 && UserData.Instance.OpenedTreasureBoxes.Contains(mapIndex))
        {
            SparkExtensions.FindChild(starBox, "StarBox").GetComponent<UI2DSprite>().sprite2D = this.treasureBoxOpened;
            SparkExtensions.FindChild(starBox, "StarBox").GetComponent<Animator>().Play("Empty");
        }
        else
        {
            SparkExtensions.FindChild(starBox, "StarBox").GetComponent<UI2DSprite>().sprite2D = this.treasureBoxUnopened;
            SparkExtensions.FindChild(starBox, "StarBox").GetComponent<Animator>().Play("Empty");
        }
    }

    private void EnterLevelTips(buttonState btnState, int level)
    {
        // Locked states return without any message or request.
        if (btnState == buttonState.needPastLevel || btnState == buttonState.needSimpleLevel)
        {
            return;
        }
        int rec;
        rec = UserConfig.Instance.IsNormalMode ? StageConfig.Instance.getConfig(level).battleRecommend[0] : StageConfig.Instance.getConfig(level).battleRecommend[1];
        // If the recommendation exceeds the player's attack, RecommandMenu receives EnterLevel as
        // its callback instead of entering directly. The stamina check below runs only when the
        // recommendation is met.
        if (rec > SparkSingleton<UserAttrManager>.Instance.UserAttack)
        {
            var menu = SparkSingleton<UIManager>.Instance.popMenu<RecommandMenu>("RecommandMenu");
            menu.Init(EnterLevel);
        }
        else
        {
            // An hp value below 1 blocks entry with a float-bar message.
            if (RalbeTia.Models.UserData.Instance.hp < 1)
            {
                SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
            }
            else
            {
                EnterLevel();
            }
        }
    }

    private void EnterLevel()
    {
        //把状态传进去，是否为困难模式
        int level = levelSelectData.targetLevelIndex;
        // Sends the map index and slot (level 23 becomes map 2, slot 3) together with the
        // hard-only flag; the delegate runs when the request returns.
        StartCoroutine(SparkSingleton<URRestClient>.Instance.enterLevel(level / 10, level % 10, UserConfig.Instance.IsOnlyHardMode, delegate(bool reqCompleted, RalbeTia.Models.LevelStartResult result)
        {
            if (result.Success)
            {
                RalbeTia.Models.UserData.Instance.hp = result.Stamia;
                // Keeps the returned stamina and level token, then saves targetLevel and
                // targetMode, which GetIntoMap reads back in its games case.
                ClientBattleManager.LevelToken = result.Token;
                SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetLevel", levelSelectData.targetLevelIndex);
                SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetMode", (int)levelSelectData.currentMode);
                LoadScene();
                unpopMe();
            }
            else
            {
                // On failure the server's message is shown and the menu stays open.
                SparkSingleton<UIManager>.Instance.FloatBar(result.Message);
                return;
            }
        }));
    }
    private void LoadScene()
    {
        // Marks the coming battle as PVE, tears down the main menu UI and all popups, then pops
        // the loading menu.
        SparkSingleton<ClientBattleManager>.Instance.IsPVE = true;
        int level = levelSelectData.targetLevelIndex;
        URExtensions.UnloadMainMenuUI(SparkSingleton<UIManager>.Instance);
        SparkSingleton<UIManager>.Instance.unpopAll();
        // Random.Range with int bounds returns 0 to 99, so values below 50 pick the text tip and
        // the rest pick the image tip, an even split.
        int value = UnityEngine.Random.Range(0, 100);
        LoadingSceneMenuLogic loadingMenu = SparkSingleton<UIManager>.Instance.popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu");
        // Scene names follow Map_<map>_<slot>, so level 23 loads Map_2_3.
        loadingMenu.sceneName = "Map_" + level / 10 + "_" + level % 10;
        loadingMenu.level = RalbeTia.Models.UserData.Instance.bestLevel;
        if (value < 50)
        {
            loadingMenu.isShowCenterTextTip = true;
        }
        else
        {
            loadingMenu.isShowImgTipMenu = true;
        }
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTail();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpHero();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpPet();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpProp();
        unpopMe();
        SparkSingleton<UIManager>.Instance.unpopMenu("GatesMenu");
        SparkSingleton<UIManager>.Instance.unpopMenu("MainMenu");
        reloadUISceneWhenUnpop = false;
    }

    public void OnClickStarBox(GameObject starItem)
    {
        List<List<BagItem>> starBoxReward = levelSelectData.starBoxReward;
        var currentMap = levelSelectData.targetMapIndex;
        // The box belongs to targetMapIndex, and starBoxReward is indexed by map. An opened box
        // only shows a notice. Otherwise the reward bar shows that map's rewards with a flag that
        // is true at 15 or more stars, and calls callBackStarBoxBeGray when taken.
        if (UserData.Instance.OpenedTreasureBoxes.Contains(currentMap))
        {
            //若宝箱已领取，提示"宝箱已领取"
            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "宝箱已领取", null);
        }
        else
        {
            //若宝箱未领取，弹出领取宝箱界面
            CommonTakeRewardLoigc loigic = SparkSingleton<UIManager>.Instance.popMenu<CommonTakeRewardLoigc>("CommonRewardBar");
            Debug.Log("currentMap" + currentMap);
            loigic.setValue(starBoxReward[currentMap], levelSelectData.GetCurrentMapStarCount(currentMap) >= 15);
            loigic.callBackTakeReward = callBackStarBoxBeGray;
        }
    }

    public void callBackStarBoxBeGray()
    {
        // The map index is read before the request, so the result is recorded against the map
        // targeted when the reward was taken, even if the strip scrolls meanwhile.
        var currentMap = levelSelectData.targetMapIndex;
        StartCoroutine(SparkSingleton<URRestClient>.Instance.openStarTreasureBox(currentMap, delegate(RalbeTia.Models.RewardResult result)
        {
            if (result.Success)
            {
                List<BagItem> CommonRewards = result.Rewards;
                TrophiesMenuLogic TrophiesLogic = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu");
                // Shows the rewards, then applies the server's currency, stamina and special item
                // values to the user data.
                TrophiesLogic.setTrophies(CommonRewards, result.Equips, 0);
                RalbeTia.Models.UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                RalbeTia.Models.UserData.Instance.processSpecialItems(CommonRewards, result.Equips);
                // The opened-box list is created on first use. This map is then added, so
                // InitStarBoxInfo and OnClickStarBox treat its box as opened.
                if (UserData.Instance.OpenedTreasureBoxes == null)
                {
                    UserData.Instance.OpenedTreasureBoxes = new List<int>();
                }
                UserData.Instance.OpenedTreasureBoxes.Add(currentMap);
                SparkExtensions.FindChild(starBox, "StarBox").GetComponent<Animator>().Play("Empty");
                SparkExtensions.FindChild(starBox, "StarBox").GetComponent<UI2DSprite>().sprite2D = this.treasureBoxOpened;
            }
            else
            {
                popCommonMenu(result.Message, null);
            }
        }));
    }

    private void ShowStoryIfNeed()
    {
        if (UserConfig.Instance.IsNormalMode)
        {
            // Only normal mode shows a story. The lookup is clamped to MaxLevel - 1, so a
            // bestLevel at or past the end still maps to an existing stage, and story id 0 shows
            // nothing.
            int level = RalbeTia.Models.UserData.Instance.bestLevel < StageConfig.Instance.MaxLevel ? UserData.Instance.bestLevel : StageConfig.Instance.MaxLevel - 1;
            int storyID = StageConfig.Instance.getConfig(level).mapStory;
            if (storyID != 0)
                StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryDialog(storyID));
        }
    }

    private IEnumerator SetMapList()
    {
        // Creates one map prefab for each entry of StageNameConfig and fills its level items.
        int mapCount = StageNameConfig.Instance.Count;
        for (int i = 0; i < mapCount; i++)
        {
            GameObject map = InstantiateMap(i);
            InitLevelInfo(i, map);
        }
        mapListGrid.GetComponent<UIGrid>().repositionNow = true;
        // Yields one frame so the grid can apply repositionNow before StartInit positions the
        // scroll view.
        yield return null;
    }

    private GameObject InstantiateMap(int i)
    {
        // Prefabs are loaded as map0, map1 and so on, and each clone is renamed to map plus its
        // index, because every lookup uses that exact name.
        GameObject map = Resources.Load<GameObject>("Client/UI720/Maps/map" + i).Clone();
        UnlockDisplayEvent unlockEvent = SparkExtensions.FindChild(map, "unlock").GetComponent<UnlockDisplayEvent>();
        map.name = "map" + i;
        map.setParent(mapListGrid.transform);
        UIEventListener listener = UIEventListener.Get(map);
        // Press drives the drag detection for swiping between maps.
        listener.onPress += Press;
        return map;
    }

    private void InitMapInfo(int mapIndex)
    {
        UI2DSprite mapName = SparkExtensions.FindChild(container, "MapName").GetComponent<UI2DSprite>();
        // Map titles are numbered from 1, so map 0 uses Title1. The star box is refreshed for
        // levelSelectData.targetMapIndex, not for the mapIndex argument.
        OneStageInfo stageInfo = StageNameConfig.Instance.get(mapIndex);
        mapName.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetMapTitle("Title" + (mapIndex + 1).ToString());
        InitStarBoxInfo(levelSelectData.targetMapIndex);
    }

    private void CheckArrowBtnState()
    {
        int mapIndex = levelSelectData.targetMapIndex;
        int mapCount = StageNameConfig.Instance.Count;
        // The left arrow hides on the first map and the right arrow on the last one.
        arrowBtnList[0].SetActive(!(mapIndex == 0));
        arrowBtnList[1].SetActive(!(mapIndex == mapCount - 1));
    }

    private void InitLevelInfo(int m, GameObject map)
    {
        // Level items get global numbers m * 10 + i, so map 2 with 5 levels shows 20 to 24.
        // levelList must have at least levelCounts[m] children.
        int levelCount = StageConfig.Instance.levelCounts[m];
        Transform levelList = map.transform.FindChild("levelList");
        for (int i = 0; i < levelCount; i++)
        {
            levelList.transform.GetChild(i).GetComponent<LevelSelectItem>().ShowLevelItem(m * 10 + i);
        }
    }

    public override void OnClick(GameObject btn)
    {
        // LeftArrow scrolls toward lower map indices with StartScroll(1), and RightArrow toward
        // higher ones with StartScroll(0). Both are ignored at the ends of the strip.
        base.OnClick(btn);
        int mapCount = StageNameConfig.Instance.Count;
        int targetLevel = levelSelectData.targetLevelIndex;
        switch (btn.name)
        {
            case "UnLockLevel":
                EnterLevelTips(GetBtnState(targetLevel), targetLevel);
                break;

            case "LeftArrow":
                if (levelSelectData.targetMapIndex == 0)
                {
                    return;
                }
                StartScroll(1);
                SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
                break;

            case "RightArrow":
                if (levelSelectData.targetMapIndex == mapCount - 1)
                {
                    return;
                }
                StartScroll(0);
                SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
                break;
        }
    }

    public void Press(GameObject btn, bool state)
    {
        if (state)
        {
            // On press, records where the scroll view started and begins fading the HUD by drag
            // distance. The coroutines are started by name so the StopCoroutine calls with the
            // same name can end them.
            levelSelectData.startSVPos = mapScrollView.transform.localPosition;
            StartCoroutine("HideHUD");
            StopCoroutine("DisHUD");
        }
        else
        {
            StopCoroutine("HideHUD");
            StartCoroutine("DisHUD");
            // On release, the HUD fades back in and the drag direction decides whether to scroll
            // to a neighbouring map.
            CaculDragDirection(btn, levelSelectData.startSVPos);
        }
    }
    private void InitMode(GameObject _modeTypebtn)
    {
        // Does the same highlighting as OnClickModeBtn but keeps the current mode and target
        // level; only a button named simple counts as normal.
        int modeTypeIndex = (_modeTypebtn.name == "simple" ? 0 : 1);
        int othermodeIndex = modeTypeIndex == 1 ? 0 : 1;
        btnList[modeTypeIndex].GetComponent<TweenScale>().PlayForward();
        btnList[modeTypeIndex].FindDescendant("Select").SetActive(true);
        btnList[othermodeIndex].GetComponent<TweenScale>().PlayReverse();
        btnList[othermodeIndex].FindDescendant("Select").SetActive(false);
        // Re-runs ShowLevelItem on every map, then reselects the target level and moves the strip
        // to its map.
        for (int i = 0; i < mapListGrid.transform.childCount; i++)
        {
            InitLevelInfo(i, mapListGrid.transform.FindChild("map" + i).gameObject);
        }
        UpdateMenuUI(levelSelectData.targetLevelIndex);
        UpdateMapByIndex();
        ArrowChange();
    }

    public void OnClickModeBtn(GameObject _modeTypebtn)
    {

        int modeTypeIndex = (_modeTypebtn.name == "simple" ? 0 : 1);
        int othermodeIndex = modeTypeIndex == 1 ? 0 : 1;
        btnList[modeTypeIndex].GetComponent<TweenScale>().PlayForward();
        btnList[modeTypeIndex].FindDescendant("Select").SetActive(true);
        btnList[othermodeIndex].GetComponent<TweenScale>().PlayReverse();
        btnList[othermodeIndex].FindDescendant("Select").SetActive(false);
        // The mode is written to UserConfig before the items and info panel are refreshed, and
        // persisted with localSave afterwards.
        UserConfig.Instance.SetPVEMode((UserConfig.GameMode)(modeTypeIndex == 0 ? UserConfig.GameMode.Normal : UserConfig.GameMode.Hard));
        // 切换模式时跳转到可进入的关卡
        levelSelectData.targetLevelIndex = levelSelectData.currentLevelIndex;
        for (int i = 0; i < mapListGrid.transform.childCount; i++)
        {
            InitLevelInfo(i, mapListGrid.transform.FindChild("map" + i).gameObject);
        }
        UpdateMenuUI(levelSelectData.targetLevelIndex);
        UserConfig.Instance.localSave();
        UpdateMapByIndex();
        // Switching to hard triggers guide 2160 once bestLevel is at least 5. The hard button's
        // markers are hidden, and when hard mode is unlocked, feature 1301 is stored as shown so
        // OnEnable keeps them hidden.
        if (modeTypeIndex == 1 && RalbeTia.Models.UserData.Instance.bestLevel >= 5)
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(2160);
        }
        if (modeTypeIndex == 1)
        {
            btnList[1].transform.FindChild("ready").gameObject.SetActive(false);
            btnList[1].transform.FindChild("New").gameObject.SetActive(false);
            if (UnlockDisplayEvent.isDifficultMeet)
            {
                NewFunConfig.Instance["1301"].IsShowed = true;
                NewFunConfig.Instance.LocalSave();
            }
        }
        ArrowChange();
    }

    private void ArrowChange()
    {
        // Hard-only mode uses hardArrow with the left arrow rotated 180 degrees, while normal mode
        // uses normalArrow with the right arrow rotated. The UIButton normal sprite is set too, so
        // the button keeps the sprite in its normal state.
        if (UserConfig.Instance.IsOnlyHardMode)
        {
            arrowBtnList[0].transform.localRotation = Quaternion.Euler(0, 0, -180);
            arrowBtnList[1].transform.localRotation = Quaternion.Euler(0, 0, 0);
            arrowBtnList[0].GetComponent<UI2DSprite>().sprite2D = hardArrow;
            arrowBtnList[1].GetComponent<UI2DSprite>().sprite2D = hardArrow;
            arrowBtnList[0].GetComponent<UIButton>().normalSprite2D = hardArrow;
            arrowBtnList[1].GetComponent<UIButton>().normalSprite2D = hardArrow;
        }
        else
        {
            arrowBtnList[0].transform.localRotation = Quaternion.Euler(0, 0, 0);
            arrowBtnList[1].transform.localRotation = Quaternion.Euler(0, 0, -180);
            arrowBtnList[0].GetComponent<UI2DSprite>().sprite2D = normalArrow;
            arrowBtnList[1].GetComponent<UI2DSprite>().sprite2D = normalArrow;
            arrowBtnList[0].GetComponent<UIButton>().normalSprite2D = normalArrow;
            arrowBtnList[1].GetComponent<UIButton>().normalSprite2D = normalArrow;
        }
    }
    private void CaculDragDirection(GameObject currentObj, Vector3 startSVPos)
    {
        // Acts only when UICenterOnChild's centered object is not the pressed map. A positive x
        // change goes to the lower map index and a negative one to the higher; no movement does
        // nothing.
        if (mapListGrid.GetComponent<UICenterOnChild>().centeredObject != currentObj)
        {
            if (mapScrollView.transform.localPosition.x - startSVPos.x > 0f)
            {
                StartScroll(1);
            }
            else if (mapScrollView.transform.localPosition.x - startSVPos.x < 0f)
            {
                StartScroll(0);
            }
        }
    }
    private void StartScroll(int _direction)
    {
        // Colliders are disabled first so no map can be pressed mid-scroll. SpringPanel then eases
        // the scroll view toward the computed target with strength 8.
        IsMoving();
        mapScrollView.GetComponent<SpringPanel>().enabled = true;
        mapScrollView.GetComponent<SpringPanel>().strength = 8;
        mapScrollView.GetComponent<SpringPanel>().target = CaculMapSrollPos(_direction);
    }
    private Vector3 CaculMapSrollPos(int _direction)
    {
        Vector3 target;
        if (_direction == 0)
        {
            // Direction 0 decrements click and aims one cell further left. With cellWidth 1000 and
            // click 0, the target becomes x = -1000 and CheckMapIndex raises the map index.
            // Direction 1 does the reverse.
            click--;
            float xpos = click * mapListGrid.GetComponent<UIGrid>().cellWidth;
            CheckMapIndex(0);
            target = new Vector3(xpos, 0, 0);
            return target;
        }
        click++;
        float xpos2 = click * mapListGrid.GetComponent<UIGrid>().cellWidth;
        CheckMapIndex(1);
        target = new Vector3(xpos2, 0, 0);
        return target;
    }
    private IEnumerator HideHUD()
    {
        while (true)
        {
            // Alpha falls linearly with drag distance: 30 units gives 0.7, and 100 or more gives
            // 0. The loop runs until Press stops it.
            float offset = Mathf.Abs(mapScrollView.transform.localPosition.x - levelSelectData.startSVPos.x);
            float per = 100;
            float dis = (per - offset) / per;
            HUD.alpha = Mathf.Clamp(dis, 0, 1);
            yield return null;
        }
    }
    private IEnumerator DisHUD()
    {
        // Adds deltaTime to the alpha each frame for one second, about one full unit over the run.
        float startTime = Time.time;
        while (Time.time - startTime < 1)
        {
            HUD.alpha += 1 * Time.deltaTime;
            yield return null;
        }
    }

    private void CheckMapIndex(int _direction)
    {
        // Direction 0 advances the map only while the index is below 3, and direction 1 steps back
        // only while it is above 0. Outside UpdateMapByIndex, the target level is then moved onto
        // the new map.
        if (_direction == 0 && levelSelectData.targetMapIndex < 3)
        {
            levelSelectData.targetMapIndex++;
            if (!isStartChangeMap)
                OnChangeMapTargetLevel();
        }
        else if (_direction == 1 && levelSelectData.targetMapIndex > 0)
        {
            levelSelectData.targetMapIndex--;
            if (!isStartChangeMap)
                OnChangeMapTargetLevel();
        }
        // Arrows, title and star box are refreshed even when the index did not change.
        var _mapIndex = levelSelectData.targetMapIndex;
        CheckArrowBtnState();
        InitMapInfo(_mapIndex);
    }

    private IEnumerator UpdateDragMap()
    {
        while (true)
        {
            for (int i = 0; i < mapListGrid.transform.childCount; i++)
            {
                float svPos = mapScrollView.transform.localPosition.x;
                if (isNeedEffect)
                {
                    // Maps shrink and fade with distance: map i is centered at svPos = -i *
                    // cellWidth, where offset is 1. With cellWidth 1000, map 2 at svPos -1500
                    // gives 1 - 500/2000 = 0.75, so scale clamps to 0.8 and alpha is 0.75. Map 0
                    // divides by cellWidth, and the other maps divide by their own m.
                    float m = i * mapListGrid.GetComponent<UIGrid>().cellWidth;
                    float offset = 0f;
                    if (i == 0)
                    {
                        offset = 1 - Mathf.Abs(svPos) / mapListGrid.GetComponent<UIGrid>().cellWidth;
                    }
                    else
                    {
                        offset = 1 - Mathf.Abs(svPos + m) / m;
                    }
                    float tar = Mathf.Clamp(offset, 0.8f, 1);
                    // An offset of exactly 0.5 is mapped to alpha 0.
                    float alphaOffset = offset == 0.5f ? 0f : offset;
                    Transform item = mapListGrid.transform.FindChild("map" + i);
                    item.transform.localScale = new Vector3(tar, tar, tar);
                    item.GetComponent<UI2DSprite>().alpha = alphaOffset;
                }
                // While scrolling, the move ends on the target map once the whole-number gap
                // between |click * cellWidth| and |svPos| is 0, meaning less than one unit.
                if (isMoving && levelSelectData.targetMapIndex == i)
                {
                    float absForecastPos = Mathf.Abs(click * mapListGrid.GetComponent<UIGrid>().cellWidth);
                    float absSvPos = Mathf.Abs(svPos);
                    if ((int)Mathf.Abs(absForecastPos - absSvPos) == 0)
                    {
                        MoveEndEvent();

                    }
                }
            }
            yield return null;
        }
    }

    private void IsMoving()
    {
        // Every map collider is switched off here. MoveEndEvent later re-enables only the target
        // map's collider, so only that map takes presses.
        isMoving = true;
        for (int i = 0; i < mapListGrid.transform.childCount; i++)
        {
            mapListGrid.transform.FindChild("map" + i).GetComponent<BoxCollider>().enabled = false;
        }
    }

    private void MoveEndEvent()
    {
        mapListGrid.transform.FindChild("map" + levelSelectData.targetMapIndex).GetComponent<BoxCollider>().enabled = true;
        isMoving = false;
    }

    private void UpdateMapByIndex()
    {
        // Brings targetMapIndex to the selected level's map by pressing the arrow buttons one step
        // at a time, which also moves click and the spring target. For example, level 23 with map
        // index 0 takes two right-arrow presses. isStartChangeMap stays true meanwhile, so
        // CheckMapIndex leaves targetLevelIndex alone.
        isStartChangeMap = true;
        var currentMapIndex = levelSelectData.targetLevelIndex / 10;
        if (currentMapIndex < levelSelectData.targetMapIndex)
        {
            while (currentMapIndex < levelSelectData.targetMapIndex)
            {
                OnClick(arrowBtnList[0]);
            }
        }
        if (currentMapIndex > levelSelectData.targetMapIndex)
        {
            while (currentMapIndex > levelSelectData.targetMapIndex)
            {
                OnClick(arrowBtnList[1]);
            }
        }
        isStartChangeMap = false;
    }

    public void OnChangeMapTargetLevel()
    {
        // Clamps currentLevelIndex into the map's slots 0 to 4. With currentLevelIndex 7, map 0
        // selects 4 and map 1 selects 10; with 12, map 1 selects 12.
        if (levelSelectData.currentLevelIndex > levelSelectData.targetMapIndex * 10 + 4)
        {
            levelSelectData.targetLevelIndex = levelSelectData.targetMapIndex * 10 + 4;
        }
        else if (levelSelectData.currentLevelIndex < levelSelectData.targetMapIndex * 10)
        {
            levelSelectData.targetLevelIndex = levelSelectData.targetMapIndex * 10;
        }
        else
        {
            levelSelectData.targetLevelIndex = levelSelectData.currentLevelIndex;
        }
        // The chosen item is clicked from code so the selection and info panel follow the new map.
        GameObject currentItem = SparkExtensions.FindChild(mapListGrid, "map" + levelSelectData.targetMapIndex + "/levelList").transform.GetChild(levelSelectData.targetLevelIndex % 10).gameObject;
        currentItem.GetComponent<LevelSelectItem>().OnClickLevelItem();
    }
    private void OnDestroy()
    {
        // Persists the user config, including any mode switch, when the menu is destroyed.
        UserConfig.Instance.localSave();
    }
}
