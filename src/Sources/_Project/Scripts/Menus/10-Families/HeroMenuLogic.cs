/*
 * Runs the hero screen. On start it fills a vertical grid with one toggle per configured hero and
 * maps each toggle to its hero config id in Toggle2HeroCfg. It then shows the selected hero's
 * stars, stats, skills, equipment and buttons. Picking a toggle goes through OnHeroToggled, which
 * rebuilds the panel, model and skins and asks the server to make that hero the battle hero.
 * Enchant, evolve, unlock and buy requests run as REST client coroutines; their success callbacks
 * update UserData locally and usually rerun InitHeroInfo so the panel matches. _currentHeroCfg is
 * the shared state every handler reads, and InitHeroInfo must run after it changes because it also
 * stops, and may restart, the expiry countdown coroutine.
 */
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;
using System;
using RalbeTia;
using System.Collections;
using RalbeTia.GameConfig;
using UnityEngine;

/// <summary>
/// 英雄界面逻辑
/// </summary>
public partial class HeroMenuLogic : URMenuBase
{
    /// <summary>
    /// When it is not -1, InitHeroList opens on this hero instead of the user's current battle
    /// hero. The value -1 means there is no override.
    /// </summary>
    public int ScrollToHeroCfg = -1;

    #region 1-对象变量

    public GameObject m_HeroPrefab;
    public UILabel m_HeroName;
    public UILabel m_HeroLevel;
    /// <summary>
    /// m_Stars is indexed with the same loop index as m_StarsBg in InitHeroInfo, so it must be at
    /// least as long as m_StarsBg.
    /// </summary>
    public GameObject[] m_Stars;
    public GameObject[] m_StarsBg;
    public UIGrid HeroGrid;
    public UIGrid StarGrid;
    //消耗
    public UILabel txtFragment;
    public GameObject m_BtnEvo;
    //能力值
    public UILabel TxtFighting;
    public UILabel TxtFightingUp;
    public UILabel TxtATK;
    public UILabel TxtATKUp;
    public UILabel TxtEndurance;
    public UILabel TxtEnduranceUp;
    public UILabel TxtSpeed;
    public UILabel TxtSpeedUp;
    //技能
    public UI2DSprite m_UniqueIcon;
    public UI2DSprite m_SkillIcon1;
    public UI2DSprite m_SkillIcon2;
    //消耗钱俩
    public UILabel TxtGold;
    public UILabel TxtDiamond;
    //操作Btn
    public GameObject m_btnEnchant;
    public GameObject btnBuy;
    public GameObject BtnBuy2;

    public UIShowHeroUpgradeIcon m_ShowHeroUp;
    public UIShowHeroEvoIcon m_ShowHeroEvo;

    public UIShowAttactUp m_AttactUpEffect;
    //public property
    public UIScrollView sv;

    public UI2DSprite HeroViewHolder;
    public GameObject enchatEffect;
    public GameObject evoEffect;
    public GameObject unlockEffect;

    //英雄装备
    public GameObject equips;

    public Sprite canUpgrade;
    public Sprite canEvo;
    #endregion

    #region 2-对象方法（实现onStart和unpopMe）

    /// <summary>
    /// Filled only in InitHeroList and read by every handler that needs to turn a toggle into a
    /// hero id or a hero id into a toggle. MoveToHero treats a hero's position in Values as its
    /// grid row.
    /// </summary>
    private Dictionary<UIToggle, int> Toggle2HeroCfg = new Dictionary<UIToggle, int>();
    /// <summary>
    /// InitHeroInfo clears this flag. OnEnable refreshes the info panel only once the flag is
    /// false, that is, after the panel has been built at least once.
    /// </summary>
    private bool isInit = true;

    public override void onStart()
    {
        base.onStart();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpHero();
        isInit = true;
        // The iterator is created before InitHeroList because InitHeroInfo calls StopCoroutine on
        // this field every time. Creating an iterator does not run its body, so no hero lookup
        // happens here.
        _countDownPropTime = CountDownPropTime();
        InitHeroList();

        InitListener();
        SparkSingleton<RMDEMO_Manager>.Instance.CheckPopMenu();
    }

    private void InitListener()
    {
        // Hooks up the four equipment slots by their names equip_0 to equip_3. OnEquipItemClick
        // later parses the digit after the underscore from the same name, so the scene names must
        // keep this form.
        for (var i = 0; i < 4; i++)
        {
            var equip = equips.FindChild("equip_" + i);
            var uie = UIEventListener.Get(equip);
            uie.onClick += OnEquipItemClick;
        }

        var uieBtnBuy2 = UIEventListener.Get(BtnBuy2);
        uieBtnBuy2.onClick += OnBtnBuy2Click;
    }

    private void InitHeroList()
    {
        // Config keys are strings. The entry keyed "199" is removed so that it never gets a
        // toggle.
        var allHeroCfgs = HeroConfigData.Instance.Keys.ToList();
        allHeroCfgs.Remove(199.ToString());

        var star = 1;
        var unlocked = false;
        var y = 0f;
        for (var i = 0; i < allHeroCfgs.Count; i++)
        {
            // int.Parse throws if a config key is not numeric.
            int cfg = int.Parse(allHeroCfgs[i]);
            var hd = UserData.Instance.GetHeroDataByCfgId(cfg);
            // A hero counts as owned if it has either a permanent or a time-limited unlock. Owned
            // heroes use their own star and unowned heroes use the config's base star, and that
            // star picks the icon variant through GetHeroViewName.
            if (hd != null && (hd.unlocked || hd.expireUnlocked))
            {
                star = hd.star;
                unlocked = true;
            }
            else
            {
                star = HeroConfigData.Instance.GetOneHeroSpecData(cfg).star;
                unlocked = false;
            }

            var viewName = HeroConfigData.Instance.GetHeroViewName(cfg, star);
            var go = m_HeroPrefab.Clone();
            go.SetActive(true);
            go.setParent(HeroGrid.transform, 1);

            go.transform.Find("icon").GetComponent<UI2DSprite>().sprite2D =
                SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon(viewName);
            go.transform.Find("icon").GetComponent<UI2DSprite>().MakePixelPerfect();
            go.transform.Find("Lock").gameObject.SetActive(!unlocked);
            go.transform.Find("imgRed").gameObject.SetActive(false);

            var toggle = go.GetComponent<UIToggle>();
            // Only the current battle hero's toggle starts active and shows imgSelect. comfirmHero
            // moves this marker when the battle hero changes.
            toggle.startsActive = UserData.Instance.currentHeroCfg == cfg;
            if (UserData.Instance.currentHeroCfg == cfg)
            {
                toggle.transform.FindChild("imgSelect").gameObject.SetActive(true);
            }
            Toggle2HeroCfg.Add(toggle, cfg);

            // Rows are placed by hand, each one cellHeight below the previous row. With a
            // cellHeight of 100, the third hero sits at y = -200.
            go.transform.localPosition = y * Vector3.down;
            y += HeroGrid.cellHeight;
        }

        _currentHeroCfg = ScrollToHeroCfg == -1 ? UserData.Instance.currentHeroCfg : ScrollToHeroCfg;

        // InitHeroInfo runs first because it stops the countdown coroutine whose iterator was just
        // created in onStart.
        InitHeroInfo(_currentHeroCfg);
        InitHeroView(_currentHeroCfg);
        InitHeroSkin();
    }
    GameObject lastSelectSkin;
    public UIGrid skinGrid;
    public UIGrid tempScal;
    public GameObject skinPerfarb;
    /// <summary>
    /// Makes skinGrid hold exactly count children, using tempScal as a pool. Pooled items are first
    /// moved back into the grid, then missing ones are cloned or surplus ones are parked. Example:
    /// with 2 children in the grid and 1 pooled, count 5 gives 3 children after the return, so n =
    /// 2 and two clones are added. Count 1 gives n = -2 and parks two children.
    /// </summary>
    private void SkinListAutoScaling(int count)
    {
        foreach(Transform tra in tempScal.GetChildList())
        {
            tra.SetParent(skinGrid.transform);
        }
        int n = count - skinGrid.transform.childCount;
        if(n >0)
        {
            for(int i=0;i<n;i++)
            {
                var go = skinPerfarb.Clone();
                go.setParent(skinGrid.transform, 1);
            }
        }
        else if(n<0)
        {
            for (int i = 0; i < Mathf.Abs(n); i++)
            {
                // Index 0 is taken every time because reparenting removes that child from the grid
                // at once, so index 0 is always the next surplus child.
                skinGrid.GetChild(0).SetParent(tempScal.transform);
            }
        }
        skinGrid.repositionNow = true;
    }

    /// <summary>
    /// A click on the skin that is already selected does nothing. Any other skin is scaled up and
    /// the previous one is scaled back. The scroll view springs so that item number index sits at
    /// the left edge: at index 2 with width 150 the target x is -300.
    /// </summary>
    public void ClickSkin(GameObject btn)
    {
        if(btn != lastSelectSkin)
        {
            btn.GetComponent<TweenScale>().PlayForward();
            int index = skinGrid.GetIndex(btn.transform);
            var width = btn.GetComponent<UI2DSprite>().width;
            var vec = new Vector3(-index*width,0,0);
            SpringPanel.Begin(sv.gameObject, vec, 20);
            if(lastSelectSkin != null)
            {
                lastSelectSkin.GetComponent<TweenScale>().PlayReverse();
            }
            
            lastSelectSkin = btn;
        }
    }
    /// <summary>
    /// Cached info bar instance. ToMatInfoBar creates it on the first call and only reactivates it
    /// after that.
    /// </summary>
    GameObject _infoBar;

    /// <summary>
    /// 英雄界面信息初始化
    /// </summary>
    /// <param name="heroCfg">配置表--英雄编号</param>
    private void InitHeroInfo(int heroCfg)
    {
        isInit = false;
        // Stops the countdown started for the previously shown hero. A new countdown is started
        // further down only if this hero has a time-limited unlock.
        StopCoroutine(_countDownPropTime);

        var heroCfgData = HeroConfigData.Instance.GetOneHeroSpecData(heroCfg);
        var heroData = UserData.Instance.GetHeroDataByCfgId(heroCfg);
        var upgradeData = HeroUpgradeConfig.Instance.GetOneUpgradeData(heroCfg);
        int level, star;
        bool unlocked;
        // A hero that is missing or has no permanent unlock is shown at its config star and level
        // 1 and treated as locked. This includes time-limited heroes, which drive the countdown
        // branch below.
        if (heroData == null || !heroData.unlocked)
        {
            star = heroCfgData.star;
            level = 1;
            unlocked = false;
        }
        else
        {
            star = heroData.star;
            level = heroData.level;
            unlocked = true;
            if (!heroData.unlocked && heroData.expireUnlocked)
            {
                unlocked = false;
            }
        }
        //英雄基础数据
        m_HeroName.text = ItemConfig.Instance.SetNameColor(heroCfgData.name, heroCfgData.fragment);
        m_HeroLevel.text = ItemConfig.Instance.SetNameColor("Lv." + level, heroCfgData.fragment);

        m_ShowHeroUp.UpdateIcon(heroData);
        m_ShowHeroEvo.UpdateIcon(heroCfg);

        // The clamped star (1 to 5) drives the star icons, fragment cost, skill shading and
        // max-star check. h1 and h2 below take the unclamped star from the data.
        star = Mathf.Clamp(star, 1, 5);

        // Background slots up to limitStar stay under StarGrid so the reposition lays out only
        // those. Slots past the limit move to the grid's parent so the layout ignores them.
        // Example: limitStar 4 and star 2 show four backgrounds with two filled stars.
        for (var i = 0; i < m_StarsBg.Length; i++)
        {
            if (i < heroCfgData.limitStar)
            {
                m_StarsBg[i].SetActive(true);
                m_StarsBg[i].transform.parent = StarGrid.transform;
            }
            else
            {
                m_StarsBg[i].SetActive(false);
                m_StarsBg[i].transform.parent = StarGrid.transform.parent;
            }
            m_Stars[i].SetActive(i < star);
        }
        StarGrid.repositionNow = true;

        // Owned fragments are the count of the first bag item whose id matches the hero's fragment
        // item, or 0 when there is none. The amount needed comes from the clamped star.
        var fragment = UserData.Instance.Items.FirstOrDefault(s => s.itemId == heroCfgData.fragment);
        var count = fragment == null ? 0 : fragment.count;
        var needFragment = HeroConfigData.Instance.GetEvoFragment(star);
        txtFragment.text = count + "/" + needFragment;

        string viewname = HeroConfigData.Instance.GetHeroViewName(heroCfg, 1);

        // The preview level is the next level, or the same level once maxLevel is reached. At the
        // cap both stat columns match, and the Up labels are hidden further down.
        var uplevel = (level >= upgradeData.maxLevel) ? level : level + 1;
        // h1 describes the hero as it is now and h2 at the preview level. Both are throwaway
        // HeroData objects with id 0, used only to compute the displayed numbers.
        HeroData h1 = new HeroData();
        HeroData h2 = new HeroData();
        var initValue = heroCfgData.GetHeroInitValue(star);
        // Unowned heroes keep four zero equipment ids.
        var equipIds = new int[4];
        if (heroData != null)
        {
            equipIds = new[] { heroData.equip0, heroData.equip1, heroData.equip2, heroData.equip3 };
        }
        {
            h1.configID = heroCfg;
            h1.equip0 = equipIds[0];
            h1.equip1 = equipIds[1];
            h1.equip2 = equipIds[2];
            h1.equip3 = equipIds[3];
            h1.id = 0;
            h1.level = level;
            h1.star = heroData == null ? heroCfgData.star : heroData.star;

            h2.configID = heroCfg;
            h2.equip0 = equipIds[0];
            h2.equip1 = equipIds[1];
            h2.equip2 = equipIds[2];
            h2.equip3 = equipIds[3];
            h2.id = 0;
            h2.level = uplevel;
            h2.star = heroData == null ? heroCfgData.star : heroData.star;
        }

        // Combat power comes from UserAttrManager, while attack and stamina come from the local
        // CalcHeroAtk and CalcHeroSta helpers.
        int attack1 = (int)SparkSingleton<UserAttrManager>.Instance.CalcHeroAttack(h1);
        int attack2 = (int)SparkSingleton<UserAttrManager>.Instance.CalcHeroAttack(h2);
        TxtFighting.text = attack1.ToString();
        TxtFightingUp.text = attack2.ToString();

        var atk = CalcHeroAtk(h1);
        var atkup = CalcHeroAtk(h2);
        TxtATK.text = atk.ToString();
        TxtATKUp.text = atkup.ToString();

        var sta = CalcHeroSta(h1);
        var staup = CalcHeroSta(h2);
        TxtEndurance.text = sta.ToString();
        TxtEnduranceUp.text = staup.ToString();

        m_UniqueIcon.sprite2D = PropConfigData.Instance.GetPropIcon(heroCfgData.uniquePropId);
        this.m_UniqueIcon.GetComponent<UIButton>().normalSprite2D = this.m_UniqueIcon.sprite2D;

        this.m_UniqueIcon.GetComponent<PressBtnInfomation>().setValue(
          heroCfgData.uniquePropId, 0, this._currentHeroCfg, true);

        // Every skill index past 0 writes to m_SkillIcon2, so only two skill slots exist on
        // screen.
        for (var i = 0; i < heroCfgData.skill.Count; i++)
        {
            UI2DSprite sprite = i == 0 ? m_SkillIcon1 : m_SkillIcon2;
            sprite.gameObject.SetActive(true);
            sprite.sprite2D = HeroSkillConfig.Instance.GetSkillIcon(heroCfgData.skill[i]);
            sprite.GetComponent<PressBtnInfomation>().setValue(
                heroCfgData.skill[i], 1, this._currentHeroCfg, true);
            sprite.GetComponent<UIButton>().normalSprite2D = sprite.sprite2D;

            //技能显示
            if (star < 2)
            {
                // Shading by star: below 2 every skill is grey, at 4 or more every skill is
                // coloured, and at 2 or 3 only the first skill is coloured. For example, at star 3
                // skill 0 is coloured and skill 1 is grey.
                sprite.gameObject.BeGray(true);
            }
            else if (star >= 4)
            {
                sprite.gameObject.BeColours();
            }
            else if (i == 0)
            {
                sprite.gameObject.BeColours();
            }
            else
            {
                sprite.gameObject.BeGray(true);
            }

        }

        // Hides the slots with no skill: one skill hides icon 2, and no skills hide both icons.
        for (var i = heroCfgData.skill.Count; i < 2; i++)
        {
            UI2DSprite sprite = i == 0 ? m_SkillIcon1 : m_SkillIcon2;
            sprite.gameObject.SetActive(false);
        }

        // The equipment panel is shown only for heroes with a permanent unlock.
        if (heroData != null && heroData.unlocked)
        {
            equips.SetActive(true);
        }
        else
        {
            equips.SetActive(false);
        }

        m_BtnEvo.SetActive(true);
        // The evolve button is coloured for an unlocked hero with enough fragments, for an
        // unlocked hero 100 when UnlockDisplayEvent.isDifficultMeet is set, or for any unlocked
        // hero other than 100. Otherwise it is grey with grey text.
        if (unlocked && count >= needFragment)
        {
            m_BtnEvo.BeColours();
            txtFragment.GetComponent<UILabel>().color = new Color(0x5C / 255f, 0x1A / 255f, 0x16 / 255f);
            m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0x5C / 255f, 0x1A / 255f, 0x16 / 255f);
        }
        else if (unlocked && (heroData.configID == 100) && UnlockDisplayEvent.isDifficultMeet)
        {
            m_BtnEvo.BeColours();
            txtFragment.GetComponent<UILabel>().color = new Color(0x5C / 255f, 0x1A / 255f, 0x16 / 255f);
            m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0x5C / 255f, 0x1A / 255f, 0x16 / 255f);
        }
        else if (unlocked && (heroData.configID != 100))
        {
            m_BtnEvo.BeColours();
            txtFragment.GetComponent<UILabel>().color = new Color(0x5C / 255f, 0x1A / 255f, 0x16 / 255f);
            m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0x5C / 255f, 0x1A / 255f, 0x16 / 255f);
        }
        else
        {
            m_BtnEvo.BeGray(false);
            txtFragment.GetComponent<UILabel>().color = new Color(0x62 / 255f, 0x62 / 255f, 0x62 / 255f);
            m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0x62 / 255f, 0x62 / 255f, 0x62 / 255f);
        }

        // At or above limitStar this replaces the fragment text and hides the evolve button,
        // overriding the styling above.
        if (star >= heroCfgData.limitStar)
        {
            txtFragment.text = "星级已满";
            m_BtnEvo.SetActive(false);
        }

        ///购买按钮
        btnBuy.SetActive(false);
        BtnBuy2.SetActive(false);
        // Buy buttons appear only for a hero that is not the battle hero and has neither kind of
        // unlock. Cost type 99 uses BtnBuy2, labelled with the config's method text, which opens
        // the shop. Every other cost type uses btnBuy, the diamond purchase.
        if (UserData.Instance.currentHeroCfg != heroCfg)
        {

            if (heroData == null || (!heroData.unlocked && !heroData.expireUnlocked))
            {
                if (heroCfgData.costType == 99)
                {
                    BtnBuy2.SetActive(true);
                    BtnBuy2.transform.FindChild("txt").GetComponent<UILabel>().text = heroCfgData.method;
                }
                else
                {
                    btnBuy.SetActive(true);
                    BtnBuy2.SetActive(false);
                }
            }
        }

        //强化按钮
        var btnTxt = m_btnEnchant.transform.FindChild("txt").GetComponent<UILabel>();
        // Below maxLevel the enchant button is coloured. At maxLevel it is greyed and the attack
        // and endurance preview labels are hidden.
        if (level < upgradeData.maxLevel)
        {
            btnTxt.text = "强化";
            btnTxt.transform.parent.gameObject.BeColours();
        }
        else
        {
            btnTxt.text = "等级已满";
            btnTxt.transform.parent.gameObject.BeGray(false);
            TxtATKUp.gameObject.SetActive(false);
            TxtEnduranceUp.gameObject.SetActive(false);
        }
        // The diamond price is hidden by default. It is shown again below only for a locked hero
        // without a time-limited unlock whose cost type is not 99.
        TxtDiamond.gameObject.SetActive(false);

        if (unlocked)
        {

            m_btnEnchant.SetActive(true);
            TxtGold.gameObject.SetActive(true);
        }
        else
        {
            m_btnEnchant.SetActive(false);
            TxtGold.gameObject.SetActive(false);
            if (heroData != null && heroData.expireUnlocked)
            {
                // A time-limited hero gets a fresh countdown. When it ends, it shows the buy
                // button and the diamond price.
                _countDownPropTime = CountDownPropTime();
                StartCoroutine(_countDownPropTime);
            }
            else if (heroCfgData.costType != 99)
            {
                TxtDiamond.text = heroCfgData.costValue.ToString();
                TxtDiamond.gameObject.SetActive(true);
            }
        }

        // The gold label shows the first cost value for the current level and is left unchanged
        // once the hero is at its max level.
        if (HeroUpgradeConfig.Instance.getMaxLevel(heroCfg) > level)
        {
            var upgradeTypeValue = HeroUpgradeConfig.Instance.getUpgradeCostItem(heroCfg, level);
            var upgradeNumValue = HeroUpgradeConfig.Instance.getUpgradeCostValue(heroCfg, level);

            TxtGold.text = upgradeNumValue[0].ToString();
        }
    }

    /// <summary>
    /// 初始化模型
    /// </summary>
    /// <param name="heroCfg">配置表--英雄编号</param>
    private void InitHeroView(int heroCfg)
    {
        // Clears the holder and loads the front-view prefab from Resources at
        // Client/Character/FrontView/<viewName>Front. The view name is always looked up at star 1.
        this.HeroViewHolder.transform.DestroyAllChildren();
        var viewName = HeroConfigData.Instance.GetHeroViewName(heroCfg, 1);
        var go =
            Resources.Load<GameObject>("Client/Character/FrontView/" + viewName + "Front")
                         .Clone();
        go.setParent(HeroViewHolder.transform, 1);
    }

    /// <summary>
    /// 自动将选中英雄滚动菜单中间
    /// </summary>
    private void MoveToHero(int heroCfg)
    {
        // The index is the hero's position in Toggle2HeroCfg.Values. The first three rows never
        // scroll; any later row scrolls by 2 - index, so index 5 gives Scroll(-3).
        var index = Toggle2HeroCfg.Values.ToList().IndexOf(heroCfg);
        if (index < 3) return;

        var middle = 2;
        HeroGrid.transform.parent.GetComponent<UIScrollView>().Scroll(middle - index);
    }

    /// <summary>
    /// 焦点改变时的操作
    /// </summary>
    /// <param name="_isCurrentFocus">焦点状态</param>
    public override void OnMenuFocusChange(bool _isCurrentFocus)
    {
        base.OnMenuFocusChange(_isCurrentFocus);
        if (_isCurrentFocus)
        {
            //将积木状态清除，以免下次进入显示
            prefarbWidget pw = this.HeroViewHolder.GetComponent<prefarbWidget>();
            if (pw != null)
            {
                pw.UpdateWidget();
            }

            //通过购买后回来刷新界面显示
            if(_isGotoStore)
            {
                // When the flag is set, the flag is cleared and the current hero's lock icon, buy
                // button and info panel are refreshed from UserData. This is how a purchase made
                // elsewhere shows up on return.
                _isGotoStore = false;
                // FirstOrDefault on KeyValuePair returns a default pair with a null Key when no
                // toggle matches, which is why Key is checked.
                var item = Toggle2HeroCfg.FirstOrDefault(kv => kv.Value == _currentHeroCfg);
                if(item.Key != null)
                {
                    var data = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);
                    if(data != null)
                    {
                        bool unlocked = data.unlocked || data.expireUnlocked;
                        item.Key.transform.Find("Lock").gameObject.SetActive(!unlocked);
                        btnBuy.SetActive(!unlocked);
                        InitHeroInfo(_currentHeroCfg);
                    }
                }
            }
        }
    }

    public override void OnClick(GameObject btn)
    {
        // Clicks are ignored while OnClickEnable is false or the menu is fading out. The dispatch
        // keys on the clicked GameObject's name, so renaming a button in the scene breaks its
        // case.
        if (!OnClickEnable) return;
        if (isFadeOut)
            return;


        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnEvo":
                {
                    // Recomputes star and fragment count the same way InitHeroInfo does, but
                    // without the 1 to 5 clamp.
                    int star;
                    var heroData = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);
                    if (heroData == null || !heroData.unlocked)
                    {
                        star = HeroConfigData.Instance.GetOneHeroSpecData(_currentHeroCfg).star;
                    }
                    else
                    {
                        star = heroData.star;
                    }
                    var fragment = UserData.Instance.Items.FirstOrDefault(s => s.itemId == HeroConfigData.Instance.GetOneHeroSpecData(_currentHeroCfg).fragment);
                    var count = fragment == null ? 0 : fragment.count;
                    var needFragment = HeroConfigData.Instance.GetEvoFragment(star);
                    // With enough fragments this evolves the hero; EvoHero returns without a
                    // request if the hero has no permanent unlock. Otherwise it redirects: most
                    // heroes go to shop tab 4, hero 107 to shop tab 6, and hero 100 to level
                    // selection with targetMode 1 and targetLevel 0 written to PlayerPrefsManager.
                    if (count >= needFragment)
                    {
                        EvoHero();
                    }
                    else
                    {

                        if (_currentHeroCfg != 100 && _currentHeroCfg != 107)
                        {//跳转到商店
                            superMarketMenuLogic p = SparkSingleton<UIManager>.Instance.popMenu<superMarketMenuLogic>("ShopMenu20", true);
                            p.SetInitTab(4);
                        }
                        else if(_currentHeroCfg == 107)
                        {//跳转到签到商店
                            superMarketMenuLogic p = SparkSingleton<UIManager>.Instance.popMenu<superMarketMenuLogic>("ShopMenu20", true);
                            p.SetInitTab(6);
                        }
                      
                        else
                        {
                            SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetMode", 1);
                            SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetLevel", 0);
                            var lsm = SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu", true);
                            lsm.GetIntoMap(LevelSelectMenuLogic.comesFrom.games);
                        }
                    }
                }
                break;
            case "btnBuy":
                {
                    // Takes the first store entry with series 0 whose goods item detail equals the
                    // current hero; its value and its key come from two runs of the same query. At
                    // least one such entry must exist, because indexing the empty list throws.
                    this._oneStoreItemConfig = RftStoreConfig.Instance.Where(kv => kv.Value.series == 0 && 
                        ItemConfig.Instance.GetItemData(kv.Value.goods).detail == _currentHeroCfg).ToList()[0].Value;
                    this._index = RftStoreConfig.Instance.Where(kv => kv.Value.series == 0 &&
                        ItemConfig.Instance.GetItemData(kv.Value.goods).detail == _currentHeroCfg).ToList()[0].Key;
                    // Diamonds are checked on the client before the confirm dialog opens. On
                    // confirm, BuyItem receives the chosen ratio.
                    if(_oneStoreItemConfig.costValue > UserData.Instance.diamond)
                    {
                        URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance,"钻石不足");
                    }
                    else
                    {
                        this._conversionMenu = SparkSingleton<UIManager>.Instance.popMenu<ConversionMenuBuyHeroLogic>("ConversionMenuBuyHero",true);
                        this._conversionMenu.Init(_index);
                        this._conversionMenu.BtnConfirmClicked = BuyItem;
                    }
                }
                break;
            case "btnEnchant":
                {
                    EnchantHero();
                }
                break;

            //英雄装备btn
            case "btnEquip":
                {
                    // Both branches open the equipment menu with Init(-1). The method then records
                    // "HeroMenu" in the back log and hides this menu, and OnEnable refreshes the
                    // panel when it comes back.
                    var heroData = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);
                    if(heroData == null || !heroData.unlocked)
                    {
                        SparkSingleton<UIManager>.Instance.popMenu<EquipmentMenuLogic>("EquipmentMenu", true).Init(-1);
                    }
                    else
                    {
                        SparkSingleton<UIManager>.Instance.popMenu<EquipmentMenuLogic>("EquipmentMenu", true).Init(-1);
                    }

                    UpperBarLogic.Instance.addBackLog("HeroMenu");
                    gameObject.SetActive(false);
                }
                break;
            //英雄专属道具btn
            case "btnProp":
                {
                    // A locked hero opens PropUnlockMenu plainly. An unlocked hero also passes its
                    // id through tempHeroId.
                    var heroData = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);
                    if (heroData == null || !heroData.unlocked)
                    {
                        SparkSingleton<UIManager>.Instance.popMenu("PropUnlockMenu", true);
                    }
                    else
                    {
                        SparkSingleton<UIManager>.Instance.popMenu<PropUnlockMenuLogic>("PropUnlockMenu", true).tempHeroId = _currentHeroCfg;
                    }
                    UpperBarLogic.Instance.addBackLog("HeroMenu");
                    gameObject.SetActive(false);
                }
                break;
            case "getMat":
                ToMatInfoBar();
                break;
        }
    }
    public void BuyItem(int ratio)
    {
       
        // The confirm dialog closes before the request starts, so a failure reports through a
        // separate common menu.
        _conversionMenu.unpopMe();
        StartCoroutine(SparkSingleton<URRestClient>.Instance.purchaseHeroStore(_index, ratio,
            result =>
            {
                if (result.Success)
                {
                    // For series 0 or 1 the panel switches to the owned state in place, without
                    // rerunning InitHeroInfo. The lock is cleared on the active toggle of group 3,
                    // the group OnHeroToggled reads hero rows from.
                    if(_oneStoreItemConfig.series == 0 || _oneStoreItemConfig.series == 1)
                    {
                        btnBuy.gameObject.SetActive(false);
                        m_btnEnchant.SetActive(true);
                        TxtDiamond.gameObject.SetActive(false); 
                        TxtGold.gameObject.SetActive(true);
                        
                        m_BtnEvo.BeColours();
                        txtFragment.GetComponent<UILabel>().color = new Color(0x5C / 255f, 0x1A / 255f, 0x16 / 255f);
                        m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0x5C / 255f, 0x1A / 255f, 0x16 / 255f);

                        UIToggle.GetActiveToggle(3).gameObject.FindChild("Lock").SetActive(false);
                    }
                    ProcessReward(result);
                }
                else
                {
                    URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message);
                }
            }));
    }

    private void ProcessReward(RewardResult result)
    {
        // Currencies and items are applied to UserData before the list is trimmed, so the excluded
        // ids still count and are only left out of the reward display.
        UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
        UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);

        //从奖励列表中临时将充值礼包ID排除
        result.Rewards.RemoveAll(item => item.id == 10010 || item.id == 10004);

        // Runs as a coroutine so the trophies popup is shown after the data update.
        StartCoroutine(showReward(result.Rewards, result.Equips));
    }

    private IEnumerator showReward(List<BagItem> bgItem, List<EquipData> equips)
    {
        // Opens the trophies popup in a mode that does not lead on to level selection and waits
        // until EventWaiter reports it finished.
        var trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>(
                "PveTrophiesMenu", true);
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(bgItem, equips);    
        yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));
    }

    private void ToMatInfoBar()
    {
        // The first call loads, clones, parents and fills the bar with _matData. Later calls only
        // reactivate it, so the bar keeps the data from that first call.
        if (_infoBar == null)
        {
            _infoBar = Resources.Load<GameObject>("Client/UI720/SpecialItemInfomationBar");
            _infoBar = _infoBar.Clone();
            _infoBar.setParent(this.transform, 1);
            _infoBar.FindChild("DetailEquip").GetComponent<KnapsackItemLogic>().Init(_matData);
        }
        else
        {
            _infoBar.SetActive(true);
        }
    }

    /// <summary>
    /// Resolves the hero's equip ids to EquipData from UserData.Equips and skips ids with no match,
    /// such as the -1 placeholders set in Unlock. SingleOrDefault throws if two owned equips share
    /// an id. The float result of CalcUserAttack is truncated to int.
    /// </summary>
    private int CalcPlayerAttack(HeroData _herodata)
    {
        var eqs = _herodata.getEquipIds();
        List<EquipData> equips = new List<EquipData>();
        for (int i = 0; i < eqs.Length; i++)
        {
            var equip = UserData.Instance.Equips.SingleOrDefault(s => s.id == eqs[i]);
            if (equip == null) continue;

            equips.Add(equip);
        }
        return (int)SparkSingleton<UserAttrManager>.Instance.CalcUserAttack(_herodata, null, equips, UserData.Instance.getPropIds());
    }

    private bool _isGotoStore;
    private int _currentHeroCfg;
    private ItemData _matData;
    /// <summary>
    /// Reference point for HeroData.expire: CountDownPropTime treats expire as seconds counted from
    /// this instant.
    /// </summary>
    private static DateTime startTime = new DateTime(2015, 7, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Handle of the countdown currently running, replaced each time one starts, so that
    /// StopCoroutine in InitHeroInfo targets the right one.
    /// </summary>
    private IEnumerator _countDownPropTime;
    private ConversionMenuBuyHeroLogic _conversionMenu;
    /// <summary>
    /// The store entry and key chosen by the btnBuy case. BuyItem reads them after the player
    /// confirms.
    /// </summary>
    private RftStoreConfig.OneItemConfig _oneStoreItemConfig;
    private int _index;

    private void ShowLevelUpEffect(float AtcChange)
    {
        // The difference is truncated to int and can be negative, as when comfirmHero switches to
        // a weaker hero.
        m_AttactUpEffect.ShowAttactUp((int)AtcChange);
    }
    public void OnHeroToggled()
    {
        // Hero toggles belong to group 3. There may be no active toggle, for example while one is
        // switching off, and re-selecting the same hero does nothing.
        var t = UIToggle.GetActiveToggle(3);
        if (t == null) return;

        var cfg = Toggle2HeroCfg[t];
        if (_currentHeroCfg == cfg) return;

        _currentHeroCfg = cfg;
        InitHeroInfo(cfg);
        InitHeroView(cfg);
        InitHeroSkin();
        PlayHeroSounds(cfg);
        // Selecting an owned hero also makes it the battle hero; comfirmHero ignores locked
        // heroes.
        comfirmHero();
    }

    private void EnchantHero()
    {
        var hd = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);
        // CanHeroEnchant shows its own message when it refuses, so this method just returns.
        if (!CanHeroEnchant(hd)) return;

        StartCoroutine(SparkSingleton<URRestClient>.Instance.upgradeHero((uint)hd.configID,
            result =>
            {
                if (result.Success)
                {
                    if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished(2200))
                    {
                        SparkSingleton<GuideManager2>.Instance.ForceMarkGuideComplete(2200);
                    }
                    // Attack is measured before hd.level takes the server's new level and again
                    // afterwards. Computing it after the level change would make the shown gain
                    // zero.
                    var sourceAttack = CalcPlayerAttack(hd);
                       
                    hd.level = result.currentLevel;
                    UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                    if (result.costItems != null && result.costItems.Count > 0)
                    {
                        UserDataExt.processSpecialItems(UserData.Instance, result.costItems, null);
                    }
                    // Refreshes the panel after costs are applied, so the gold and fragment labels
                    // reflect the spend.
                    InitHeroInfo(hd.configID);

                    var changeAttack = CalcPlayerAttack(hd);//重新获取变化后的攻力值
                    ShowLevelUpEffect(changeAttack - sourceAttack);
                    SparkSingleton<GuideManager>.Instance.UpdateHeroCondtion();
                    SparkSingleton<GuideManager>.Instance.UpdateCondtion(GuideManager.GuideId.EquipGet1);
                    StopCoroutine("PlayEffect");
                    StartCoroutine(PlayEffect(enchatEffect));
                }
                else
                {
                    URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message);
                }
            }));
    }

    private void Unlock()
    {
        // Requests only when the hero has no permanent unlock. On success it creates a HeroData
        // with empty equip slots (-1), or resets the existing one to level 1 at the config star.
        // It then deducts costSoul and clears the lock and red-dot marks on the hero's row.
        var heroData = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);
        var initStar = HeroConfigData.Instance.GetOneHeroSpecData(_currentHeroCfg).star;
        if (heroData == null || !heroData.unlocked)
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.unlockHero(_currentHeroCfg,
                result =>
                {
                    if (result.Success)
                    {
                        if (heroData == null)
                        {
                            heroData = new HeroData
                            {
                                configID = _currentHeroCfg,
                                level = 1,
                                unlocked = true,
                                star = initStar,
                                equip0 = -1,
                                equip1 = -1,
                                equip2 = -1,
                                equip3 = -1
                            };

                            UserData.Instance.Heroes.Add(heroData);
                        }
                        else
                        {
                            heroData.unlocked = true;
                            heroData.star = initStar;
                            heroData.level = 1;
                        }

                        var info = new List<BagItem>();
                        info.Add(result.costSoul);
                        UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                        UserDataExt.processSpecialItems(UserData.Instance, info, null);

                        //调整界面显示（删除Tag）
                        foreach (var item in Toggle2HeroCfg)
                        {
                            if (item.Value == _currentHeroCfg)
                            {
                                item.Key.transform.Find("Lock").gameObject.SetActive(false);
                                item.Key.transform.Find("imgRed").gameObject.SetActive(false);
                            }
                        }
                        InitHeroInfo(_currentHeroCfg);
                        SparkSingleton<GuideManager>.Instance.UpdateHeroCondtion();
                        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.unlockheron);
                        // Passing the hero id makes PlayEffect call ActiveNewHero after the
                        // two-second effect.
                        StartCoroutine(PlayEffect(unlockEffect, _currentHeroCfg));
                    }
                    else
                    {
                        popCommonMenu(result.Message);
                    }
                }));
        }
    }

    private void EvoHero()
    {
        var evoId = _currentHeroCfg;

        var heroData = UserData.Instance.GetHeroDataByCfgId(evoId);
        var star = HeroConfigData.Instance.GetOneHeroSpecData(evoId).star;

        // Evolution needs a permanent unlock; without one, nothing is sent.
        if (heroData == null || !heroData.unlocked) return;

        StartCoroutine(SparkSingleton<URRestClient>.Instance.evoHero(evoId,
            result =>
            {
                if (result.Success)
                {
                    // Attack is taken before the local star += 1 and again after it, after the
                    // costs are deducted, so the popup shows the gain from one star.
                    var sourceAttack = CalcPlayerAttack(heroData);

                    var info = new List<BagItem>();

                    info.Add(result.costSoul);

                    UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                    UserDataExt.processSpecialItems(UserData.Instance, info, null);

                    heroData.star++;

                    var changeAttack = CalcPlayerAttack(heroData);//重新获取变化后的攻力值
                    ShowLevelUpEffect(changeAttack - sourceAttack);
                    InitHeroInfo(evoId);
                    SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.evolutionhero);
                    StartCoroutine(PlayEffect(evoEffect));
                }
                else
                {
                    popCommonMenu(result.Message);
                }
            }));
    }

    private void comfirmHero()
    {
        // Skips the request when the hero is already the battle hero or has neither kind of
        // unlock.
        if (UserData.Instance.currentHeroCfg == _currentHeroCfg) return;

        var heroData = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);

        if (heroData == null || !(heroData.unlocked || heroData.expireUnlocked))
            return;

        // Captured before the request: the newly chosen hero and the previous battle hero, used
        // afterwards for the attack difference.
        var currHeroData = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);
        var clickHeroData = UserData.Instance.GetHeroDataByCfgId(UserData.Instance.currentHeroCfg);

        // The coroutine runs on the REST client object, so the callback still runs if this menu is
        // deactivated meanwhile.
        SparkSingleton<URRestClient>.Instance.StartCoroutine(
            SparkSingleton<URRestClient>.Instance.heroToBattle(
            _currentHeroCfg, result =>
            {
                if (result.Success)
                {
                    var beforeCurToggle = Toggle2HeroCfg.FirstOrDefault(kv => kv.Value == UserData.Instance.currentHeroCfg);
                    if (beforeCurToggle.Key != null)
                        beforeCurToggle.Key.transform.FindChild("imgSelect")
                            .gameObject.SetActive(false);

                    // First cannot come up empty here, because _currentHeroCfg was taken from one
                    // of these toggles. The cast to ushort keeps only the low 16 bits of ids above
                    // 65535.
                    Toggle2HeroCfg.First(kv => kv.Value == _currentHeroCfg)
                                .Key.transform.FindChild("imgSelect")
                                .gameObject.SetActive(true);
                    UserData.Instance.currentHeroCfg = (ushort)_currentHeroCfg;
                    SparkSingleton<GuideManager>.Instance.UpdateHeroCondtion();
                    SparkSingleton<GuideManager>.Instance.UpdateCondtion(GuideManager.GuideId.EquipGet1);
                    if(currHeroData != null && clickHeroData != null)
                    {
                        //在这里显示战力上升部分
                        float currAtk = CalcPlayerAttack(currHeroData);
                        float clickHeroAtk = CalcPlayerAttack(clickHeroData);
                        ShowLevelUpEffect(currAtk - clickHeroAtk);
                    }
                    // Equipment is shown for the battle hero, which has just been set to this
                    // hero.
                    ShowHeroEquips();
                }
                else
                {
                    URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message);
                }
            }));
    }

    /// <summary>
    /// 总剩余时间
    /// </summary>
    /// <returns></returns>
    private IEnumerator CountDownPropTime()
    {
        var now = ClientTime.Now;
        var userHero = UserData.Instance.GetHeroDataByCfgId(_currentHeroCfg);
        // Remaining seconds are computed once, when the coroutine first runs, as expire minus the
        // seconds elapsed since startTime. It is only started for a hero with a time-limited
        // unlock, so userHero is not null here.
        var leftTime = userHero.expire - ((now - startTime).TotalSeconds);
        while (leftTime > 0)
        {
            // Counts down one per WaitForSeconds(1), which follows scaled game time. A fractional
            // 2.5 seconds loops three times: at 2.5, 1.5 and 0.5.
            leftTime--;
            yield return new WaitForSeconds(1);
        }

        //time passed
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpHero();
        btnBuy.gameObject.SetActive(true);
        TxtDiamond.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds a remaining-time label with at most two units, each prefixed with an NGUI colour tag
    /// by range. 90061 s gives 1 day then 1 hour. 3700 s gives 1 hour then 1 minute, and 59 s gives
    /// 59 seconds. With 1 day plus 60 s the hour is 0, so it shows days then 1 minute. Zero or
    /// negative input returns an empty string.
    /// </summary>
    private string SetLeftTimes(int timeLeft)
    {
        string timeStr = string.Empty;
        //天
        var day = timeLeft / 86400;
        if (day > 0)
        {
            timeStr = "剩余" + day + "天";
            // Three or more days get one colour tag and fewer than three days another; an
            // hours-only label uses a third.
            if (day >= 3)
            {
                timeStr = "[00FF00]" + timeStr;
            }
            else
            {
                timeStr = "[FF9900]" + timeStr;
            }
            timeLeft = timeLeft % 86400;
        }
        //小时
        var hour = timeLeft / 3600;
        if (hour > 0)
        {
            if (day > 0)
            {
                timeStr = timeStr + hour + "小时";
                return timeStr;
            }
            else
            {
                timeStr = "[FF0000]剩余" + hour + "小时";
                timeLeft = timeLeft % 3600;
            }
        }
        //分
        var minute = timeLeft / 60;
        if (minute > 0)
        {
            if (timeStr.Length > 0)
            {
                timeStr = timeStr + minute + "分";
                return timeStr;
            }
            else
            {
                timeStr = "剩余" + minute + "分";
                timeLeft = timeLeft % 60;
            }
        }
        //秒
        var second = timeLeft;
        if (second > 0)
        {
            if (timeStr.Length > 0)
            {
                timeStr = timeStr + second + "秒";
                return timeStr;
            }
            else
            {
                timeStr = "剩余" + second + "秒";
                return timeStr;
            }
        }
        return timeStr;
    }

    public override void unpopMe()
    {
        base.unpopMe();
        // Hides any attack-change popup still playing, so it does not show on the next visit.
        m_AttactUpEffect.gameObject.SetActive(false);
        if (UserData.Instance.currentHeroCfg == _currentHeroCfg) return;

        var viewName = HeroConfigData.Instance.GetHeroViewName(UserData.Instance.currentHeroCfg, 1);
    }

    private string tempSkinName(int heroCfg)
    {
        return HeroConfigData.Instance.GetHeroViewName(heroCfg, 1);
    }
    /// <summary>
    /// 播放声音
    /// </summary>
    private void PlayHeroSounds(int heroCfg)
    {
    }

    /// <summary>
    /// 判断当前英雄是否可以强化
    /// </summary>
    /// <returns>是否可以强化</returns>
    private bool CanHeroEnchant(HeroData heroData)
    {
        // 1.1 是否未解锁
        if (heroData == null || !heroData.unlocked)
        {
            // The checks run in order and only the first failing one is reported: locked, at max
            // level, not enough resources, then team level.
            URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance,"还未解锁");
            return false;
        }

        var upgradeData = HeroUpgradeConfig.Instance.GetOneUpgradeData(heroData.configID);
        if (heroData.level >= upgradeData.maxLevel)
        {
            URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "已升至顶级");
            return false;
        }
        // 1.3 资源是否足够
        if (!upgradeData.IsUpgradeResEnough(UserData.Instance, heroData.level))
        {
            URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "资源不足");
            return false;
        }

        // A hero's level may not reach the player's level plus one. With the player at 10, a hero
        // at 10 may still enchant to 11, but a hero at 11 is refused.
        if (UserData.Instance.level + 1 <= heroData.level)
        {
            URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "角色等级不能超过队伍等级哦");
            return false;
        }
        return true;
    }
   /// <summary>
   /// Attack is the star's base value at index 1 plus the level growth at index 1; CalcHeroSta uses
   /// index 0 of both arrays. With base [200, 50] and growth [30, 10], attack is 60 and stamina
   /// 230.
   /// </summary>
   private int CalcHeroAtk(HeroData herodata)
{
    var config = HeroConfigData.Instance.GetOneHeroSpecData(herodata.configID);
    int atk = config.GetHeroInitValue(herodata.star)[1];
    var upgradeData = HeroUpgradeConfig.Instance.GetOneUpgradeData(herodata.configID);
    atk += upgradeData.GetOneLevelUpgradeData(herodata.level).GetUpValue(herodata.star, config.limitStar)[1];

    return atk;
}
   private int CalcHeroSta(HeroData herodata)
    {
        var config = HeroConfigData.Instance.GetOneHeroSpecData(herodata.configID);
        int sta = config.GetHeroInitValue(herodata.star)[0];
        var upgradeData = HeroUpgradeConfig.Instance.GetOneUpgradeData(herodata.configID);
        sta += upgradeData.GetOneLevelUpgradeData(herodata.level).GetUpValue(herodata.star, config.limitStar)[0];

        return sta;
    }

    #region 英雄装备显示

    /// <summary>
    /// Shows the equipment of the battle hero (UserData.currentHeroCfg), not of the hero on
    /// display. Each of the four slots takes the owned equip whose config part equals the slot
    /// index. SingleOrDefault throws if the hero has two equips for one part.
    /// </summary>
    private void ShowHeroEquips()
    {

        if (UserData.Instance != null)
        {
            if (UserData.Instance.Equips != null && UserData.Instance.Equips.Count > 0)
            {
                var curEquips = UserData.Instance.Equips.Where(equip => equip.hero == UserData.Instance.currentHeroCfg).ToList();
                for (var index = 0; index < 4; index++)
                {
                    var tag = equips.FindChild("equip_" + index).GetComponent<EquipmentItemLogic>();
                    var count = curEquips.SingleOrDefault(x => EquipConfig.Instance.get(x.equip).part == index);
                    if (count != null)
                    {
                        tag.Init(count, null);
                        tag.imageNew.SetActive(false);
                        tag.select.SetActive(false);
                        tag.mask.SetActive(false);
                        tag.txtName.text = string.Empty;
                    }
                    else
                    {
                        SetEquipBlank(index);
                    }
                }
            }
            else
            {
                // With no equips at all, every slot is blanked.
                for (var i = 0; i < 4; i++)
                {
                    SetEquipBlank(i);
                }
            }
        }
    }

    /// <summary>
    /// Resets a slot to the empty "add equipment" look: stars hidden, number and icons cleared, and
    /// the board icon set to the "0" entry.
    /// </summary>
    private void SetEquipBlank(int i)
    {
        var tag = equips.FindChild("equip_" + i);

        tag.FindChild("Star").SetActive(false);
        tag.FindChild("GreyStars").SetActive(false);
        tag.FindChild("TxtNum").GetComponent<UILabel>().text = string.Empty;
        tag.FindChild("TxtName").GetComponent<UILabel>().text = "添 加\n装 备";
        tag.FindChild("Equip_Lv").GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon("0");
        tag.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = null;
        tag.FindChild("ke2").GetComponent<UI2DSprite>().sprite2D = null;

    }

    #endregion

    private void OnEquipItemClick(GameObject obj)
    {
        var equips = SparkSingleton<UIManager>.Instance.popMenu<EquipmentMenuLogic>("EquipmentMenu", true);
        // The slot index is read after the underscore, so "equip_2" opens the equipment menu on
        // slot 2.
        equips.Init(Int32.Parse(obj.name.Split('_')[1]));
    }

    private void OnBtnBuy2Click(GameObject obj)
    {
        superMarketMenuLogic p = SparkSingleton<UIManager>.Instance.popMenu<superMarketMenuLogic>("ShopMenu20", true);
        p.SetInitTab(6);
    }

    #endregion

    #region 特效处理

    private IEnumerator PlayEffect(GameObject effect, int unlockId = -1)
    {
        // Switching the effect off and then on restarts it even if it is already active. It stays
        // visible for two seconds before the optional new-hero notice and the final hide.
        effect.SetActive(false);
        effect.SetActive(true);
        yield return new WaitForSeconds(2);
        if (unlockId != -1)
            SparkSingleton<NewFunctionManager>.Instance.ActiveNewHero(unlockId);

        effect.SetActive(false);
    }

    #endregion

    private void OnEnable()
    {
        // OnEnable also runs when equipment or prop menus return and reactivate this object. The
        // info panel is refreshed only after the first build, while equipment is refreshed every
        // time.
        if(!isInit)
        {
            InitHeroInfo(_currentHeroCfg);
        }
        ShowHeroEquips();
    }
}
