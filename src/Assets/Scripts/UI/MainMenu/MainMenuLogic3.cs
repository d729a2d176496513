/*
 * Drives the main menu screen: on start and whenever the menu regains focus, it refreshes the
 * player's name, head image, level, experience bar and attack, rebuilds the front-view hero model
 * if the selected hero changed, and decides whether the first-purchase button shows. A coroutine
 * waits for the friend group ranking data and then builds up to four clickable ranking entries
 * under a grid. OnClick routes each button name to the menu that button opens, and PlayClickSound
 * picks a sound from the same names. Several bottom buttons record their name in a static field
 * shared by every instance of this menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class MainMenuLogic3 : URMenuBase
{
    public UI2DSprite ImgHead;
    public UILabel TxtName;
    public UILabel TxtLvl;
    public UILabel TxtLvlPercent;
    public UILabel TxtAtk;
    public UISlider SliderLvl;
    public Transform HeroHolder;
    public RedIconMail MailIcon;
    public UIGrid RankingGrid;
    public GameObject RankingItemPref;
    public Sprite[] CrownSprites;
    public GameObject WaitLayer;
    public GameObject OpenLayer;
    public Sprite[] SpriteUnit;
    public GameObject ImgSelected;
    public GameObject[] BottomBtns;
    public GameObject unlock1;
    public GameObject unlock2;
    public GameObject[] btnState;
    public Transform finalMatchTitle;

    public GameObject m_FirstBuyBtn;

    public GameObject firstActivity24;

    public GameObject unlockUltimate;

    //目前选中的Btn
    private static string _selectedBtnName = null;

    //下栏功能选中时FontColor变色
    private static Color[] _selectedFontColor = new Color[] { new Color(16f / 255f, 29f / 255f, 200f / 255f, 255f / 255f), new Color(217f / 255f, 76f / 255f, 92f / 255f, 255f / 255f) };

    /// <summary>
    /// Pairs by index with _selectedFontColor, two colors each, with components given as 0–255
    /// values divided by 255.
    /// </summary>
    private static Color[] _normalFontColor = new Color[] { new Color(52f / 255f, 54f / 255f, 97f / 255f, 255f / 255f), new Color(53f / 255f, 8f / 255f, 107f / 255f, 255f / 255f) };

    public GameObject m_btnWeiChat;

    #region URMenuBase
    /// <summary>
    /// Puts the battle manager in PVE mode and subscribes to level-up notifications before filling
    /// the view. The knapsack menu is closed first, and the ranking list is built in a coroutine
    /// because it has to wait for its data.
    /// </summary>
    public override void onStart()
    {
        base.onStart();
        SparkSingleton<ClientBattleManager>.Instance.IsPVE = true;
        SparkNotification.Instance.AddListener(this, ExpManager.EVENT_ON_LEVEL_UP);

        SparkSingleton<UIManager>.Instance.unpopMenu<KnapsackMenuLogic>();
        SetUserInfo();
        InitBtn();
        StartCoroutine(InitRankingList());
        SparkSingleton<RMDEMO_Manager>.Instance.CheckPopMenu();
    }

    /// <summary>
    /// The first-purchase button stays visible while nothing has been spent or while the pet with
    /// configId 510 is not both owned and unlocked. It is hidden only when both conditions are met.
    /// This runs again on focus and after the first-buy menu's fragment button fires.
    /// </summary>
    void InitBtn()
    {
        if (UserData.Instance.costRMB == 0)
        {
            m_FirstBuyBtn.SetActive(true);
        }
        else if (!UserData.Instance.Pets.Any(h => h.configId == 510 && h.unlocked))
        {
            m_FirstBuyBtn.SetActive(true);
        }
        else
        {
            m_FirstBuyBtn.SetActive(false);
        }
    }

    /// <summary>
    /// HeroHolder follows focus, so the hero model shows only while this menu is on top. On
    /// regaining focus, the hero model, user info, mail badge and first-buy button are refreshed,
    /// and the upper bar is shown again.
    /// </summary>
    public override void OnMenuFocusChange(bool isCurrentFocus)
    {
        HeroHolder.gameObject.SetActive(isCurrentFocus);
        base.OnMenuFocusChange(isCurrentFocus);

        if (isCurrentFocus)
        {
            StartCoroutine(SetAnimation());
            SetUserInfo();
            MailIcon.onNewMail(new SparkEvent());
            StartCoroutine(checkGuideLater());

            HeroHolder.GetComponent<SpineWidget>().UpdateWidget();
            InitBtn();

            if (UpperBarLogic.Instance != null)
            {
                UpperBarLogic.Instance.hideMe(false);
            }
        }
    }

    IEnumerator checkGuideLater()
    {
        yield return new WaitForSeconds(1);
    }

    #endregion URMenuBase

    #region private functions
    /// <summary>
    /// The level label shows level + 1. Progress is experience earned past the previous level's
    /// cumulative total, divided by the experience this level needs. With exp 130, GetExp(level -
    /// 1) = 100 and GetLevelUpExp = 60, the slider is 0.5 and the label reads 50%.
    /// </summary>
    void SetUserInfo()
    {
        UserData ud = UserData.Instance;
        TxtName.text = ud.name;
        ImgHead.sprite2D = UserConfig.Instance.GetUserImg();
        TxtLvl.text = (ud.level + 1).ToString();
        int exp = ud.exp - AccountLevelConfig.Instance.GetExp(ud.level - 1);
        int levelUp = AccountLevelConfig.Instance.GetLevelUpExp(ud.level);
        TxtAtk.text = SparkSingleton<UserAttrManager>.Instance.UserAttack.ToString();
        SliderLvl.value = (float)exp / levelUp;

        // Below 10% one decimal is kept, so 0.042 reads 4.2% instead of 0%. From 10% up the value
        // is truncated, so 0.578 reads 57%.
        if (SliderLvl.value < 0.1f)
        {
            TxtLvlPercent.text = (SliderLvl.value * 100).ToString("f1") + "%";
        }
        else
        {
            TxtLvlPercent.text = ((int)(SliderLvl.value * 100)).ToString() + "%";
        }
    }

    /// <summary>
    /// Config id of the hero model currently built under HeroHolder. It starts at 0, so the first
    /// SetAnimation call builds a model unless currentHeroCfg is also 0.
    /// </summary>
    private int currentShowHeroCfg = 0;

    /// <summary>
    /// Does nothing when the selected hero is unchanged. Otherwise it destroys the old model and
    /// clones the front-view prefab whose path is the hero view name plus "Front".
    /// </summary>
    IEnumerator SetAnimation()
    {
        if (currentShowHeroCfg == UserData.Instance.currentHeroCfg)
        {
            yield break;
        }
        HeroHolder.DestroyAllChildrenImmediate();
        var heroName = HeroConfigData.Instance.GetHeroViewName(UserData.Instance.currentHeroCfg, 1);
        GameObject heroViewObject = Resources.Load<GameObject>("Client/Character/FrontView/" + heroName + "Front").Clone();
        heroViewObject.setParent(HeroHolder);

        // Every model except HeroNWater is hidden for 0.1 seconds and then re-enabled, before the
        // cached id is updated.
        if (heroName != "HeroNWater")
        {
            heroViewObject.SetActive(false);
            yield return new WaitForSeconds(0.1f);
            heroViewObject.SetActive(true);
        }

        // The id is recorded only after the optional wait, so a second call during that 0.1
        // seconds still sees the old id and rebuilds the model.
        currentShowHeroCfg = UserData.Instance.currentHeroCfg;
    }

    /// <summary>
    /// The template item is hidden so that only its clones appear. The loop then polls once per
    /// frame until FriendGroupList exists.
    /// </summary>
    IEnumerator InitRankingList()
    {
        RankingItemPref.SetActive(false);
        while (PlayerRankManager.FriendGroupList == null)
        {
            yield return null;
        }
        // Keeps the local user plus members whose friend relation is 1, then sorts by
        // pvpBlackManCoinTotal in descending order: totals 50, 80, 20 become 80, 50, 20.
        var dataList = PlayerRankManager.FriendGroupList.members.Where(info => info.id == UserData.Instance.id || info.id.GetFriendRelation() != null && info.id.GetFriendRelation().relation == 1).ToList();
        dataList.Sort((x, y) => y.pvpBlackManCoinTotal - x.pvpBlackManCoinTotal);

        // At most four entries are created, and fewer members end the loop early.
        for (int i = 0; i < 4; i++)
        {
            if (i >= dataList.Count)
                break;

            var newItem = RankingItemPref.Clone();
            // Each item is named by player id so that SetUserRankingFace can find the user's own
            // entry later.
            newItem.name = dataList[i].id.ToString();

            newItem.SetActive(true);
            newItem.transform.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = ((int)dataList[i].id).GetPlayerFace();
            // The crown at index i marks rank i + 1. Ranks beyond the CrownSprites array get a
            // null sprite.
            newItem.transform.FindChild("Ranking").GetComponent<UI2DSprite>().sprite2D = CrownSprites.Length > i ? CrownSprites[i] : null;
            // A 75 by 75 collider is added so the item can receive the click that opens the rank
            // menu.
            var col = newItem.AddComponent<BoxCollider>();
            col.size = new Vector3(75, 75, 1);
            UIEventListener.Get(newItem).onClick = (btn) =>
            {
                SparkSingleton<UIManager>.Instance.popMenu<RankMenuLogic>("RankMenu");
            };
            newItem.setParent( RankingGrid.transform);
        }

        // Tells the grid to lay out the newly parented items.
        RankingGrid.repositionNow = true;
    }

    /// <summary>
    /// Refreshes the face icon on the local user's ranking entry, found by GameObject name. It
    /// stops after the first match and changes nothing if the user has no entry.
    /// </summary>
    public void SetUserRankingFace(int index)
    {
        var tran_list = RankingGrid.GetChildList();
        foreach (var tran in tran_list)
        {
            if (tran.gameObject.name == UserData.Instance.id.ToString())
            {
                tran.transform.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = ((int)UserData.Instance.id).GetPlayerFace();
                return;
            }
        }
    }
    #endregion

    #region callback functions
    /// <summary>
    /// Clicks are ignored while disabled or while the menu fades out. Otherwise the base handler
    /// runs before the dispatch by button name.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable)
            return;
        if (isFadeOut)
            return;
        base.OnClick(btn);

        switch (btn.name)
        {
            case "btnRank"://升级排行
                SparkSingleton<UIManager>.Instance.popMenu<RankMenuLogic>("RankMenu");

                break;
            case "btnUltimateRank"://豪杰排行
                // Both ultimate rank buttons open the rank menu on tab index 2.
                RankMenuLogic rankLogic = SparkSingleton<UIManager>.Instance.popMenu<RankMenuLogic>("RankMenu");
                rankLogic.InitTabIndex = 2;
                break;
            case "btnUltimateRankNow"://豪杰排行
                RankMenuLogic rankLogic2 = SparkSingleton<UIManager>.Instance.popMenu<RankMenuLogic>("RankMenu");
                rankLogic2.InitTabIndex = 2;
                break;
            case "btnUltimateHelp"://豪杰玩法
                SparkSingleton<UIManager>.Instance.popMenu("UltimateGameRule");
                break;
            case "btnPVE":
                // The start menu preloads the level select menu and four map resources, then calls
                // PopLevelSelect. This menu drops focus right away, which also hides the hero
                // model.
                var sl = SparkSingleton<UIManager>.Instance.popMenu<StartMenuLogic>("StartMenu");
                //Loading资源预加载:关卡界面
                sl.resoures.Add("Client/UI720/GatesMenu");
                sl.resoures.Add("Client/UI720/Maps/map0");
                sl.resoures.Add("Client/UI720/Maps/map1");
                sl.resoures.Add("Client/UI720/Maps/map2");
                sl.resoures.Add("Client/UI720/Maps/map3");
                sl.onFinished = PopLevelSelect;
                OnMenuFocusChange(false);
                break;

            case "btnLadder":
                SparkSingleton<UIManager>.Instance.popMenu("SeasonTaskMenu");
                break;
            case "btnBounty":
                SparkSingleton<UIManager>.Instance.popMenu("GoldCupSubMenu");
                break;
            case "btnBraw":
                {
                    // Below level 15 a common popup is shown, and the method returns before the
                    // main menu is added to the upper bar's back log.
                    if (UserData.Instance.level < 15)
                    {
                        URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "队伍等级提升后开放");
                        return;
                    }
                    UpperBarLogic.Instance.addBackLog("MainMenu");
                }
                break;
            case "btnUltimate":
                SparkSingleton<UIManager>.Instance.popMenu("UltimateGame");
                // Opening the ultimate game also calls the unlock marker's tag-click handler.
                unlockUltimate.GetComponent<UnlockDisplayEvent>().OnTagClike();
                break;

            case "personalInfo":
                PlayerInfomationLogic pim = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu");
                pim.UpperBarStartHide = false;
                pim.InitSelf();
                break;
            case "btnTask":
                SparkSingleton<UIManager>.Instance.popMenu<TaskMenuLogic2>("TaskMenu");
                break;
            case "btnAchievement":
                break;
            case "btnMail":
                SparkSingleton<UIManager>.Instance.popMenu<MailMenu>("MailMenu");
                break;
            case "btnSystem":
                SparkSingleton<UIManager>.Instance.popMenu<SystemSettingLogic>("SystemSetMenu");
                break;
            case "btnShop":
                // Bottom-bar buttons store their name in the static _selectedBtnName before
                // opening their menu.
                _selectedBtnName = btn.name;
                SparkSingleton<UIManager>.Instance.popMenu("ShopMenu20");
                break;
            case "btnAct":
                ActivityMenuLogic2.menindex = 0;
                SparkSingleton<UIManager>.Instance.popMenu<ActivityMenuLogic2>("ActivityMenu02");
                break;
            case "btnCharacter":
                _selectedBtnName = btn.name;
                SparkSingleton<UIManager>.Instance.popMenu("HeroMenu");
                break;
            case "btnEquip":
                _selectedBtnName = btn.name;
                SparkSingleton<UIManager>.Instance.popMenu<EquipmentMenuLogic>("EquipmentMenu").Init(-1);
                break;
            case "btnProp":
                _selectedBtnName = btn.name;
                SparkSingleton<UIManager>.Instance.popMenu("PropUnlockMenu");
                break;
            case "btnMounts":
                _selectedBtnName = btn.name;
                PopPetMenu();
                break;
            case "btnBag":
                _selectedBtnName = btn.name;
                // A knapsack menu is popped only when none is open, so a click while one exists
                // does nothing more.
                if (SparkSingleton<UIManager>.Instance.getMenu<KnapsackMenuLogic>() == null)
                    SparkSingleton<UIManager>.Instance.popMenu<KnapsackMenuLogic>("KnapsackMenu");
                break;
            case "btnTail":
                _selectedBtnName = btn.name;
                ShopMenuLogic sml = SparkSingleton<UIManager>.Instance.popMenu<ShopMenuLogic>("ShopMenu");
                sml.switchTo("Hero");
                // The shop is switched to its Hero tab and given the current hero's config id.
                sml.heroCfgId = UserData.Instance.CurrentHero.configID;
                break;
            case "btnBox":
                _selectedBtnName = btn.name;
                SparkSingleton<UIManager>.Instance.popMenu("BoxShopMenu");
                break;

            case "PVPDebug":
                SparkSingleton<UIManager>.Instance.popMenu("BlacKManDebug");
                break;

            case "btnFirstBuy":
                // InitBtn is handed over as the callback, so the first-buy button's visibility is
                // checked again when BtnGetFragmentClicked fires.
                SparkSingleton<UIManager>.Instance.popMenu<FirstBuyMenu>("FirstBuyMenu").BtnGetFragmentClicked = InitBtn;
                break;

            case "btnWeChat":
                SparkSingleton<UIManager>.Instance.popMenu<WeChatMenu>("WeChatMenu");
                break;

            case "btn24hourActivity":
                SparkSingleton<UIManager>.Instance.popMenu<First24hourMenu>("First24hourAvtMenu");
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Picks a sound per button name. The ladder, ultimate and PVE buttons play none, and any other
    /// name falls back to the base sound.
    /// </summary>
    public override void PlayClickSound(GameObject btn)
    {
        if (btn.name == "btnSystem")
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.setting);
        }
        else if (btn.name == "btnMail")
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.mail);
        }
        else if (btn.name == "btnShop")
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.shop);
        }
        else if (btn.name == "btnEquip")
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.equipment);
        }
        else if (btn.name == "btnProp")
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.prop);
        }
        else if (btn.name == "btnAct" || btn.name == "btnBag" || btn.name == "btnTask")
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.open);
        }
        else if (btn.name == "btnLadder" || btn.name == "btnUltimate" || btn.name == "btnPVE")
        {
            //不播放
        }
        else
        {
            base.PlayClickSound(btn);
        }
    }

    #endregion

    #region OnClick functions

    /// <summary>
    /// Runs when the start menu finishes preloading. It opens the level select menu into its map
    /// view, flagged as coming from the main menu, and then closes the start menu.
    /// </summary>
    void PopLevelSelect()
    {
        SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu").GetIntoMap(LevelSelectMenuLogic.comesFrom.mainMenu);
        SparkSingleton<UIManager>.Instance.unpopMenu("StartMenu");
    }

    /// <summary>
    /// Opens the named menu, adds the main menu to the upper bar's back log and deactivates this
    /// menu's object before returning the new menu.
    /// </summary>
    T PopMenu<T>(string name) where T : MenuBase
    {
        var menu = SparkSingleton<UIManager>.Instance.popMenu<T>(name);
        UpperBarLogic.Instance.addBackLog("MainMenu");
        gameObject.SetActive(false);
        return menu;
    }

    /// <summary>
    /// Returns without opening the pet menu while bestLevel is negative.
    /// </summary>
    void PopPetMenu()
    {
        if (UserData.Instance.bestLevel < 0)
            return;

        SparkSingleton<UIManager>.Instance.popMenu("PetMenu");
    }

    #endregion

    /// <summary>
    /// Hides the base Update with new. The Escape key reaches the SDK release call only while this
    /// menu is the UI manager's current menu.
    /// </summary>
    new public void Update()
    {
        if (SparkSingleton<UIManager>.Instance.CurrentMenu == this)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SparkSingleton<SparkSDKManager>.Instance.sdk.release();
            }
        }

    }
}
