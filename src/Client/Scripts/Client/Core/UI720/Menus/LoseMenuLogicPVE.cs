/*
 * Shows the defeat screen after a PVE level is lost. On start it records the lost level, splits
 * the level number into scene and index, plays the failure sound and fills up to two advice cards
 * from the guide conditions. Confirming pops StartMenu with the gate and map resources queued, and
 * when that finishes ContinueGame rebuilds the level-select map and rechecks the upgrade guides.
 * OnStartClicked offers another attempt using the record in _currentLF, which SetFarmInfo fills:
 * it either asks the server to reset the daily attempts for diamonds, or enters the level and lets
 * LoadScene switch to the map scene.
 */
using System.Linq;
using Spark;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class LoseMenuLogicPVE : URMenuBase
{
    private bool _isHard;
    private int _currentLevel;
    private int _scene;
    private int _levelIndex;
    /// <summary>
    /// Static, so it survives between instances of this menu; it holds the level of the previous
    /// PVE loss.
    /// </summary>
    private static int _lastLosePVELevel;

    public int PVELevel { get; set; }

    private LevelFarm _currentLF;

    public UIGrid windowGrid;
    public Transform[] window;

    public override void onStart()
    {
        base.onStart();

        _isHard = UserConfig.Instance.IsHardMode() ? true : false;
        _currentLevel = PVELevel;
        // Losing the same level twice in a row sets the guide flag; losing any other level only
        // records it for next time.
        if(_lastLosePVELevel == PVELevel)
        {
            SparkSingleton<GuideManager2>.Instance.roleKilledInMatch = true;
        }
        else
        {
            _lastLosePVELevel = PVELevel;
        }

        // Splits the level number into tens and units, for example 23 gives scene 2 and index 3,
        // and 7 gives scene 0 and index 7; LoadScene and enterLevel both use the pair.
        if (_currentLevel >= 10)
        {
            _scene = _currentLevel / 10;
            _levelIndex = _currentLevel % 10;
        }
        else
        {
            _scene = 0;
            _levelIndex = _currentLevel;
        }
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.fail);

        InitWindow();
        
    }

    private void InitWindow()
    {
        try
        {
            // Walks every guide condition by index and turns the eligible ones into cards in
            // window[0] and window[1].
            int count = SparkSingleton<GuideManager>.Instance.MeetCondtion.Count;
            int shownum = 0;
            bool isHeroGuideOn = false;
            bool isPetGuideOn = false;
            bool isEquipGuideOn = false;
            for (int i = 0; i < count; i++)
            {
                GuideConditionBase gcb = SparkSingleton<GuideManager>.Instance.GetGuideScript(i);
                // These two kinds never get a card.
                if (gcb is HeroUpgrade2 || gcb is PetUpgrade2)
                {
                    continue;
                }
                else if (shownum >= 2)
                {
                    // Once two cards are filled the loop skips everything else, because only
                    // window[0] and window[1] are filled.
                    continue;
                }
                else if (
                    (gcb is HeroUpgrade1 || gcb is HeroUpgrade3 || gcb is HeroUpgrade4 || gcb is HeroUpgrade5)
                    && isHeroGuideOn
                   )
                {
                    // Only one hero-upgrade card is shown; the flag is set when the first is
                    // placed. The pet and equipment groups below work the same way.
                    continue;
                }
                else if (
                    (gcb is PetUpgrade1 || gcb is PetUpgrade3 || gcb is PetUpgrade4 || gcb is PetUpgrade5)
                    && isPetGuideOn
                       )
                {
                    continue;
                }
                else if(
                    (gcb is EquipGet1 || gcb is EquipGet2 || gcb is EquipGet3 || gcb is EquipGet4)
                    && isEquipGuideOn)
                {
                    continue;
                }
                else
                {
                    // shownum is 0 or 1 here, so the next free card is filled with the condition's
                    // image, text and click handler, which opens the target menu.
                    windowGrid.AddChild(window[shownum]);
                    window[shownum].Find("img").GetComponent<UI2DSprite>().sprite2D = gcb.GetLoseImg();
                    window[shownum].Find("desc").GetComponent<UILabel>().text = gcb.GetLoseDesc();
                    EventDelegate.Add(window[shownum].GetComponentInChildren<UIButton>().onClick, gcb.PopTargetMenuFromLoseMenu);
                    shownum += 1;
                    if (gcb is HeroUpgrade1 || gcb is HeroUpgrade3 || gcb is HeroUpgrade4 || gcb is HeroUpgrade5)
                    {
                        isHeroGuideOn = true;
                    }
                    if (gcb is PetUpgrade1 || gcb is PetUpgrade3 || gcb is PetUpgrade4 || gcb is PetUpgrade5)
                    {
                        isPetGuideOn = true;
                    }
                    if(gcb is EquipGet1 || gcb is EquipGet2 || gcb is EquipGet3 || gcb is EquipGet4)
                    {
                        isEquipGuideOn = true;
                    }
                }

            }
            // Cards left unfilled are hidden, so the grid repositions around only the cards in
            // use.
            if (shownum == 0)
            {
                window[0].gameObject.SetActive(false);
                window[1].gameObject.SetActive(false);
            }
            else if (shownum == 1)
            {
                window[1].gameObject.SetActive(false);
            }

            windowGrid.repositionNow = true;
        }
        catch (System.Exception e)
        {
            // Any failure while building the cards is logged, and the menu stays open with
            // whatever was filled.
            Spark.SparkLog.LogError(e.Message + e.StackTrace);
        }
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnConfirm":
                //继续游戏
                StartMenuLogic startMenu = SparkSingleton<UIManager>.Instance.popMenu<StartMenuLogic>("StartMenu");
                // These resources are queued for StartMenu to load before its onFinished callback
                // runs.
                startMenu.resoures.Add("Client/UI720/GatesMenu");
                startMenu.resoures.Add("Client/UI720/Maps/map0");
                startMenu.resoures.Add("Client/UI720/Maps/map1");
                startMenu.resoures.Add("Client/UI720/Maps/map2");
                startMenu.resoures.Add("Client/UI720/Maps/map3");
                startMenu.onFinished = ContinueGame;
                // This menu closes at once; ContinueGame runs later from StartMenu's callback.
                unpopMe();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Rebuilds the level-select state after StartMenu has loaded: the upper bar and GatesMenu are
    /// shown and StartMenu is closed. It then enters the map as coming from a game, reinitialises
    /// the guide conditions and rechecks the role, pet and equipment hints.
    /// </summary>
    void ContinueGame()
    {
        UpperBarLogic topBar =
            SparkSingleton<UIManager>.Instance.popMenu<UpperBarLogic>("UpperBar", false);
        LevelSelectMenuLogic lm = SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu");
        SparkSingleton<UIManager>.Instance.unpopMenu("StartMenu");
        lm.reloadUISceneWhenUnpop = true;
        lm.GetIntoMap(LevelSelectMenuLogic.comesFrom.games);
        SparkSingleton<GuideManager>.Instance.InitAllCondtion();
        SparkSingleton<GuideManager2>.Instance.checkRoleUpgrade();
        SparkSingleton<GuideManager2>.Instance.checkPetUpgrade();
        SparkSingleton<GuideManager2>.Instance.checkEquipWear();
    }

    private void Replay()
    {
        OnStartClicked();
    }

    private void SetFarmInfo()
    {
        // Finds the farm record of the current level; when none exists, a new LevelFarm stands in
        // for it.
        _currentLF = UserData.Instance.LevelFarmData.FirstOrDefault(s => s.level == (ushort)_currentLevel);
        if (_currentLF == null)
        {
            _currentLF = new LevelFarm();
        }
        // Hard mode allows 3 attempts and normal mode 10; attempts left is the cap minus count2
        // (hard) or count (normal), so a normal count of 4 leaves 6.
        var allTimes = _isHard ? 3 : 10;
        var currentTime = _isHard ? 3 - _currentLF.count2 : 10 - _currentLF.count;

        var level = UserData.Instance.Levels.FirstOrDefault(s => s.level == (ushort)_currentLevel);
        if (level == null)
        {
            level = new LevelData();
        }
    }

    private void OnStartClicked()
    {
        // Uses the same attempts-left formula as SetFarmInfo and reads _currentLF, which
        // SetFarmInfo sets.
        var currentTime = _isHard ? 3 - _currentLF.count2 : 10 - _currentLF.count;
        // Zero or fewer attempts left leads to the diamond reset prompt; otherwise the level is
        // entered directly.
        if (currentTime <= 0)
        {
            //已到最大重置次数，弹出提示框
            var resetDiamond =
                ResetStageConfig.Instance.GetResetStageValue((_isHard ? _currentLF.reset2 : _currentLF.reset) + 1);

            URExtensions.PopChooseMenu(SparkSingleton<UIManager>.Instance,
                string.Format("今日关卡挑战次数已用完，将消耗钻石进行重置\n消耗钻石：{0}\n今日已重置次数：{1}", resetDiamond,
                    (_isHard ? _currentLF.reset2 : _currentLF.reset)),
                (ok) =>
                {
                    if (ok)
                    {
                        var data = UserData.Instance;
                        // The player's diamond balance is checked against the reset price before
                        // any request; if it is short, the player is sent to the shop's diamond
                        // tab instead.
                        if (data.diamond - resetDiamond < 0)
                        {
                            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "钻石不足，补充钻石之后再来挑战吧", () =>
                            {
                                UpperBarLogic.Instance.addBackLog("LevelInfoMenu");
                                unpopMe();
                                ShopMenuLogic shopMenu = SparkSingleton<UIManager>.Instance.popMenu<ShopMenuLogic>("ShopMenu");
                                shopMenu.switchTo("btnAddDiamond");
                            });
                        }
                        else
                        {
                            // The reset price is the config value for the next reset, so with 1
                            // reset already done today, index 2 is looked up.
                            StartCoroutine(SparkSingleton<URRestClient>.Instance.PVEFarmresettimes(_isHard, _currentLevel,
                                (result) =>
                                {
                                    if (result.Success)
                                    {
                                        _currentLF = result.levelFarm;
                                        // Single requires exactly one record for this level to
                                        // already exist in LevelFarmData; it is swapped for the
                                        // server's record, and the currency totals are refreshed.
                                        var lf = data.LevelFarmData.Single(l => l.level == _currentLF.level);
                                        data.LevelFarmData.Remove(lf);
                                        data.LevelFarmData.Add(_currentLF);

                                        data.processUpperbarItems(result.Gold, result.Diamond, result.Energy,
                                            result.Stamia);
                                        URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "关卡重置成功，继续挑战吧");
                                    }
                                    else
                                    {
                                        URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message, null);
                                    }
                                }));
                        }
                    }
                });
        }
        else
        {
            // Asks the server to enter the level by scene and index. On success it stores the
            // returned energy and level token, then loads the scene and closes this menu; on
            // failure it shows the server message.
            StartCoroutine(SparkSingleton<URRestClient>.Instance.enterLevel(_scene, _levelIndex, _isHard,
                (reqCompleted, result) =>
                {
                    if (result.Success)
                    {
                        //消耗关卡挑战次数
                        UserData.Instance.energy = result.Energy;
                        //更改所需关卡Token
                        ClientBattleManager.LevelToken = result.Token; //失败并更换关卡要重置
                        //重置界面
                        LoadScene();
                        //回收此界面
                        unpopMe();
                    }
                    else
                    {
                        URExtensions.FloatBar(SparkSingleton<UIManager>.Instance, result.Message);
                    }
                }));
        }
    }

    private void LoadScene()
    {
        // Range(0, 100) gives 0 to 99, so values below 50 pick the centre text tip and the rest
        // the image tip, about half each.
        int i = UnityEngine.Random.Range(0, 100);

        var loadScene = SparkSingleton<UIManager>.Instance.popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu");
        // The scene name comes from the split level number, for example level 23 gives Map_2_3.
        loadScene.sceneName = "Map_" + _scene + "_" + _levelIndex;
        loadScene.level = UserData.Instance.bestLevel;

        if (i < 50)
        {
            loadScene.isShowCenterTextTip = true;
        }
        else
        {
            loadScene.isShowImgTipMenu = true;
        }
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTail();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpHero();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpPet();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpProp();

        // Closes this menu together with GatesMenu and MainMenu before the loading screen takes
        // over.
        unpopMe();
        SparkSingleton<UIManager>.Instance.unpopMenu("GatesMenu");
        SparkSingleton<UIManager>.Instance.unpopMenu("MainMenu");
    }
}
