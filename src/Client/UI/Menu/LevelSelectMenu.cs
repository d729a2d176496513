/*
 * Drives a map-and-level selection screen: a horizontal row of map prefabs, each holding level
 * items, plus a simple/hard mode toggle, a per-map star box, a level detail panel and an enter
 * button that asks the server to start the level. onStart runs StartInit, which builds the maps
 * (SetMapList), paints every level item (InitLevelInfo), applies the saved mode and then lets
 * AutoSelect scroll to and select a target level. Levels are numbered map*10+index, while
 * _levelList is read as map*5+index, which holds only while every map has five level items.
 * Selecting a level fills the detail panel through SetLevelBaseInfo, which leaves tipsIndex and
 * _heroRecommend for EnterLevelInfoMen to check before entering. Map changes by arrow or by drag
 * both go through CheckMapIndex, which keeps currentMap, click and the selection in step, while
 * UpdateDragMap scales and fades maps every frame and re-enables input once the SpringPanel
 * reaches its target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using UnityEngine;
using UnityEngine.UI;
using RalbeTia;
using RalbeTia.Models;

public class LevelSelectMenu : URMenuBase
{
    private UI2DSprite gameModeIcon;
    private UILabel gameModeLabel;
    private UILabel levelName;
    private UILabel levelDes;
    private GameObject starBox;
    private GameObject starTaskObj;
    private GameObject tipsObj;
    private GameObject mapItemPrefarb;
    private GameObject levelItemPrefarb;
    private GameObject rewardPrefarb;
    private UI2DSprite mapName;
    private UILabel heroRecommend;
    private UILabel mapDescrip;
    private List<GameObject> map;
    private UILabel dropDes;
    private UIScrollTargetPos mapScroll;
    private UIScrollTargetPos levelScroll;

    public UIGrid mapListGrid;
    public UIGrid rewardGrid;
    public List<GameObject> btnList;
    public UIShowTaskInfo[] uiShowTaskInfo;
    public GameObject lockTips;
    public GameObject tips2;
    public GameObject tips3;
    public GameObject startButton;
    public GameObject unlockButton;
    List<GameObject> mapList;
    List<GameObject> _levelList;
    Dictionary<int, GameObject> _levelDict;
    /// <summary>
    /// Level number of the current selection as map*10+index, or -1 when nothing has been chosen
    /// yet; StartInit only picks a default when it is still -1.
    /// </summary>
    public int lastSelectLevel = -1;
    /// <summary>
    /// One entry per map, in map order, filled once by GetStarBoxReward; an entry is null when that
    /// map's box was already opened.
    /// </summary>
    List<List<BagItem>> starBoxReward = new List<List<BagItem>>();
    List<GameObject> starBoxList;
    /// <summary>
    /// Sum of task stars over the five levels of the current map, from 0 to 15; OnClickStarBox
    /// passes whether it has reached 15.
    /// </summary>
    int starCount = 0;

    public bool isNeedEffect = true;

    bool isDrag = true;
    [HideInInspector]
    public bool isAutoSelect = false;
    public bool isPopFromGameFinish = false;
    /// <summary>
    /// When false, the next OnClickModeBtn call skips selecting a level item, because AutoSelect
    /// makes that selection itself; OnClickModeBtn sets it back to true after its check.
    /// </summary>
    bool isNotAuto = true;
    
    /// <summary>
    /// Values double as indexes into btnList and as the value stored in currentMode.
    /// </summary>
    public enum modeType
    {
        simpleMode = 0,
        hardMod = 1,
    }

    public SpringPanel sv;
    public UIWidget HUD;
    public List<GameObject> ArrowBtn;

    /// <summary>
    /// Map item that received the last press; CaculDragDirection compares it with the centered map
    /// to tell whether a drag changed maps.
    /// </summary>
    private GameObject CurrentObj;
    /// <summary>
    /// SpringPanel x position at press time, used by HideHUD for fading and by CaculDragDirection
    /// for the drag direction.
    /// </summary>
    private float startSVPos;
    /// <summary>
    /// True while an arrow-started scroll is in flight; UpdateDragMap watches it to detect arrival.
    /// </summary>
    private bool isMoving = false;
    private int currentMap = 0;
    /// <summary>
    /// Scroll x the SpringPanel is heading to, set by CaculMapSrollPos; arrival is checked against
    /// it.
    /// </summary>
    private float forecastPos;
    private bool canEnterGame = false;
    /// <summary>
    /// Signed count of map steps; moving to the next map decrements it, so the scroll target is
    /// click*cellWidth (0, -cellWidth, -2*cellWidth, ...).
    /// </summary>
    private int click = 0;
    public UIGrid tempScal;
    /// <summary>
    /// Stays -1 until StartInit sets it, so the first OnClickModeBtn never returns early on the
    /// equality check.
    /// </summary>
    private int currentMode = -1;
    private int lastMapIndex = -1;
    private int lastLevelIndex = -1;
    List<int> tempMode = new List<int>();
    private int _heroRecommend;
    /// <summary>
    /// Set by SetGameBtnState: 0 lets the level be entered, 2 means the hard map is not yet open, 3
    /// means the previous level has to be passed first.
    /// </summary>
    private int tipsIndex;

    /// <summary>
    /// Maps param to a state code: param 0 gives 6 in hard mode and 5 otherwise; any other param
    /// gives 0 in hard mode, 1 when the selection is off map 0, 4 when lastLevelIndex equals
    /// param-1, and 2 otherwise.
    /// </summary>
    public override int getMenuState(int param)
    {
        if (param == 0)
        {
            if (currentMode == (int)modeType.hardMod)
                return 6;
            return 5;
        }

        if (currentMode == (int)modeType.hardMod)
        {
            return 0;
        }

        if (lastMapIndex != 0)
        {
            return 1;
        }
        if (lastLevelIndex == param - 1)
            return 4;
        return 2;
    }

    public override void onStart()
    {
        // The settings panel is cloned from Resources and parented under this menu before
        // FindObject looks up the rest of the children.
        GameObject obj = Resources.Load<GameObject>("Client/UI720/SetPanel").Clone();
        obj.setParent(transform);
        FindObject();
        SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckPopMenu();

        ShowStoryIfNeed();
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.adventure);
        // Setup continues as a coroutine because SetMapList yields a frame for the grid layout
        // before the level items are read.
        StartCoroutine(StartInit());
    }

    /// <summary>
    /// Caches child widgets by hierarchy path; each lookup expects that path to exist in the menu
    /// prefab.
    /// </summary>
    void FindObject()
    {
        starBox = cachedGameObject.FindChild("Container/LevelInfomation/StarBox");
        rewardPrefarb = cachedGameObject.FindChild("rewardPrefarb");
        heroRecommend = cachedGameObject.FindChild("Container/LevelInfomation/HeroRecommend").GetComponent<UILabel>();
        mapName = cachedGameObject.FindChild("Container/MapName").GetComponent<UI2DSprite>();
        gameModeIcon = cachedGameObject.FindChild("Container/LevelInfomation/ModeIcon").GetComponent<UI2DSprite>();
        gameModeLabel = cachedGameObject.FindChild("Container/LevelInfomation/ModeLabel").GetComponent<UILabel>();
        levelName = cachedGameObject.FindChild("Container/LevelInfomation/LevelName").GetComponent<UILabel>();
        levelDes = cachedGameObject.FindChild("Container/LevelInfomation/LevelDes").GetComponent<UILabel>();
        dropDes = cachedGameObject.FindChild("Container/LevelInfomation/DropDes").GetComponent<UILabel>();
        starTaskObj = cachedTransform.FindChild("Container/LevelInfomation/StarTask").gameObject;
    }

    /// <summary>
    /// Preselects a level and stores the mode before setup runs: StartInit keeps a lastSelectLevel
    /// other than -1 and reads the saved mode. Any mode value other than 0 is stored as hard.
    /// </summary>
    public void JustGone(int _targetLevel, int mode)
    {
        lastSelectLevel = _targetLevel;
        int targetModeIndex = mode == (int)modeType.simpleMode ? (int)modeType.simpleMode : 1;
        UserConfig.Instance.SetPVEMode((UserConfig.GameMode)targetModeIndex);
        UserConfig.Instance.localSave();
    }

    IEnumerator StartInit()
    {
        // The saved mode is copied into currentMode here, so the OnClickModeBtn call below returns
        // early when the mode button already matches it.
        currentMode = UserConfig.Instance.IsNormalMode ? 0 : 1;
        foreach (GameObject modeBtn in btnList)
        {
            UIEventListener listener = UIEventListener.Get(modeBtn);
            listener.onClick += OnClickModeBtn;
        }

        UIEventListener boxListner = UIEventListener.Get(starBox);
        boxListner.onClick += OnClickStarBox;

        //首先设定关卡列表
        yield return StartCoroutine(SetMapList());

        //然后设定关卡信息
        InitLevelInfo();

        int btnIndex = UserConfig.Instance.IsHardMode() ? (int)modeType.hardMod : (int)modeType.simpleMode;

        // With no preselection, the default is the player's progress in the active mode: the next
        // unplayed level, pulled back one step when it equals or passes MaxLevel so it stays a
        // real level.
        if (lastSelectLevel == -1)//如果上一次没有选关
        {
            //获取最大预置关卡
            lastSelectLevel = btnIndex == 0 ? UserData.Instance.bestLevel : UserData.Instance.starBestLevel;

            if (lastSelectLevel >= StageConfig.Instance.MaxLevel)
                lastSelectLevel--;
        }

        //计算主线关卡选中索引以及地图选中索引
        lastLevelIndex = lastSelectLevel % 10;
        lastMapIndex = lastSelectLevel / 10;


        // Clearing the flag stops OnClickModeBtn from selecting a level here, since AutoSelect
        // selects one after this.
        isNotAuto = false;
        OnClickModeBtn(btnList[btnIndex]);

        //加载关卡页面弱引导
        if (SparkSingleton<GuideManager2>.Instance.CurrentGuide == null &&
            btnIndex == (int)modeType.simpleMode &&
            UserData.Instance.bestLevel < 20)
        {
            ShowWeakGuide();
        }

        yield return StartCoroutine(AutoSelect(lastSelectLevel));
    }

    /// <summary>
    /// 弱引导
    /// </summary>
    private void ShowWeakGuide()
    {
        GuideEntry step = new GuideEntry
        {
            id = 2300,
            block = false,
            Finger = new FingerData
            {
                menuName = "GatesMenu",
                btnName = "UnLockLevel"
            },
            nextGuide = -1,
            StoryId = -1,
            targetRouteId = -1,
            markLater = false,
        };
        SparkSingleton<GuideManager2>.Instance.CurrentGuide = step;
    }

    /// <summary>
    /// Brings the target level into view: on map 0 it selects the item directly, otherwise it
    /// presses the right arrow once per map, one per frame, and CheckMapIndex picks the level on
    /// each step. UpdateDragMap is started here, after sv exists, since it reads sv every frame.
    /// </summary>
    IEnumerator AutoSelect(int _targetLevel)
    {
        //等到sv拖动组件加载后才执行操作
        while (sv == null)
        {
            yield return null;
        }

        if (_targetLevel >= StageConfig.Instance.MaxLevel)
        {
            // One decrement only, so a level past MaxLevel by more than one is not pulled back
            // into range.
            _targetLevel--;
        }

        StartCoroutine("UpdateDragMap");
        int mapIndex = _targetLevel / 10;
        int levelIndex = _targetLevel % 10;

        if (mapIndex == 0)
        {
            //不旋转直接选择待选关卡
            int _index = mapIndex * 5 + levelIndex;

            this.OnClickLevelItem(_levelList[_index]);
            CheckArrowBtnState();
            InitMapInfo(mapIndex);
            yield break;
        }
        else
        {
            for (int i = 0; i < mapIndex; i++)
            {
                // ArrowBtn[1] is expected to be named "RightArrow"; OnClick dispatches on the
                // button name.
                OnClick(ArrowBtn[1]);
                yield return null;
            }
        }
    }



    /// <summary>
    /// Press handler on each map item. On press it records the map, the scroll start and begins
    /// fading the HUD; on release it brings the HUD back and works out whether the drag moved to
    /// another map. The HUD coroutines are started by name so that StopCoroutine by name can stop
    /// them.
    /// </summary>
    public void Press(GameObject btn, bool state)
    {
        if (state == true)
        {
            CurrentObj = btn;
            // currentMap is overwritten with the grid index of the pressed map, so a drag always
            // starts from the map under the finger.
            currentMap = mapListGrid.GetIndex(btn.transform);
            startSVPos = sv.transform.localPosition.x;
            StartCoroutine("HideHUD");
            StopCoroutine("DisHUD");
        }
        else
        {
            
            StopCoroutine("HideHUD");
            StartCoroutine("DisHUD");

            CaculDragDirection();
        }
    }


    /// <summary>
    /// Each frame it scales and fades every map by its distance from the scroll position, and ends
    /// an arrow scroll when the current map's target is reached.
    /// </summary>
    IEnumerator UpdateDragMap()
    {
        while (isDrag)
        {
            for (int i = 0; i < mapList.Count; i++)
            {
                float svPos = sv.transform.localPosition.x;
                if (isNeedEffect)
                {
                    // Map i is centered when sv x equals -i*cellWidth, because scrolling to later
                    // maps moves the content left.
                    float m = i * mapListGrid.cellWidth;
                    float offset = 0;
                    if (i == 0)
                    {
                        // Map 0 sits at x 0, so its offset is 1 at x 0 and falls by 1 per
                        // cellWidth of scroll.
                        offset = 1 - Mathf.Abs(svPos) / mapListGrid.cellWidth;
                    }
                    else
                    {
                        // Divides by the map's own position, e.g. with cellWidth 1000 and i 2, x
                        // -2000 gives 1 and x -1000 gives 1-1000/2000 = 0.5.
                        offset = 1 - (Mathf.Abs(svPos + m) / m);
                    }

                    // Scale never drops under 0.8, while alpha follows the raw offset.
                    float tar = Mathf.Clamp(offset, 0.8f, 1);
                    // An offset of exactly 0.5 is turned into alpha 0 instead of half.
                    float alphaOffset = offset == 0.5f ? 0 : offset;

                    GameObject item = mapList[i];
                    item.transform.localScale = new Vector3(tar, tar, tar);
                    item.GetComponent<UI2DSprite>().alpha = alphaOffset;
                }

                if (isMoving == true && currentMap == i)
                {
                    float absForecastPos = Mathf.Abs(forecastPos);
                    float absSvPos = Mathf.Abs(svPos);

                    // Arrival is when the absolute positions differ by under one unit, since the
                    // cast to int truncates toward zero.
                    if ((int)Mathf.Abs(absForecastPos - absSvPos) == 0)
                    {
                        MoveEndEvent();
                    }

                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Fades the HUD by drag distance over 100 units, e.g. 40 units gives alpha 0.6 and 100 or more
    /// gives 0; it loops until Press stops it.
    /// </summary>
    IEnumerator HideHUD()
    {
        while (true)
        {
            float offset = Mathf.Abs(sv.transform.localPosition.x - startSVPos);

            float per = 100;
            float dis = (per - offset) / per;

            HUD.alpha = Mathf.Clamp(dis, 0, 1);

            yield return null;
        }
    }

    /// <summary>
    /// Raises HUD alpha by deltaTime each frame for one second, adding about 1 in total from
    /// wherever the fade left it.
    /// </summary>
    IEnumerator DisHUD()
    {
        float startTime = Time.time;
        while (Time.time - startTime < 1)
        {
            HUD.alpha += 1 * Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Map colliders are disabled while a scroll is in flight so presses cannot start a drag
    /// mid-move; MoveEndEvent turns them back on.
    /// </summary>
    void IsMoving()
    {
        isMoving = true;
        foreach (GameObject item in mapList)
        {
            item.GetComponent<BoxCollider>().enabled = false;
        }
    }

    void MoveEndEvent()
    {
        foreach (GameObject item in mapList)
        {
            item.GetComponent<BoxCollider>().enabled = true;
        }
        isMoving = false;
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        // The level number is computed from the last selection for the UnLockLevel case, e.g. map
        // 1 index 2 gives 12.
        int mapLength = StageNameConfig.Instance.Count;
        int currentLevel = CaculCurrLevelNum(lastMapIndex, lastLevelIndex);
        switch (btn.name)
        {
            // Button "UnLockLevel" tries to enter the selected level; EnterLevelInfoMen applies
            // the gates.
            case "UnLockLevel":
                EnterLevelInfoMen(currentLevel);
                break;
            case "LeftArrow":
                if (currentMap == 0)
                {
                    return;
                }

                // Direction 1 moves to the previous map, direction 0 to the next one; both arrows
                // return early at the ends of the map row.
                StartScroll(1);
                break;
            case "RightArrow":
                //目前最后一个map块是不可以滑动过去的
                if (currentMap == mapLength - 1)
                {
                    return;
                }
                StartScroll(0);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Points the SpringPanel at the next map's position; strength sets how fast it springs there,
    /// and IsMoving locks input until UpdateDragMap sees arrival.
    /// </summary>
    void StartScroll(int _direction)
    {
        sv.enabled = true;
        sv.strength = 8f;
        sv.target = CaculMapSrollPos(_direction);
        IsMoving();
    }

    /// <summary>
    /// Runs on release. When the centered map differs from the pressed one, a positive x change
    /// means the content moved right, so the previous map is shown and click is raised to match the
    /// arrow bookkeeping. At most one map step is counted per drag.
    /// </summary>
    private void CaculDragDirection()
    {
        GameObject center = mapListGrid.GetComponent<UICenterOnChild>().centeredObject;
        if (center != CurrentObj)
        {
            if (sv.transform.localPosition.x - startSVPos > 0)
            {
                CheckMapIndex(1);
                click++;
            }
            else
            {
                CheckMapIndex(0);
                click--;
            }
        }
    }

    /// <summary>
    /// Direction 0 lowers click and direction 1 raises it before computing the target, e.g. click 0
    /// and cellWidth 1280 with direction 0 gives click -1 and target x -1280. The new map index is
    /// applied here through CheckMapIndex.
    /// </summary>
    private Vector3 CaculMapSrollPos(int _direction)
    {
        Vector3 sv_target = Vector3.zero;

        if (_direction == 0)
        {
            click--;
            float target = click * mapListGrid.cellWidth;
            forecastPos = target;

            CheckMapIndex(0);

            sv_target = new Vector3(target, 0, 0);
            return sv_target;
        }

        click++;
        float target1 = click * mapListGrid.cellWidth;
        forecastPos = target1;

        CheckMapIndex(1);

        sv_target = new Vector3(target1, 0, 0);
        return sv_target;
    }

    /// <summary>
    /// Moves currentMap one step, refreshes the arrows, map title and star box, then selects a
    /// level on the new map.
    /// </summary>
    private void CheckMapIndex(int _direction)
    {
        if (_direction == 0)
        {
            currentMap++;
        }
        else
        {
            currentMap--;
        }

        CheckArrowBtnState();

        lastMapIndex = currentMap;

        InitMapInfo(currentMap);

        //用于每段代码后续的指定显示
        int btnIndex = currentMode == (int)modeType.simpleMode ? UserData.Instance.bestLevel : UserData.Instance.starBestLevel;

        if (btnIndex >= StageConfig.Instance.MaxLevel)
            btnIndex--;

        
        int targetMapIndex = btnIndex / 10;
        int targetLevelIndex = btnIndex % 10;
        int showIndex = 0;

        // A map beyond progress shows its first item, a map before it shows its last (index 4),
        // and the progress map shows the progress level, e.g. progress 23 on map 1 gives index 4,
        // and _levelList index 9.
        if (currentMap > targetMapIndex) showIndex = 0;
        else if (currentMap < targetMapIndex) showIndex = 4;
        else showIndex = targetLevelIndex;

        // A previous selection on this same map takes priority and is found by level number in
        // _levelDict.
        if (lastSelectLevel != -1 && lastSelectLevel / 10 == currentMap)
            this.OnClickLevelItem(_levelDict[lastSelectLevel]);
        else
        {
            int _index = currentMap * 5 + showIndex;
            this.OnClickLevelItem(_levelList[_index]);
        }

    }

    /// <summary>
    /// Map 0 hides only the left arrow and the last map hides only the right arrow; the other arrow
    /// keeps the state it had, and both are shown on any middle map.
    /// </summary>
    private void CheckArrowBtnState()
    {
        int mapLength = StageNameConfig.Instance.Count;
        if (currentMap == 0)
        {
            ArrowBtn[0].SetActive(false);
        }
        else if (currentMap == mapLength - 1)
        {
            ArrowBtn[1].SetActive(false);
        }
        else
        {
            ArrowBtn[0].SetActive(true);
            ArrowBtn[1].SetActive(true);
        }
    }

    /// <summary>
    /// The enter button plays the unlock sound instead of the default click sound.
    /// </summary>
    public override void PlayClickSound(GameObject btn)
    {
        if (btn.name == "UnLockLevel")
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.unlock);
            return;
        }

        base.PlayClickSound(btn);
    }

    /// <summary>
    /// Switches mode by button index in btnList: tweens and marks the chosen button, reverts the
    /// other, repaints every level item for the new mode, reselects the item at the same position
    /// and saves the mode. Clicking the active mode does nothing.
    /// </summary>
    public void OnClickModeBtn(GameObject _modeTypebtn)
    {
        int _currentModeType = btnList.IndexOf(_modeTypebtn);

        if (currentMode == _currentModeType)
            return;
        
        currentMode = _currentModeType;

        // With only two modes, the previous mode is always the other one.
        int lastModeIndex = (currentMode == (int)modeType.hardMod) ? (int)modeType.simpleMode : (int)modeType.hardMod;

        btnList[currentMode].GetComponent<TweenScale>().PlayForward();
        btnList[currentMode].FindDescendant("Select").SetActive(true);

        btnList[lastModeIndex].GetComponent<TweenScale>().PlayReverse();
        btnList[lastModeIndex].FindDescendant("Select").SetActive(false);

        // InitLevelInfo rebuilds _levelList, so the lookup below uses the freshly painted items.
        InitLevelInfo();

        int targetIndex = currentMap * 5 + lastLevelIndex;

        if (isNotAuto)
            OnClickLevelItem(_levelList[targetIndex]);

        isNotAuto = true;

        //设置用户当前模式
        int targetModeIndex = currentMode == (int)modeType.simpleMode ? (int)modeType.simpleMode : (int)modeType.hardMod;
        UserConfig.Instance.SetPVEMode((UserConfig.GameMode)targetModeIndex);
        UserConfig.Instance.localSave();

        //有一定星级开启困难副本时弹出剧情引导
        if (currentMode == (int)modeType.hardMod)
        {
            // Entering hard mode with normal progress of at least 5 triggers guide 2160.
            if (UserData.Instance.bestLevel >= 5)
            {
                SparkSingleton<GuideManager2>.Instance.TriggerGuide(2160);
            }
        }

        //弱引导切换到困难模式就停止
        if (lastModeIndex == (int)modeType.simpleMode && UnlockDisplayEvent.isDifficultMeet)
        {
            NewFunConfig.Instance["1301"].IsShowed = true;
            NewFunConfig.Instance.LocalSave();
        }
    }

    //单击
    public void OnClickLevelItem(GameObject _levelItem)
    {
        int currentSelect = _levelList.IndexOf(_levelItem);
        //设定所有地图的状态是否选中的状态
        for (int i = 0; i < _levelList.Count; i++)
        {
            if (currentMode == (int)modeType.simpleMode)
            {
                _levelList[i].FindDescendant("onClick").SetActive(i == currentSelect);
                _levelList[i].FindDescendant("onClick2").SetActive(false);
            }
            else
            {
                _levelList[i].FindDescendant("onClick").SetActive(false);
                _levelList[i].FindDescendant("onClick2").SetActive(i == currentSelect);
            }
        }

        // List index to level number: index 7 gives map 1, index 2, so level 12.
        lastMapIndex = currentSelect / 5;
        lastLevelIndex = currentSelect % 5;

        int level = lastMapIndex * 10 + lastLevelIndex;
        lastSelectLevel = level;

        // The selection is also written to PlayerPrefs under "LastSelectLevel".
        SparkSingleton<PlayerPrefsManager>.Instance.SetInt("LastSelectLevel", lastSelectLevel);

        // SetLevelBaseInfo sets tipsIndex and _heroRecommend, so the enter button reflects the new
        // level only after this call.
        SetLevelBaseInfo(level);

        SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
    }

    /// <summary>
    /// Shows a notice when this map's box is already in OpenedTreasureBoxes; otherwise it opens the
    /// reward bar with this map's rewards and whether all 15 stars are earned, and the claim goes
    /// to callBackStarBoxBeGray.
    /// </summary>
    public void OnClickStarBox(GameObject starItem)
    {
        if (UserData.Instance.OpenedTreasureBoxes != null && UserData.Instance.OpenedTreasureBoxes.Contains(currentMap))
        {
            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "宝箱已领取", null);
            return;
        }

        CommonTakeRewardLoigc logic = SparkSingleton<UIManager>.Instance.popMenu<CommonTakeRewardLoigc>("CommonRewardBar", true);
        Debug.Log("currentMap" + currentMap);
        logic.setValue(starBoxReward[currentMap], starCount >= 15);
        logic.callBackTakeReward = callBackStarBoxBeGray;
    }

    private void InitMapInfo(int mapIndex)
    {
        //进入地图的时候，首先要得到地图的数据
        OneStageInfo stageInfo = StageNameConfig.Instance.get(mapIndex);

        // Title sprites are one-based, e.g. map 0 uses "Title1".
        mapName.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetMapTitle("Title" + (mapIndex + 1).ToString());

        InitStarBoxInfo();
    }

    /// <summary>
    /// Rebuilds the level item list and the level-number lookup for every map, and paints each item
    /// for the current mode. Registration runs again on every call, as OnClickModeBtn calls this on
    /// each mode switch.
    /// </summary>
    private void InitLevelInfo()
    {
        _levelDict = new Dictionary<int, GameObject>();
        _levelList = new List<GameObject>();

        int mapLength = StageNameConfig.Instance.Count;
        for (int j = 0; j < mapLength; j++)
        {
            GameObject levelList = mapList[j].FindChild("levelList");

            int levelCount = levelList.transform.childCount;
            for (int i = 0; i < levelCount; i++)
            {
                var item = levelList.transform.GetChild(i).gameObject;
                UI2DSprite levelSprite = item.FindChild("LevelIcon").GetComponent<UI2DSprite>();

                OneStageConfig oneLevelInfo = StageConfig.Instance.getConfig(j * 10 + i);
                // The icon comes from the first entry of hardMode or mainTask, loaded as "mode"
                // plus that value.
                int spriteLabel = currentMode == 1 ? oneLevelInfo.hardMode[0] : oneLevelInfo.mainTask[0];
                levelSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetMapTitle("mode" + spriteLabel.ToString());
                _levelList.Add(item);
                _levelDict[j * 10 + i] = item;

                UIEventListener listener = UIEventListener.Get(item);
                listener.onClick += OnClickLevelItem;

                int level = j * 10 + i;
                LevelData levelBaseData = UserData.Instance.GetLevelData(level);

                GameObject starObj = item.FindDescendant("stars");
                GameObject graystarBox = item.FindChild("grayStar");
                GameObject lockSprite = item.FindDescendant("onLock");

                //null值处理，避免离散的关卡数据之间产生异常
                if (levelBaseData == null)
                {
                    // Levels with no saved data are painted as unplayed with no stars.
                    levelBaseData = new LevelData { task0 = false, task1 = false, task2 = false, easyStar = 0 };
                }

                if (currentMode == (int)modeType.simpleMode)
                {
                    starBox.SetActive(false);
                    graystarBox.SetActive(false);

                    // A level counts as passed when progress is strictly greater than it, so the
                    // progress level itself is painted gray and locked here.
                    if (UserData.Instance.bestLevel > level)
                    {
                        item.BeColours();

                        starObj.SetActive(false);
                        lockSprite.SetActive(false);

                        // In simple mode the star children are set from easyStar, while their
                        // parent starObj is hidden above.
                        for (int star = 0; star < 3; star++)
                        {
                            GameObject starItem = starObj.FindDescendant("star" + star);
                            starItem.SetActive(star < levelBaseData.easyStar);
                        }
                        item.transform.FindChild("dotList").gameObject.SetActive(true);
                    }
                    else
                    {
                        item.BeGray();

                        item.transform.FindChild("dotList").gameObject.SetActive(false);
                        lockSprite.SetActive(true);
                        starObj.SetActive(false);
                    }
                }
                else
                {
                    starBox.SetActive(true);
                    graystarBox.SetActive(true);

                    // Hard mode uses starBestLevel for progress and shows one star per completed
                    // task flag.
                    if (UserData.Instance.starBestLevel > level)
                    {
                        item.BeColours();

                        starObj.SetActive(true);
                        lockSprite.SetActive(false);

                        starObj.FindDescendant("star0").SetActive(levelBaseData.task0);
                        starObj.FindDescendant("star1").SetActive(levelBaseData.task1);
                        starObj.FindDescendant("star2").SetActive(levelBaseData.task2);

                        item.transform.FindChild("dotList").gameObject.SetActive(true);
                    }
                    else
                    {
                        item.BeGray();

                        item.transform.FindChild("dotList").gameObject.SetActive(false);
                        lockSprite.SetActive(true);
                        starObj.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts stars for levels currentMap*10 through currentMap*10+4; levels without saved data add
    /// nothing.
    /// </summary>
    private void InitStarBoxInfo()
    {
        starCount = 0;

        for (int i = 0; i < 5; i++)
        {
            LevelData levelBaseData = UserData.Instance.GetLevelData(CaculCurrLevelNum(currentMap, i));
            if (levelBaseData != null)
                starCount += GetStarNum(levelBaseData);
        }
        UILabel starLabel = starBox.FindChild("starNum").GetComponent<UILabel>();
        starLabel.text = starCount + "/15";
    }

    /// <summary>
    /// Builds one reward list per map, appended in map order so starBoxReward[map] matches, and is
    /// meant to run once. Maps whose box is already opened get a null entry.
    /// </summary>
    private void GetStarBoxReward(int mapCount)
    {
        for (int j = 0; j < mapCount; j++)
        {
            List<BagItem> itemList = new List<BagItem>();
            if (UserData.Instance.IsTreasureBoxOpened(mapCount, j))
            {
                itemList = null;
            }
            else
            {
                int rewardId = StarBoxConfig.Instance.starBoxRewardId(j);
                itemList = LootConfig.Instance.GetLootItem(rewardId);
            }
            starBoxReward.Add(itemList);
        }
    }

    
    /// <summary>
    /// Clones one map prefab per StageNameConfig entry, named "map0", "map1", and so on, and hooks
    /// each to Press. The yield gives the grid one frame to reposition.
    /// </summary>
    IEnumerator SetMapList()
    {
        mapList = new List<GameObject>();
        starBoxList = new List<GameObject>();

        int mapCount = RalbeTia.GameConfig.StageNameConfig.Instance.Count;

        //从配置中获取宝箱奖励
        GetStarBoxReward(mapCount);

        for (int i = 0; i < mapCount; i++)
        {
            GameObject mapItem = Resources.Load<GameObject>("Client/UI720/Maps/map" + i).Clone();
            UnlockDisplayEvent mapT = mapItem.FindChild("unlock").GetComponent<UnlockDisplayEvent>();

            mapItem.name = "map" + i;
            mapItem.setParent(mapListGrid.transform);
            mapList.Add(mapItem);

            UIEventListener listener = UIEventListener.Get(mapItem);
            listener.onPress += Press;
        }

        mapListGrid.repositionNow = true;
        yield return null;
    }

    /// <summary>
    /// Passed levels list every regular and special loot entry of the mode under "可能掉落"; unpassed
    /// levels list only the first-clear loot from index 3 of mainTask or hardMode under "首次通关".
    /// </summary>
    private void SetLevelRewardList(int level)
    {
        OneStageConfig oneLevelInfo = StageConfig.Instance[level];

        List<BagItem> rewardlist = new List<BagItem>();
        bool isHardMode = currentMode == (int)modeType.simpleMode ? false : true;

        int bestMode = !isHardMode ? UserData.Instance.bestLevel : UserData.Instance.starBestLevel;
        //如果关卡已经通过，则显示全部的掉落奖励
        if (level < bestMode)
        {
            List<int> _lootId = currentMode == (int)modeType.hardMod ? oneLevelInfo.hardReward : oneLevelInfo.easyReward;
            foreach (int _rewardId in _lootId)
            {
                rewardlist.AddRange(LootConfig.Instance.GetLootItem(_rewardId));
            }

            _lootId = currentMode == (int)modeType.hardMod ? oneLevelInfo.hardSpecial : oneLevelInfo.easySpecial;

            foreach (int _rewardId in _lootId)
            {
                rewardlist.AddRange(LootConfig.Instance.GetLootItem(_rewardId));
            }

            dropDes.text = "可能掉落";
        }
        else
        {
            int id = !isHardMode ? oneLevelInfo.mainTask[3] : oneLevelInfo.hardMode[3];
            rewardlist.AddRange(LootConfig.Instance.GetLootItem(id));
            dropDes.text = "首次通关";
        }
        //计算掉落道具的size，掉落数量超过条目数时自动折叠物品条目
        RewardListAutoScaling(rewardlist.Count);

        for (int i = 0; i < rewardlist.Count; i++)
        {
            // Each slot's first child is hidden and its icon children are destroyed before the new
            // icon prefab is attached.
            GameObject rewardItem = rewardGrid.GetChild(i).gameObject;
            rewardItem.transform.GetChild(0).gameObject.SetActive(false);

            Transform rewardIconBase = rewardItem.FindChild("icon").transform;
            rewardIconBase.DestroyAllChildren();

            GameObject rewardIcon = ItemConfig.Instance.GetItemIconPrefab(rewardlist[i].id.ToString());
            rewardIcon.setParent(rewardIconBase);
            rewardIconBase.GetComponent<UIShowItemInfo>().itemID = rewardlist[i].id;
            rewardItem.setParent(rewardGrid.transform);
        }

        rewardGrid.Reposition();
    }

    /// <summary>
    /// Uses tempScal as a pool: all pooled slots go back into rewardGrid, then slots are cloned or
    /// moved back to the pool until the grid holds exactly count children. For example, 4 slots and
    /// count 6 clones 2, while count 2 moves 2 to the pool; pooled slots are kept for reuse rather
    /// than destroyed.
    /// </summary>
    private void RewardListAutoScaling(int count)
    {

        Transform[] children = tempScal.GetChildList().ToArray();
        foreach (Transform item in children)
        {
            item.SetParent(rewardGrid.transform);
        }

        int dis = count - rewardGrid.transform.childCount;
        if (dis > 0)
        {
            for (int i = 0; i < dis; i++)
            {
                GameObject obj = rewardPrefarb.Clone();
                obj.setParent(rewardGrid.transform);
            }
        }
        else if (dis < 0)
        {
            for (int i = 0; i < Mathf.Abs(dis); i++)
            {
                rewardGrid.GetChild(0).SetParent(tempScal.transform);
            }
        }

        rewardGrid.repositionNow = true;

    }

    /// <summary>
    /// Counts completed task flags, 0 to 3; null data counts as 0.
    /// </summary>
    private int GetStarNum(LevelData levelData)
    {
        int starNum = 0;
        if (levelData == null)
        {
            return 0;
        }
                
        if (levelData.task0) starNum++;
        if (levelData.task1) starNum++;
        if (levelData.task2) starNum++;

        return starNum;
    }

    /// <summary>
    /// Level number from map and index, e.g. (2, 3) gives 23.
    /// </summary>
    private int CaculCurrLevelNum(int currentMapIndex, int currentLevelIndex)
    {
        int currentLevelNum = currentMapIndex * 10 + currentLevelIndex;
        return currentLevelNum;
    }

    /// <summary>
    /// Order matters only for what it leaves behind: SetHeroRecommend sets _heroRecommend and
    /// SetGameBtnState sets tipsIndex, both read when entering the level.
    /// </summary>
    private void SetLevelBaseInfo(int _level)
    {
        SetModeTitle(_level);
        SetHeroRecommend(_level);
        SetLevelRewardList(_level);
        SetModeTaskInfo(_level);
        SetGameBtnState(_level);
    }

    /// <summary>
    /// In hard mode, shows each of the three task descriptions with whether it is done; saved data
    /// missing counts as none done.
    /// </summary>
    private void SetModeTaskInfo(int _level)
    {
        if (currentMode == (int)modeType.hardMod)
        {
            starTaskObj.SetActive(true);
            int starItem = starTaskObj.transform.childCount;
            
            LevelData levelData = UserData.Instance.GetLevelData(_level);
            OneStageConfig oneStageConfig = StageConfig.Instance.getConfig(_level);
            if (levelData == null)
            {
                levelData = new LevelData() { task0 = false, task1 = false, task2 = false };
            }

            uiShowTaskInfo[0].ShowTask(oneStageConfig.task0, levelData.task0);
            uiShowTaskInfo[1].ShowTask(oneStageConfig.task1, levelData.task1);
            uiShowTaskInfo[2].ShowTask(oneStageConfig.task2, levelData.task2);
        }
        else
        {
            starTaskObj.SetActive(false);
        }
    }

    private void SetModeTitle(int _level)
    {
        OneStageConfig stageData = StageConfig.Instance.getConfig(_level);

        //设置关卡名称
        levelName.text = stageData.name;

        //设置关卡描述
        levelDes.text = stageData.des;

        //设置模式label
        gameModeLabel.text = StageConfig.Instance.GetModeLabel(_level, currentMode);

        //设置模式icon
        int spriteLabel = currentMode == 1 ? stageData.hardMode[0] : stageData.mainTask[0];
        gameModeIcon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetMapTitle("mode" + spriteLabel.ToString());
    }

    private void SetHeroRecommend(int level)
    {
        // battleRecommend[0] is used for simple mode and [1] for hard mode.
        _heroRecommend = currentMode != (int)modeType.hardMod ? StageConfig.Instance.getConfig(level).battleRecommend[0] : StageConfig.Instance.getConfig(level).battleRecommend[1];

        // Values above the player's attack are wrapped in NGUI color tags ([FF0000] ... [-]) so
        // they show in red.
        string title = _heroRecommend > SparkSingleton<UserAttrManager>.Instance.UserAttack ? "[FF0000]" + _heroRecommend.ToString() + "[-]" : _heroRecommend.ToString();

        heroRecommend.text = "（推荐战力：" + title + ")";
    }

    /// <summary>
    /// Resets the buttons, then decides whether the level can be started. Simple mode allows any
    /// level up to and including normal progress. Hard mode first requires the map's normal levels
    /// to be cleared, then allows levels up to starBestLevel.
    /// </summary>
    private void SetGameBtnState(int levelIndex)
    {
        ChangeState();

        if (currentMode == (int)modeType.simpleMode)
        {
            if (UserData.Instance.bestLevel >= levelIndex)
            {
                tipsIndex = 0;
                startButton.SetActive(true);
            }
            else
            {
                tipsIndex = 3;
                lockTips.SetActive(true);
                unlockButton.SetActive(true);
                tips3.SetActive(true);
            }
        }
        else
        {
            int passedStarLevel = -1;

            if (UserData.Instance.bestLevel >= StageConfig.Instance.MaxLevel)
            {
                // With all normal levels cleared, every hard map index up to levelCounts.Count-1
                // is open.
                passedStarLevel = StageConfig.Instance.levelCounts.Count - 1;
            }
            else
            {
                // Otherwise the hard maps open are the ones below the current normal map, e.g.
                // normal progress 23 opens hard maps 0 and 1, while progress 5 gives -1 and none.
                passedStarLevel = UserData.Instance.bestLevel / 10 - 1;
            }

            if (passedStarLevel == -1 || levelIndex / 10 > passedStarLevel)
            {
                lockTips.SetActive(true);
                tips2.SetActive(true);
                tipsIndex = 2;
            }
            else if (levelIndex > UserData.Instance.starBestLevel)
            {
                tipsIndex = 3;
                lockTips.SetActive(true);
                unlockButton.SetActive(true);
                tips3.SetActive(true);
            }
            else
            {
                tipsIndex = 0;
                startButton.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Hides the tips and both buttons before SetGameBtnState turns the right ones back on.
    /// </summary>
    private void ChangeState()
    {
        tips2.SetActive(false);
        tips3.SetActive(false);
        startButton.SetActive(false);
        unlockButton.SetActive(false);
        canEnterGame = false;
    }

    private bool CheckIsUnlockLevel(int _level)
    {
          return true;
    }

    private bool CheckCanUnlockLevel(int _level)
    {
        if (_level == 0)
        {
            return true;
        }

        if (CheckIsUnlockLastLevel(_level) == true)
            return true;

        return false;
    }

    private bool CheckIsUnlockLastLevel(int _level)
    {
        if (_level == 0)
        {
            return true;
        }
        int lastLevel = 1;
        if (_level == 10 || _level == 20 || _level == 30)
        {
            lastLevel = 6;
        }

        if (CheckIsUnlockLevel(_level - lastLevel) == true)
        {
            return true;
        }
        return false;
    }

   //判断该关卡未进入时，前一个关卡的普通模式是否已经被通过
    private bool CheckIsPassNormalMode(int _level)
    {
        if(UserData.Instance.bestLevel>=StageConfig.Instance.MaxLevel)
        {
            return true;
        }

        int level = (_level / 10) * 10 + 10;
        if (UserData.Instance.bestLevel >= level)
        {
            return true;
        }
        
        return false;
    }

    private bool CheckCanPay(int _level)
    {
        return true;
    }

    private bool CheckIsPass(int _level)
    {
        int _historyBest = currentMode == (int)modeType.simpleMode ? UserData.Instance.bestLevel : UserData.Instance.starBestLevel;

        if (_historyBest > _level)
            return true;

        return false;
    }

    private bool CheckLastLevelIsPass(int _level)
    {
        if (_level == 0)
        {
            return true;
        }
        int lastLevel = 1;
        if (_level == 10 || _level == 20 || _level == 30)
        {
            lastLevel = 6;
        }
        if (CheckIsPass(_level - lastLevel) == true)
        {
            return true;
        }
        return false;
    }

    private string GetTips(int tipsIndex)
    {
        string tips = string.Empty;
        switch (tipsIndex)
        {
            case 2:
                tips = "请先通过简单模式";
                break;
            case 3:
                tips = "请先通过上一关";
                break;
        }

        return tips;
    }
    
        
    //选中地图，ButtonPreclick
    private void EnterLevelInfoMen(int _targetLevel)
    {
        //用户只有在具有相应条件下才能进入上述页面 
        if (tipsIndex != 0)
            return;


        if (_heroRecommend > SparkSingleton<UserAttrManager>.Instance.UserAttack)
        {
            RecommandMenu rm = SparkSingleton<UIManager>.Instance.popMenu<RecommandMenu>("RecommandMenu", true);
            rm.Init(EnterLevel);
            return;
        }

        if (UserData.Instance.hp < 1)
        {
            SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
            return;
        }

        EnterLevel();
    }

    //点击确定进入用户需要进入的副本
    private void EnterLevel()
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.enterLevel(lastMapIndex, lastLevelIndex, currentMode == (int)modeType.hardMod, (reqCompleted, result) =>
        {
            if (result.Success)
            {
                UserData.Instance.hp = result.Stamia;
                ClientBattleManager.LevelToken = result.Token;
                LoadScene();
                unpopMe();
            }
            else
            {
                SparkSingleton<UIManager>.Instance.FloatBar(result.Message);
            }
        }));
    }

    /// <summary>
    /// Tears down the menu UI and opens the loading screen for scene
    /// "Map_&lt;map&gt;_&lt;level&gt;", e.g. "Map_1_2". Random.Range(0, 100) yields 0 to 99, so
    /// each tip style shows half the time.
    /// </summary>
    private void LoadScene()
    {
        URExtensions.UnloadMainMenuUI(SparkSingleton<UIManager>.Instance);
        SparkSingleton<UIManager>.Instance.unpopAll();

        int random = UnityEngine.Random.Range(0, 100);

        LoadingSceneMenuLogic logic = SparkSingleton<UIManager>.Instance.popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu", true);
        logic.sceneName = "Map_" + lastMapIndex + "_" + lastLevelIndex;
        logic.level = UserData.Instance.bestLevel;

        if (random < 50) logic.isShowCenterTextTip = true;
        else logic.isShowImgTipMenu = true;
    
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTail();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpHero();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpPet();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpProp();
        //这里卸载关卡菜单
        unpopMe();

        //这里卸载关卡菜单把
        SparkSingleton<UIManager>.Instance.unpopMenu("GatesMenu");
        //这里卸载主菜单
        SparkSingleton<UIManager>.Instance.unpopMenu("MainMenu");
        // Set after the unpops so that closing this menu does not reload the UI scene while a
        // level scene is loading.
        reloadUISceneWhenUnpop = false;
    }

    /// <summary>
    /// Claims the current map's star box on the server; on success it shows the rewards, applies
    /// currency and item changes and adds the map to OpenedTreasureBoxes, creating the list when
    /// null, which OnClickStarBox checks to refuse a second claim.
    /// </summary>
    public void callBackStarBoxBeGray()
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.openStarTreasureBox(currentMap, (RewardResult result) =>
        {
            if (result.Success)
            {
                List<BagItem> bagItem = result.Rewards;
                TrophiesMenuLogic tml = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
                tml.setTrophies(bagItem, result.Equips, 0);

                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                UserDataExt.processSpecialItems(UserData.Instance, bagItem, result.Equips);

                if (UserData.Instance.OpenedTreasureBoxes == null)
                {
                    UserData.Instance.OpenedTreasureBoxes = new List<int>();
                }
                UserData.Instance.OpenedTreasureBoxes.Add(currentMap);
            }
            else
            {
                popCommonMenu(result.Message, null);
            }
        }));
    }
    
    /// <summary>
    /// 显示剧情
    /// </summary>
    void ShowStoryIfNeed()
    {
        if (UserConfig.Instance.IsNormalMode)
        {
            //获取最大预置关卡
            int bestLevel = UserData.Instance.bestLevel >= StageConfig.Instance.MaxLevel ? StageConfig.Instance.MaxLevel - 1 : UserData.Instance.bestLevel;

            int storyId = StageConfig.Instance.getConfig(bestLevel).mapStory;

            if (storyId != 0)
            {
                StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryDialog(storyId, null, false));
            }
        }
    }

    void OnDestroy()
    {
        // Saves user config when the menu is destroyed, which keeps the last mode chosen here.
        UserConfig.Instance.localSave();
    }
}
