/*
 * Runs the end-of-match settlement screen for both PVE levels and PVP matches. Init shows the win
 * wing or the lose panel, and may start a chest-and-coin animation. PVP_ModeResult or
 * PVE_ModeResult then fill in points, stars, experience and rewards after timed delays. GetReward
 * builds hidden reward items that DelayShowItems reveals one by one, and its last step chooses
 * which exit buttons appear. OnClick ignores clicks while _isPlayingAnimation is set; otherwise it
 * leaves through whereToGo or starts the next PVE stage. PVP_ModeResult reads _wingTime when it is
 * called, so calling Init first makes the result wait until the wing has shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine.SceneManagement;

public class GameEndSettlementMenuLoigc : URMenuBase {
    /**
     *  0:pve 1:pvp
     * */
    public enum gameModeType {
        pveMode     = 0,
        pvpMode     = 1
    }

    public Sprite[] winPicType;

    public Sprite SpriteSuccess;
    public Sprite SpritePerfect;
    public GameObject Lose;
    public GameObject Wing;

    public GameObject Box;

    public GameObject BtnConfirm;
    public GameObject BtnNextStage;
    public GameObject BtnReturn;

    public GameObject []FlyGoldEffects;
    public GameObject m_ExpFull;

    [HideInInspector] public GameObject VictoryCoin;

    /// <summary>
    /// Animation names indexed by finishing rank, so rank 0 plays "OpenboxMenu 3" and rank 2 plays
    /// "OpenboxMenu 1"; DelayShowBox gives up on any rank outside this list.
    /// </summary>
    private List<string> anis = new List<string>() {
        "OpenboxMenu 3",
        "OpenboxMenu 2",
        "OpenboxMenu 1"
    };

    private gameModeType _modeType;
    private int pvpType;
    private int _pveLevel;
    private Animator wingsAnimator;
    
    private RankPVPResult _rankResult;
    private BountyPVPResult _bountyResult;
    private LevelCompleteResult _pveResult;
    /// <summary>
    /// Set by Init and cleared only at the end of the PVP result callback; while it is true,
    /// OnClick returns right after the base handling.
    /// </summary>
    private bool _isPlayingAnimation;
    private bool _isInited;
    /// <summary>
    /// Seconds left of the wing display, counted down by CountDownWingTime; it stays 0 if Init is
    /// never called, so the PVP result then appears at once.
    /// </summary>
    private float _wingTime = 0;
    /// <summary>
    /// Final value for the coin counter in ChangeVictoryCoinEffect; PVP_ModeResult replaces it with
    /// the quantity of the local player's reward with id 10006 when one exists.
    /// </summary>
    private int _endNum = 999;

    private List<GameObject> _items;
    /// <summary>
    /// True while DelayShowItems is still revealing rewards, so a click on the background can show
    /// all of them at once instead of leaving the screen.
    /// </summary>
    private bool _isShowingItems;
    public override void onStart ()
    {
        // Clones the settings panel under this menu before the base start logic runs.
        GameObject gObject = Resources.Load<GameObject>("Client/UI720/SetPanel").Clone();
        gObject.setParent(transform);       
        base.onStart ();
    }

    /// <summary>
    /// Resets the screen to its masked, animating state and picks the banner: a win with rank below
    /// 3 shows the wing, and every other case (loss, or rank 3 and above) shows Lose; rank -1 means
    /// no placement was given.
    /// </summary>
    public void Init(bool isSuccess, bool isPerfect = false, int rank = -1)
    {
        _isPlayingAnimation = true;
        _isInited = true;
        _wingTime = 2.5f;
        Box.SetActive(false);
        transform.FindChild("bg").gameObject.SetActive(false);
        transform.FindChild("blackMask").gameObject.SetActive(true);
        BtnConfirm.SetActive(false);
        
        StartCoroutine(DelayShowBox(rank));
        StartCoroutine(CountDownWingTime());
        if (isSuccess && rank < 3)
        {
            UILabel txtRank = Wing.FindChild("txtRank").GetComponent<UILabel>();
            UI2DSprite winPicTypeSprite = Wing.FindChild("winPicType").GetComponent<UI2DSprite>();
            // With a real placement the label shows it one-based (rank 0 shows "1"). Swapping the
            // names means later lookups by the name winPicType under Wing, as in pvpRankResult,
            // reach this label, where no UI2DSprite is found and the sprite change is skipped.
            if (rank != -1)
            {
                txtRank.text = (rank + 1).ToString();
                txtRank.gameObject.name = "winPicType";
                winPicTypeSprite.gameObject.name = "winPicTypeRenamed";
            }
            else
            {
                if (isPerfect)
                {
                    winPicTypeSprite.sprite2D = SpritePerfect;
                    AudioManager.Instance.PlaySound(AudioManager.SoundType.win1);
                }
                else
                {
                    winPicTypeSprite.sprite2D = SpriteSuccess;
                    AudioManager.Instance.PlaySound(AudioManager.SoundType.win2);
                }
            }
            Wing.SetActive(true);
        }
        else
        {
            Lose.SetActive(true);
        }
        // Reparents the coin object under this menu so that OnDestroy removes it along with the
        // screen.
        if (VictoryCoin)
        {
            VictoryCoin.transform.parent = transform;
        }
    }

    /// <summary>
    /// Lowers _wingTime by the frame time until it reaches zero; nothing waits on this coroutine
    /// directly.
    /// </summary>
    IEnumerator CountDownWingTime()
    {
        while (_wingTime > 0)
        {
            _wingTime -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Plays the chest and flying-gold effect only in PVP type 6, for a player who is not
    /// IsBlackMan, with a rank that has both an animation and an effect. The chest appears at 1 s,
    /// the gold at 2.1 s, and the gold is hidden at 7.4 s.
    /// </summary>
    IEnumerator DelayShowBox(int rank)
    {
        if(Player.Instance.IsBlackMan || rank == -1 || rank >= anis.Count || rank >= FlyGoldEffects.Length || PVPPrepareMenu.selectedPVPType != 6)
        {
            yield break;
        }
        yield return new WaitForSeconds(1f);
        Box.SetActive(true);
        Box.GetComponent<Animator>().Play(anis[rank]);
        yield return new WaitForSeconds(1.1f);
        FlyGoldEffects[rank].SetActive(true);
        StartCoroutine(ChangeVictoryCoinEffect());
        yield return new WaitForSeconds(5.3f);
        FlyGoldEffects[rank].SetActive(false);
    }

    /// <summary>
    /// Animates the coin label from its current number to _endNum over 7 seconds with a linear
    /// interpolation; for example, going from 100 to 300, halfway (t = 3.5 s) shows 200. The label
    /// text must parse as an int.
    /// </summary>
    IEnumerator ChangeVictoryCoinEffect()
    {
        if (VictoryCoin == null) yield break;
        VictoryCoin.GetComponent<Animator>().enabled = true;
        float t = 0;
        UILabel txtCoin = VictoryCoin.transform.FindChild("Gold").GetComponent<UILabel>();
        int startNum = int.Parse(txtCoin.text);
        while (t < 7f)
        {
            t += Time.deltaTime;
            int num = (int)Mathf.Lerp(startNum, _endNum, t / 7f);
            txtCoin.text = num.ToString();
            yield return null;
        }
        // The coin object may have been destroyed during the 7 seconds, so it is checked again
        // before its Animator is touched.
        if (VictoryCoin)
        {
            VictoryCoin.GetComponent<Animator>().enabled = false;
        }
    }

    /// <summary>
    /// Stores the PVP results, then shows them after two nested delays: first the remaining wing
    /// time, captured when this method is called, then 2 more seconds if the player IsBlackMan.
    /// bountyResult being null selects the rank display, so at least one of the two results must be
    /// non-null.
    /// </summary>
    public void PVP_ModeResult(RankPVPResult rankResult, BountyPVPResult bountyResult, int type){
        _rankResult = rankResult;
		_bountyResult = bountyResult;
        _modeType = gameModeType.pvpMode;
        pvpType = type;
        bool isBlackMan = false;
        if (Player.Instance != null)
        {
            isBlackMan = Player.Instance.IsBlackMan;
        }
        StartCoroutine(DelayAction(_wingTime, () =>
        {
            // After Init the plain background stays hidden and the mask already shown by Init
            // takes clicks; without Init the background is shown and the mask hidden.
            if (_isInited)
            {
                transform.FindChild("bg").gameObject.SetActive(false);
            }
            else
            {
                transform.FindChild("bg").gameObject.SetActive(true);
                transform.FindChild("blackMask").gameObject.SetActive(false);
            }
            if (_bountyResult != null)
            {
                // First throws if matchDatas has no entry for the local user's id, so the result
                // data must include the player.
                var item =
                    _bountyResult.matchDatas.First(s => s.id == (int)UserData.Instance.id)
                        .Rewards.FirstOrDefault(reward => reward.id == 10006);

                if (item != null)
                {
                    _endNum = item.quantity;
                }
            }
            float time = 0;
            if (isBlackMan)
            {
                time = 2f;
            }
            StartCoroutine(DelayAction(time, () =>
            {
                transform.FindChild("pvpRewardBg").gameObject.SetActive(true);
                if (_rankResult == null)
                {
                    //休闲模式
                    var item =
                            _bountyResult.matchDatas.First(s => s.id == (int)UserData.Instance.id)
                                .Rewards.FirstOrDefault(reward => reward.id == 10006);
                    if (item != null)
                    {
                        _endNum = item.quantity;
                    }
                    pvpCasualResult(_bountyResult);
                }
                else
                {
					pvpRankResult(_rankResult);
				}
                Box.SetActive(false);
                foreach (GameObject effect in FlyGoldEffects)
                {
                    effect.SetActive(false);
                }
                // Clearing the flag here is what lets OnClick react again once the PVP results are
                // on screen.
                _isPlayingAnimation = false;
            }));
        }));
    }

    /// <summary>
    /// Records the PVE result for the later button choice and EnterNextStage. The reward background
    /// appears after 1.5 s; the hard result is built at once, while the simple one reveals its
    /// stars in a coroutine.
    /// </summary>
    public void PVE_ModeResult(LevelCompleteResult result, int level){
        _modeType = gameModeType.pveMode;
        _pveResult = result;
        _pveLevel = level;
        transform.FindChild("blackMask").gameObject.SetActive(false);
        StartCoroutine(DelayAction(1.5f,
            () => { cachedGameObject.FindDescendant("pveRewardBg").SetActive(true); }));
        if (result.IsHard)
        {
            pveHardResult(result, level);
        }
        else
        {
            StartCoroutine(pveSimpleResult(result));
        }
    }

    /// <summary>
    /// Calls the base handler first and then does nothing while an animation is flagged. Dispatch
    /// uses the clicked object's name.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        if (_isPlayingAnimation)
            return;
        
        switch (btn.name)
        {
            case "btnReturn":               
            case "nextBtn":
                {
                    // Leaving always runs the same order: destroy the PVP camera if there is one,
                    // load the empty scene, disconnect, then rebuild the menus in whereToGo.
                    if (SparkSingleton<ClientBattleManager>.Instance.PVPPlayerCamera != null) {
                        UnityEngine.Object.Destroy(SparkSingleton<ClientBattleManager>.Instance.PVPPlayerCamera.gameObject);
                    }
                    SceneManager.LoadScene("Client_Empty");
                    RMDEMO_Client.Instance.DisConnect();
                    whereToGo();
                    break;
                }
            case "bg":
            case "blackMask":
                {
                    // A first click during the reveal shows every reward and, in PVP, the tip;
                    // only a later click in PVP leaves the screen. In PVE this branch does nothing
                    // else.
                    if (_isShowingItems)
                    {
                        _isShowingItems = false;
                        foreach (GameObject item in _items)
                        {
                            item.SetActive(true);
                        }

                        if (_modeType == gameModeType.pvpMode)
                        {
                            transform.FindChild("tip").gameObject.SetActive(true);
                        }
                    }
                    else if (_modeType == gameModeType.pvpMode)
                    {
                        if (SparkSingleton<ClientBattleManager>.Instance.PVPPlayerCamera != null) {
                            UnityEngine.Object.Destroy(SparkSingleton<ClientBattleManager>.Instance.PVPPlayerCamera.gameObject);
                        }
                        SceneManager.LoadScene("Client_Empty");
                        RMDEMO_Client.Instance.DisConnect();
                        whereToGo();
                    }
                    
                    break;
                }
            case "btnNext":
                {
                    EnterNextStage();
                    break;
                }
        }
    }

    /// <summary>
    /// Closes this menu, then rebuilds the next UI by mode: PVE (mode 0) opens StartMenu, queues
    /// the level-select resources and calls PopLevelSelect when it finishes; PVP removes the
    /// ProCamera2D object and opens the PVP rank menu with the stored results. Guide checks run in
    /// both cases.
    /// </summary>
    private void whereToGo() {
		unpopMe();
        if ((int)_modeType == 0) {
            StartMenuLogic _startMenu = SparkSingleton<UIManager>.Instance.popMenu<StartMenuLogic>("StartMenu", true);
            _startMenu.resoures.Add("Client/UI720/GatesMenu");
            _startMenu.resoures.Add("Client/UI720/Maps/map0");
            _startMenu.resoures.Add("Client/UI720/Maps/map1");
            _startMenu.resoures.Add("Client/UI720/Maps/map2");
            _startMenu.resoures.Add("Client/UI720/Maps/map3");
            _startMenu.onFinished = PopLevelSelect;
        } else {
            if (ProCamera2D.Instance != null) {
                UnityEngine.Object.Destroy(ProCamera2D.Instance.gameObject);
            }
            int rank = SparkSingleton<ClientBattleManager>
                .Instance
                .GetBattleResultById((int)UserData.Instance.id)
                .rank;
            PVPRankMenuLogic pvpRankMenu = SparkSingleton<UIManager>.Instance.popMenu<PVPRankMenuLogic>("PVPRankMenu", true);
            pvpRankMenu.Init(_rankResult, _bountyResult, checkAndTriggerAfterPVPGuides);
            SparkSingleton<AudioManager>.Instance.PlayMusic(AudioManager.MusicType.MainUI);
        }
        //检查新手引导
        SparkSingleton<GuideManager2>.Instance.checkRoleUpgrade();
		SparkSingleton<GuideManager2>.Instance.checkPetUpgrade();
		SparkSingleton<GuideManager2>.Instance.checkEquipWear();
    }

    /// <summary>
    /// Called when StartMenu finishes loading; opens the upper bar, main menu and level select,
    /// then closes StartMenu.
    /// </summary>
    void PopLevelSelect()
    {
        SparkSingleton<UIManager>.Instance.popMenu<UpperBarLogic>("UpperBar", false);
        SparkSingleton<UIManager>.Instance.popMenu("MainMenu",true);
        LevelSelectMenuLogic mBattleMenu = SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu", true);
        mBattleMenu.GetIntoMap(LevelSelectMenuLogic.comesFrom.games);
        SparkSingleton<UIManager>.Instance.unpopMenu("StartMenu");
    }

    private void checkAndTriggerAfterPVPGuides() {
    }

    //simple pve mode result show 
    private IEnumerator pveSimpleResult(LevelCompleteResult _pveSimpleInfo)
    {
        //简单模式获得星星数
        GameObject PVE_SimpleModeStar = this.cachedTransform.FindChild ("PVESimpleMode_Star").gameObject;
        // Simple mode: the easyStar count sets the banner (3 stars picks winPicType[1] and win1,
        // anything else picks winPicType[0] and win2) and the tip text (1, 2, or any other count).
        // Stars then appear 0.5 s apart, so 3 stars add 1.5 s before GetReward runs.
        PVE_SimpleModeStar.SetActive(true);
        int starCount = _pveSimpleInfo.easyStar;
        GameObject wings = cachedGameObject.FindChild("wing");
        wings.SetActive(true);

        GameObject winPicTypeGo = wings.FindChild ("winPicType");
        UI2DSprite _winPicType = winPicTypeGo.GetComponent<UI2DSprite> ();
        //pve简单模式胜利相关
        if (starCount == 3) {
            if (_winPicType) {
                _winPicType.sprite2D = winPicType [1];
            }
            AudioManager.Instance.PlaySound(AudioManager.SoundType.win1);
        } else {
            if (_winPicType) {
                _winPicType.sprite2D = winPicType [0];
            }
            AudioManager.Instance.PlaySound(AudioManager.SoundType.win2);
        }
        UILabel _tips = PVE_SimpleModeStar.FindChild ("tip").GetComponent<UILabel> ();
        _tips.text = starCount == 1 ? "被击倒多次，完成比赛" : starCount == 2 ? "被击倒一次，完成比赛" : "未被击倒，完成比赛";
        //设置星星数量
        for (int i = 0; i < starCount; i++)
        {
            PVE_SimpleModeStar.FindDescendant("star" + i).SetActive(true);
            yield return new WaitForSeconds(0.5f);
        }

        //获得简单模式奖励
        GetReward(_pveSimpleInfo);
    }

    private void pveHardResult(LevelCompleteResult _pveHardInfo, int _level)
    {
        //困难模式获得星星数
        GameObject _PVE_HardModeStar = this.cachedTransform.FindChild ("PVEHardMode_Star").gameObject;
        // Hard mode: the three task ids come from the stage's task0, task1 and task2 entries. A
        // star is lit and its title turned green where TaskCompleteStatus holds 1 at the same
        // index, so that list needs at least 3 entries.
        _PVE_HardModeStar.SetActive(true);
        int _endlessLevel = _level;
        List<int> _todayTasksIndex = new List<int>(_pveHardInfo.TaskCompleteStatus);//save the completeStatus after pve game by today tasks array
        OneStageConfig OneEndlessConfig = StageConfig.Instance[_endlessLevel];
        List<int> _todayTasksId = new List<int> {OneEndlessConfig.task0[0],OneEndlessConfig.task1[0],OneEndlessConfig.task2[0]};
        int starCount = 0;
        for (int i = 0; i < 3; i++)
        {
            OneQuest _todayThreeQuests = Quest4stage.Instance[_todayTasksId[i].ToString()];
            GameObject _oneStar = _PVE_HardModeStar.FindChild ("star" + i);
            UILabel _tips = _oneStar.FindChild("title").GetComponent<UILabel>();
            _tips.text = _todayThreeQuests.display;
            if (_todayTasksIndex[i] == 1)
            {
                starCount++;
                _oneStar.FindDescendant("star").SetActive(true);
                _tips.color = Color.green;
            }
        }

        //根据得星数设置比赛结果
        GameObject wings = cachedGameObject.FindDescendant ("wing");
        // The banner follows the same rule as simple mode: only all three tasks done picks the
        // better sprite and sound.
        wings.SetActive(true);

        GameObject winPicTypeGo = wings.FindChild ("winPicType");
        UI2DSprite _winPicType = winPicTypeGo.GetComponent<UI2DSprite> ();
        if (starCount == 3)
        {
            AudioManager.Instance.PlaySound(AudioManager.SoundType.win1);
            if (_winPicType) {
                _winPicType.sprite2D = winPicType [1];
            }
        }
        else
        {
            AudioManager.Instance.PlaySound(AudioManager.SoundType.win2);
            if (_winPicType) {
                _winPicType.sprite2D = winPicType [0];
            }
        }
        GetReward(_pveHardInfo);
    }

    /// <summary>
    /// Shows the local player's points and the change in points. An unfinished match counts as rank
    /// 10, so only finishers placed 0 to 2 change the banner, and only rank 0 gets the better
    /// sprite.
    /// </summary>
    private void pvpRankResult(RankPVPResult _rankResult){
        //get pvpPoint & pointAdd
        var mobaPointGo = cachedGameObject.FindDescendant("point");
        mobaPointGo.SetActive(true);
        UILabel pvpPoint = mobaPointGo.FindChild("pvpPoint").GetComponent<UILabel>();
        UILabel pointAdd = mobaPointGo.FindChild("addPoint").GetComponent<UILabel>();
        MatchDataExtra selfMatch = _rankResult.matchDatas.First(s=> s.id == (int)UserData.Instance.id);
        bool _isFinish = selfMatch.finished;
        int _rank = _isFinish ? selfMatch.finishOrder : 10;

        if (_rank < 3)
        {
            GameObject winPlayerGo = Wing.FindChild("winPicType");
            UI2DSprite _winPicType = winPlayerGo.GetComponent<UI2DSprite>();

            if (_rank == 0)
            {
                if (_winPicType)
                {
                    _winPicType.sprite2D = winPicType[1];
                }
                AudioManager.Instance.PlaySound(AudioManager.SoundType.win1);
            }
            else {
                if (_winPicType)
                {
                    _winPicType.sprite2D = winPicType[0];
                }
                AudioManager.Instance.PlaySound(AudioManager.SoundType.win2);
            }
        }

        pvpPoint.text = selfMatch.point.ToString();
        // A positive change gets a leading plus sign: 5 shows "+5", while 0 and -3 show as they
        // are.
        pointAdd.text = selfMatch.pointAdd <= 0 ? selfMatch.pointAdd.ToString() : "+" + selfMatch.pointAdd;

    }
    /// <summary>
    /// Casual PVP plays a win sound for a finishing order of 0 (win1) or 1 to 3 (win2), then wraps
    /// the player's rewards, with no equipment, in a LevelCompleteResult so that GetReward can show
    /// them.
    /// </summary>
    private void pvpCasualResult(BountyPVPResult _bountyResult){
        MatchDataExtra selfMatch = _bountyResult.matchDatas.First(s=> s.id == (int)UserData.Instance.id);

        int _rank  = selfMatch.finished ? selfMatch.finishOrder: 10;
        if (_rank <= 3)
        {
            if (_rank == 0)
            {
                AudioManager.Instance.PlaySound(AudioManager.SoundType.win1);
            } else {
                AudioManager.Instance.PlaySound(AudioManager.SoundType.win2);
            }
        }

        LevelCompleteResult result = new LevelCompleteResult()
        {
            Rewards = selfMatch.Rewards,
            Equips = null
        };

        GetReward(result);
    }

    /// <summary>
    /// Fills the experience bar for the current level span. Example: previous level needs 100, this
    /// level needs 300, player has 150 and gains 100: the bar starts at 0.25, aims for 0.75, and
    /// since 250 is below 300 the level does not change.
    /// </summary>
    IEnumerator setCurExpInfo(int expCount)
    {
        GameObject expObj = cachedGameObject.FindDescendant("Exp");
        expObj.SetActive(true);
        UISlider expSlider = expObj.FindDescendant("expSlider").GetComponent<UISlider>();
        UILabel userLvTxt = expObj.FindDescendant("userLevel").GetComponent<UILabel>();
        UILabel expTxt = expObj.FindChild("currentAddEXP").GetComponent<UILabel>();
        expTxt.text = "+" + expCount;

        int currentLv = UserData.Instance.level;

        int lastLevelExp = AccountLevelConfig.Instance.GetExp(UserData.Instance.level - 1);

        int currentLevelExp = AccountLevelConfig.Instance.GetExp(UserData.Instance.level);

        int currentExp = UserData.Instance.exp;

        int afterExp = UserData.Instance.exp + expCount;

        float currentExpPercent = (float)(currentExp-lastLevelExp)/(float)(currentLevelExp-lastLevelExp);

        float afterExpPercent = (float)(afterExp-lastLevelExp)/(float)(currentLevelExp-lastLevelExp);
        // The level label shows the stored level plus one.
        userLvTxt.text = "Lv." + (currentLv + 1);
        expSlider.value = currentExpPercent;

        if ((int)_modeType == 0) {
            SparkSingleton<RMDEMO_Manager>.Instance.CheckPopMenu();
        }
        // Only the difference between the two fractions is passed on, because the slider animation
        // adds to its current value.
        yield return StartCoroutine(displayAddExp(expSlider,afterExpPercent - currentExpPercent, (afterExp >= currentLevelExp),userLvTxt,currentLv));
    }

    /// <summary>
    /// Waits 0.5 s, shows the first effect and grows the slider by afterVal, passing a 1 s
    /// duration. After 1 s it raises the label one more level with the second effect if the gain
    /// reached the level threshold, and 1 s later hides the first effect.
    /// </summary>
    IEnumerator displayAddExp(UISlider expSlider, float afterVal, bool isLvChange, UILabel userLvtxt, int level)
    {
        GameObject effect_1 = expSlider.transform.FindChild("effect_1").gameObject;

        yield return new WaitForSeconds(0.5f);
        effect_1.gameObject.SetActive(true);
        StartCoroutine(expSlider.sliderAdd(afterVal, 1f,true));
        yield return new WaitForSeconds(1f);

        if (isLvChange){
            userLvtxt.text = "Lv." + (level + 1 + 1);
            GameObject effect2 = expSlider.transform.FindChild("effect_2").gameObject;
            effect2.SetActive(true);
        }
        
        yield return new WaitForSeconds(1f);
        effect_1.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clones the reward template once per equipment item and once per shown bag item under the
    /// grid, all hidden and collected in _items for DelayShowItems. Equipment always shows quantity
    /// "1". Bag item 10007 starts the experience bar instead of making an icon, and 10006 is left
    /// out here.
    /// </summary>
    private void GetReward(LevelCompleteResult result)
    {
        _items = new List<GameObject>();

        List<EquipData> _getequips = result.Equips;
        List<BagItem> _getitems = result.Rewards;

        var _rewardGrid = cachedGameObject.FindChild("rewardsGrid").GetComponent<UIGrid>();

        GameObject _item = cachedGameObject.FindChild("rewardItemPrefarb");

        if (_getequips != null)
        {
            for (int i = 0; i < _getequips.Count; i++)
            {
                var rewardItem = _item.Clone();
                UILabel qualityLabel = rewardItem.FindChild("quality").GetComponent<UILabel>();
                OneEquipConfig oneEquipInfo = EquipConfig.Instance[_getequips[i].equip.ToString()];
                GameObject goIcon = ItemConfig.Instance.GetItemIconPrefab(oneEquipInfo.itemId.ToString());
                rewardItem.GetComponent<UIShowItemInfo>().itemID = oneEquipInfo.itemId;
                rewardItem.GetComponent<UIButton>().tweenTarget = rewardItem;
                qualityLabel.text = "1";
                goIcon.setParent (rewardItem.transform, 1f);
                rewardItem.setParent (_rewardGrid.transform, 1f);
                rewardItem.SetActive(false);

                _items.Add(rewardItem);
            }
        }
        if (_getitems != null)
        {
            bool showEXP = false;
            for (int i = 0; i < _getitems.Count; i++)
            {
                if (_getitems[i].id == 10007)
                {
                    showEXP = true;
                    m_ExpFull.SetActive(false);
                    StartCoroutine(setCurExpInfo(_getitems[i].quantity));
                    continue;
                }
                if (_getitems[i].id == 10006)
                    continue;
                var rewardItem = _item.Clone();
                UILabel qualityLabel = rewardItem.FindChild("quality").GetComponent<UILabel>();
                GameObject goIcon = ItemConfig.Instance.GetItemIconPrefab(_getitems[i].id.ToString());
                rewardItem.GetComponent<UIShowItemInfo>().itemID = _getitems[i].id;
                rewardItem.GetComponent<UIButton>().tweenTarget = rewardItem;
                qualityLabel.text = _getitems[i].quantity.ToString();
                goIcon.setParent(rewardItem.transform, 1f);

                rewardItem.setParent(_rewardGrid.transform, 1f);
                rewardItem.SetActive(false);

                _items.Add(rewardItem);
            }
            // In PVP type 6 with no experience reward, m_ExpFull is shown in place of the
            // experience bar.
            if (pvpType == 6 && !showEXP) { //六门炮（休闲模式）已满级情况...
                m_ExpFull.SetActive(true);
            }
        }
        // Asks the grid to lay out the new children before the reveal begins.
        _rewardGrid.repositionNow = true;

        StartCoroutine(DelayShowItems());
    }

    /// <summary>
    /// Reveals rewards 0.5 s apart, so four items take 2 s. PVP then shows the tip. PVE shows next
    /// stage and return for a non-hard level from 0 to 3; any other PVE result gets only the
    /// confirm button.
    /// </summary>
    IEnumerator DelayShowItems()
    {
        _isShowingItems = true;
        foreach(GameObject item in _items)
        {
            item.SetActive(true);
            yield return new WaitForSeconds(0.5f);
        }
        _isShowingItems = false;
        if (_modeType == gameModeType.pvpMode)
        {
            transform.FindChild("tip").gameObject.SetActive(true);
            BtnConfirm.SetActive(false);
        }
        else
        {
            transform.FindChild("tip").gameObject.SetActive(false);
            if(!_pveResult.IsHard && _pveLevel >= 0 && _pveLevel <= 3)
            {
                BtnConfirm.SetActive(false);
                BtnNextStage.SetActive(true);
                BtnReturn.SetActive(true);
            }
            else
            {
                BtnConfirm.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Waits the given seconds and then runs the callback if there is one; a time of 0 still waits
    /// until a later frame.
    /// </summary>
    IEnumerator DelayAction(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Asks the server to enter the next level (_pveLevel + 1) with the same difficulty. On success
    /// it stores stamina and the level token, clears the UI and opens the loading menu; for
    /// example, level 2 loads "Map_0_3". A failure shows the server message in a floating bar.
    /// </summary>
    private void EnterNextStage()
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.enterLevel(0, _pveLevel + 1, _pveResult.IsHard, (reqCompleted, result) =>
        {
            if (result.Success)
            {
                UserData.Instance.hp = result.Stamia;
                ClientBattleManager.LevelToken = result.Token;
                URExtensions.UnloadMainMenuUI(SparkSingleton<UIManager>.Instance);
                SparkSingleton<UIManager>.Instance.unpopAll();
                // A roll from 0 to 99 gives even odds between the text tip and the image tip on
                // the loading screen.
                int randomIndex = UnityEngine.Random.Range(0, 100);
                LoadingSceneMenuLogic sceneLoadingMenu =
                    SparkSingleton<UIManager>.Instance.popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu", true);
                sceneLoadingMenu.sceneName = "Map_" + 0 + "_" + (this._pveLevel + 1);
                sceneLoadingMenu.level = UserData.Instance.bestLevel;
                if (randomIndex < 50)
                {
                    sceneLoadingMenu.isShowCenterTextTip = true;
                }
                else
                {
                    sceneLoadingMenu.isShowImgTipMenu = true;
                }
                SparkSingleton<RMDEMO_Manager>.Instance.CheckTail();
                SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpHero();
                SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpPet();
                SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpProp();
                SparkSingleton<UIManager>.Instance.unpopMenu("GatesMenu");
                SparkSingleton<UIManager>.Instance.unpopMenu("MainMenu");
                // Set before unpopMe so that closing this menu does not reload the UI scene over
                // the loading screen.
                this.reloadUISceneWhenUnpop = false;
                unpopMe();
                }
            else
            {
                URExtensions.FloatBar(SparkSingleton<UIManager>.Instance, result.Message);
            }
        }));

    }

    /// <summary>
    /// Waits 1.5 s, plays "win" or "lose" on the given animator, then waits for that animation to
    /// finish.
    /// </summary>
    IEnumerator PlayAnimation(Animator _anim, bool _isWin)
    {
        Debug.Log("比赛结果：" + _isWin);

        yield return new WaitForSeconds(1.5f);

        if (_isWin)
        {
            _anim.Play("win");
        }
        else
        {
            _anim.Play("lose");
        }

        yield return new WaitForAnimation(_anim);

    }

    /// <summary>
    /// Removes the coin object when the menu is destroyed, since Init reparented it here and it may
    /// still exist elsewhere.
    /// </summary>
    void OnDestroy(){
        if (VictoryCoin) {
            Destroy(VictoryCoin);
        }
    }
}
