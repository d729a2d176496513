/*
 * Drives a pet menu: a vertical list of pet toggles, a detail panel for the selected pet (name,
 * level, stars, fragments, attack and stamina previews, skills and costs), a 3D preview model and
 * a one-slot skin strip. onStart builds the list, selects the battle pet or ScrollToPetCfg, and
 * routes every refresh through UpdateAllPetInfo, which reads the shared _currentSelectedPetCfg.
 * Button clicks arrive through OnClick by object name and mostly end in a server coroutine whose
 * callback updates UserData first and then redraws the panel. A limited-time pet's remaining time
 * is counted down by one stored coroutine that is stopped and replaced on every refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// Most UI references are assigned in the scene; the private fields carry the selection, the store
/// purchase in progress and the countdown between calls.
/// </summary>
public class PetMenuLogic : URMenuBase
{
    public UILabel m_PetName;

    public UILabel m_PetLevel;

    public GameObject[] m_Stars;

    /// <summary>
    /// Only the first limitStar backgrounds stay inside StarGrid; the rest are moved out of it on
    /// each refresh so the grid lays out and centres only the visible ones.
    /// </summary>
    public GameObject[] m_StarsBg;

    public UIGrid m_Grid;

    public UILabel txtFragment;

    public GameObject m_BtnEvo;

    public UILabel TxtFighting;

    public UILabel TxtFightingUp;

    public UILabel TxtATK;

    public UILabel TxtATKUp;

    public UILabel TxtSta;

    public UILabel TxtStaUp;

    public UILabel m_Time;

    public UILabel m_TimeUp;

    public UI2DSprite[] m_SkillIconList;

    public UILabel TxtGold;

    public UILabel TxtDiamond;

    public UILabel TxtTime;

    public GameObject m_btnEnchant;

    // 宠物升级显示图标
    public UIShowPetUpgradeIcon m_ShowPetUp;

    // 宠物升星提示图标
    public UIShowPetEvoIcon m_ShowPetEvo;

    public GameObject m_PetPrefab;

    public UIShowAttactUp m_AttactUpEffect;

    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    private PetData lastUnlockPet;

    /// <summary>
    /// The config id shown in the detail panel; UpdateAllPetInfo, InitPetView, InitPetSkin, the
    /// click handlers and the countdown all read it.
    /// </summary>
    private int _currentSelectedPetCfg;

    public GameObject btnBuy;

    public GameObject BtnBuy2;

    private ItemData matData;

    public Transform petViewHolder;

    public GameObject enchatEffect;

    public GameObject evoEffect;

    public GameObject unlockEffect;

    public GameObject StarGrid;

    /// <summary>
    /// Maps each list toggle to its pet config id; filled once in InitPetList and searched by value
    /// whenever a toggle must be found from a config id.
    /// </summary>
    private Dictionary<UIToggle, int> _toggle2PetCfg = new Dictionary<UIToggle, int>();

    /// <summary>
    /// When it is not -1, InitPetList opens the menu on this pet instead of the current battle pet.
    /// </summary>
    public int ScrollToPetCfg = -1;

    /// <summary>
    /// When true, the next time this menu regains focus the lock icon and the panel are refreshed
    /// for the selected pet.
    /// </summary>
    private bool _isGotoStore;

    /// <summary>
    /// Holds the countdown coroutine's enumerator so that UpdateAllPetInfo can stop it. A new
    /// enumerator is made before each start, because an iterator that has finished cannot be run
    /// again.
    /// </summary>
    private IEnumerator _countDownPropTime;
    /// <summary>
    /// The purchase confirmation menu, the store entry and its key that btnBuy found; BuyItem reads
    /// all three when the purchase is confirmed.
    /// </summary>
    private ConversionMenuBuyHeroLogic _conversionMenu;
    private RftStoreConfig.OneItemConfig _oneStoreItemConfig;
    private int _index;

    /// <summary>
    /// Starts true and becomes false inside UpdateAllPetInfo; OnEnable refreshes the panel only
    /// once it is false, so it never refreshes before the first build.
    /// </summary>
    private bool isInit = true;

    /// <summary>
    /// Reference point for PetData.expire, which the countdown reads as seconds elapsed since this
    /// instant (UTC).
    /// </summary>
    private static DateTime startTime = new DateTime(2015, 7, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Information bar created on the first getMat click and then reused.
    /// </summary>
    private GameObject infoBar;

    public UIGrid skinGrid;

    public UIScrollView sv;

    /// <summary>
    /// The skin entry that is scaled up at the moment; OnClickSkin compares against it to skip
    /// repeated clicks.
    /// </summary>
    private GameObject lastSelectSkin;

    public GameObject skinPerfarb;

    /// <summary>
    /// Parking parent for skin entries that are not needed, so SkinListAutoScaling can reuse them
    /// instead of destroying them.
    /// </summary>
    public UIGrid tempScal;

    /// <summary>
    /// Returns 1 only when param is not 1 and the active toggle of group 3 maps to config id 550.
    /// It returns 0 in every other case, including when no toggle is active.
    /// </summary>
    public override int getMenuState(int param)
    {
        if (param == 1)
        {
            return 0;
        }

        var activeToggle = UIToggle.GetActiveToggle(3);
        if (activeToggle == null)
        {
            return 0;
        }

        // The dictionary indexer throws if the active toggle in group 3 is not one of this list's
        // toggles.
        var cfgId = _toggle2PetCfg[activeToggle];
        var num = 550;
        if (cfgId == num)
        {
            return 1;
        }

        return 0;
    }

    public override void onStart()
    {
        base.onStart();

        // The countdown enumerator is created before InitPetList because UpdateAllPetInfo stops it
        // on its first call. The iterator body (which reads the pet data) does not run until the
        // coroutine is started.
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpPet();
        _countDownPropTime = CountDownPropTime();
        isInit = true;
        InitPetList();

        InitListener();
        // Highlights and centres the first skin entry; InitPetList has already made sure the skin
        // grid holds one child.
        OnClickSkin(skinGrid.GetChild(0).gameObject);
    }

    private void InitListener()
    {
        UIEventListener listener = UIEventListener.Get(BtnBuy2);
        listener.onClick += OnBtnBuy2Click;
    }

    /// <summary>
    /// Builds one toggle per config key that also appears in the PetView enum, then selects the
    /// starting pet. The order matters: UpdateAllPetInfo may rewrite _currentSelectedPetCfg (a 0
    /// becomes the first config key) before InitPetSkin and InitPetView read it.
    /// </summary>
    private void InitPetList()
    {
        List<string> keys = PetConfigData.Instance.Keys.ToList();
        // SingleOrDefault throws if the user holds more than one pet entry with id 580.
        var data = UserData.Instance.Pets.SingleOrDefault(s => s.configId == 580);
        // Pet 580 is listed only while the user's entry for it exists and has expireUnlocked set.
        if (data == null || !data.expireUnlocked)
        {
            keys.Remove("580");
        }

        int starNum = 1;
        bool unlocked = false;
        float posOfPet = 0;
        for (int i = 0; i < keys.Count; i++)
        {
            int cfgId = int.Parse(keys[i]);
            if (!this.IsPetExist(cfgId))
            {
                continue;
            }

            // Owned pets, including time-limited ones, show their own star. Locked pets show the
            // configured starting star, which picks the icon variant.
            PetData data2 = UserData.Instance.GetPetDataByCfgId(cfgId);
            if (data2 != null && (data2.unlocked || data2.expireUnlocked))
            {
                starNum = data2.star;
                unlocked = true;
            }
            else
            {
                starNum = PetConfigData.Instance.GetOnePetSpecData(cfgId).star;
                unlocked = false;
            }

            GameObject go = m_PetPrefab.Clone();
            // Named by its index in the key list, so names can skip numbers wherever keys are
            // filtered out by IsPetExist.
            go.name = i.ToString();
            go.SetActive(true);
            go.setParent(m_Grid.transform, 1f);

            string spriteName = PetConfigData.Instance.GetPetViewName(cfgId, starNum);
            go.transform.FindChild("icon").GetComponent<UI2DSprite>().sprite2D =
                (SparkSingleton<PreLoadManager>.Instance.GetPetIcon(spriteName));
            go.transform.FindChild("icon").GetComponent<UI2DSprite>().MakePixelPerfect();

            go.transform.FindChild("Lock").gameObject.SetActive(!unlocked);
            go.transform.FindChild("imgRed").gameObject.SetActive(false);

            UIToggle toggle = go.GetComponent<UIToggle>();
            toggle.startsActive = (UserData.Instance.currentPetCfg == cfgId);

            if (UserData.Instance.currentPetCfg == cfgId)
            {
                toggle.transform.FindChild("imgSelect").gameObject.SetActive(true);
            }

            _toggle2PetCfg.Add(toggle, cfgId);

            // Items are placed by hand going down. For example, with a cellHeight of 100 the first
            // kept pet sits at y 0 and the second at y -100; skipped keys leave no gap.
            go.transform.localPosition = posOfPet * UnityEngine.Vector3.down;
            posOfPet += m_Grid.cellHeight;
        }

        _currentSelectedPetCfg = ScrollToPetCfg == -1 ? UserData.Instance.currentPetCfg : ScrollToPetCfg;
        UpdateAllPetInfo(_currentSelectedPetCfg);
        InitPetSkin();
        InitPetView(_currentSelectedPetCfg);
    }

    /// <summary>
    /// Redraws the whole detail panel for petCfg from config and UserData. It stops any running
    /// countdown and starts a new one only for a time-limited pet that is not permanently owned. A
    /// petCfg of 0 is replaced by the first config key and stored as the selection.
    /// </summary>
    private void UpdateAllPetInfo(int petCfg)
    {
        isInit = false;
        this.StopCoroutine(_countDownPropTime);
        if (petCfg == 0)
        {
            petCfg = int.Parse(PetConfigData.Instance.Keys.First());
            _currentSelectedPetCfg = petCfg;
        }

        OnePetSpecData petData = PetConfigData.Instance.GetOnePetSpecData(petCfg);
        OnePetUpgradeData data = PetUpgradeConfigData.Instance.GetOneUpgradeData(petCfg);
        PetData userPetData = UserData.Instance.GetPetDataByCfgId(petCfg);
        btnBuy.SetActive(false);
        BtnBuy2.SetActive(false);
        // The purchase buttons are shown only for a pet that is not the battle pet and is neither
        // owned nor time-unlocked. Pets whose costType is 99 use BtnBuy2 with the config's method
        // text, and it is coloured only when level + 1 is at least 10, i.e. user level 9 or more.
        if (UserData.Instance.currentPetCfg != petCfg && (userPetData == null || (!userPetData.unlocked && !userPetData.expireUnlocked)))
        {
            if (petData.costType == 99)
            {
                BtnBuy2.SetActive(true);
                BtnBuy2.transform.FindChild("txt").GetComponent<UILabel>().text = petData.method;
                if (UserData.Instance.level + 1 >= 10)
                {
                    BtnBuy2.BeColours();
                    BtnBuy2.transform.FindChild("txt").GetComponent<UILabel>().color = new Color(0.36078432f, 0.10196079f, 0.08627451f);
                }
                else
                {
                    BtnBuy2.BeGray(false);
                    BtnBuy2.transform.FindChild("txt").GetComponent<UILabel>().color = new Color(0.36078432f, 0.36078432f, 0.36078432f);
                }
            }
            else
            {
                btnBuy.SetActive(true);
                BtnBuy2.SetActive(false);
            }
        }

        m_PetName.text = ItemConfig.Instance.SetNameColor(petData.name, petData.fragment);

        int level;
        int star;
        bool unlocked;
        // A pet that is only time-unlocked goes through this branch, so it shows its configured
        // star and level 1, like a locked pet.
        if (userPetData == null || !userPetData.unlocked)
        {
            star = petData.star;
            level = 1;
            unlocked = false;
        }
        else
        {
            star = userPetData.star;
            level = userPetData.level;
            unlocked = true;
            if (!userPetData.unlocked && userPetData.expireUnlocked)
            {
                unlocked = false;
            }
        }

        m_ShowPetUp.UpdateIcon(userPetData);
        m_ShowPetEvo.UpdateIcon(petCfg);
        // Clamped for display and for the fragment cost, while the preview PetData below keeps the
        // stored star.
        star = Mathf.Clamp(star, 1, 5);
        m_PetLevel.text = ItemConfig.Instance.SetNameColor("Lv." + level, petData.fragment);
        for (int j = 0; j < m_StarsBg.Length; j++)
        {
            m_StarsBg[j].SetActive(j < petData.limitStar);
            if (j < petData.limitStar)
            {
                m_StarsBg[j].SetActive(true);
                m_StarsBg[j].transform.parent = StarGrid.transform;
            }
            else
            {
                m_StarsBg[j].SetActive(false);
                m_StarsBg[j].transform.parent = StarGrid.transform.parent;
            }
        }

        for (int k = 0; k < m_Stars.Length; k++)
        {
            m_Stars[k].SetActive(k < star);
        }

        StarGrid.GetComponent<UIGrid>().repositionNow = true;

        string spriteName = PetConfigData.Instance.GetPetViewName(this._currentSelectedPetCfg, 1);
        int soulId = petData.fragment;
        ItemData soulData = UserData.Instance.Items.SingleOrDefault(s => s.itemId == soulId);
        // A missing item entry counts as zero fragments.
        int num = ((soulData == null) ? 0 : soulData.count);
        int evoCost = PetConfigData.Instance.GetEvoFragment(star);
        // The evo button is coloured for any unlocked pet other than 550, whatever the fragment
        // count. Pet 550 is coloured only with enough fragments or when
        // UnlockDisplayEvent.isDifficultMeet is set. Locked pets are always grey. The label reads
        // owned/cost, e.g. "12/20".
        if (star < petData.limitStar)
        {
            m_BtnEvo.SetActive(true);
            txtFragment.GetComponent<UILabel>().text = num + "/" + evoCost;
            if (unlocked && num >= evoCost)
            {
                m_BtnEvo.BeColours();
                txtFragment.GetComponent<UILabel>().color = new Color(0.36078432f, 0.10196079f, 0.08627451f);
                m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0.36078432f, 0.10196079f, 0.08627451f);
            }
            else if (unlocked && userPetData.configId == 550 && UnlockDisplayEvent.isDifficultMeet)
            {
                m_BtnEvo.BeColours();
                txtFragment.GetComponent<UILabel>().color = new Color(0.36078432f, 0.10196079f, 0.08627451f);
                m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0.36078432f, 0.10196079f, 0.08627451f);
            }
            else if (unlocked && userPetData.configId != 550)
            {
                m_BtnEvo.BeColours();
                txtFragment.GetComponent<UILabel>().color = new Color(0.36078432f, 0.10196079f, 0.08627451f);
                m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0.36078432f, 0.10196079f, 0.08627451f);
            }
            else
            {
                m_BtnEvo.BeGray(false);
                txtFragment.GetComponent<UILabel>().color = new Color(0.38431373f, 0.38431373f, 0.38431373f);
                m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new Color(0.38431373f, 0.38431373f, 0.38431373f);
            }
        }
        else
        {
            txtFragment.GetComponent<UILabel>().text = "星级已满";
            m_BtnEvo.SetActive(false);
        }

        // The preview level is one step up, capped at maxLevel. For example, level 10 with
        // maxLevel 10 previews level 10 again, so each "Up" label equals the current value.
        int num2 = ((level >= data.maxLevel) ? level : (level + 1));

        // Temporary PetData objects only for the attribute formulas; neither is added to UserData.
        PetData petData2 = new PetData() { configId = petCfg, level = level, star = userPetData == null ? petData.star : userPetData.star };
        PetData petData3 = new PetData() { configId = petCfg, level = num2, star = userPetData == null ? petData.star : userPetData.star };

        int num3 = (int)UserAttrManager.Instance.CalcPetAttack(petData2);
        int num4 = (int)UserAttrManager.Instance.CalcPetAttack(petData3);
        TxtFighting.text = num3.ToString();
        TxtFightingUp.text = num4.ToString();

        int num5 = CalcPetAtk(petData2);
        int num6 = CalcPetAtk(petData3);
        TxtATK.text = num5.ToString();
        TxtATKUp.text = num6.ToString();
        TxtATKUp.gameObject.SetActive(true);

        int num7 = CalcPetSta(petData2);
        int num8 = CalcPetSta(petData3);
        TxtSta.text = num7.ToString();
        TxtStaUp.text = num8.ToString();
        TxtStaUp.gameObject.SetActive(true);

        // Up to three skill slots. Slots beyond the configured skill count are hidden, and the
        // rest get the skill icon, the press-for-info data and a matching normal sprite.
        for (int unlockId = 0; unlockId < 3; unlockId++)
        {
            if (unlockId >= petData.skillId.Count)
            {
                m_SkillIconList[unlockId].gameObject.SetActive(false);
                continue;
            }

            m_SkillIconList[unlockId].gameObject.SetActive(true);
            m_SkillIconList[unlockId].sprite2D = SkillConfigData.Instance.GetSkillIcon(petData.skillId[unlockId]);
            m_SkillIconList[unlockId].GetComponent<PressBtnInfomation>().setValue(petData.skillId[unlockId], 2, this._currentSelectedPetCfg, false);
            m_SkillIconList[unlockId].GetComponent<UIButton>().normalSprite2D = m_SkillIconList[unlockId].sprite2D;
        }

        // Slot 0 is never greyed here. Slot 1 becomes coloured at star 3 and slot 2 at star 5; for
        // example, star 4 shows slots 0 and 1 coloured and slot 2 grey.
        if (star < 3)
        {
            m_SkillIconList[1].gameObject.BeGray(true);
            m_SkillIconList[2].gameObject.BeGray(true);
        }
        else if (star >= 3 && star < 5)
        {
            m_SkillIconList[1].gameObject.BeColours();
            m_SkillIconList[2].gameObject.BeGray(true);
        }
        else if (star >= 5)
        {
            m_SkillIconList[1].gameObject.BeColours();
            m_SkillIconList[2].gameObject.BeColours();
        }

        m_btnEnchant.transform.FindChild("txt").GetComponent<UILabel>().text = level < data.maxLevel ? "强化" : "等级已满";

        // This block runs after the purchase-button block above and overrides it. Owned pets hide
        // both buy buttons, while locked ones set btnBuy again from costType.
        if (unlocked)
        {
            m_btnEnchant.SetActive(true);
            TxtGold.gameObject.SetActive(true);
            TxtDiamond.gameObject.SetActive(false);
            TxtTime.gameObject.SetActive(false);
            btnBuy.SetActive(false);
            BtnBuy2.SetActive(false);
        }
        else
        {
            m_btnEnchant.SetActive(false);
            TxtGold.gameObject.SetActive(false);
            TxtDiamond.text = petData.costValue.ToString();
            if (userPetData != null && userPetData.expireUnlocked)
            {
                TxtDiamond.gameObject.SetActive(petData.costType != 99);
                btnBuy.SetActive(petData.costType != 99);
                TxtTime.gameObject.SetActive(true);
                // A fresh enumerator is needed because the stored one may already have run to its
                // end.
                _countDownPropTime = CountDownPropTime();
                this.StartCoroutine(this._countDownPropTime);
            }
            else
            {
                TxtDiamond.gameObject.SetActive(petData.costType != 99);
                TxtTime.gameObject.SetActive(false);
                btnBuy.SetActive(petData.costType != 99);
            }
        }

        // The gold label shows the first cost value for raising the current level; at maxLevel it
        // keeps its last text.
        if (data.maxLevel > level)
        {
            List<int> itemList = PetUpgradeConfigData.Instance.getUpgradeCostItem(petCfg, level);
            List<int> valueList = PetUpgradeConfigData.Instance.getUpgradeCostValue(petCfg, level);
            TxtGold.text = valueList[0].ToString();
        }
    }
    /// <summary>
    /// Replaces the preview model with the one for the pet's stored star (1 if the user does not
    /// own it). It loads the prefab from Resources, rebuilds the depth widget, scales its particles
    /// to the model's world scale and plays the standby animation.
    /// </summary>
    private void InitPetView(int petCfg)
    {
        PetData petData = UserData.Instance.GetPetDataByCfgId(petCfg);
        Destroy(petViewHolder.GetComponent<prefarbWidget>());
        petViewHolder.DestroyAllChildren();
        int star = ((petData == null) ? 1 : petData.star);
        string assetName = PetConfigData.Instance.GetPetViewName(petCfg, star);
        GameObject gameObject = Resources.Load<GameObject>("Client/Pet/" + assetName).Clone();
        gameObject.setParent(petViewHolder, 1f);
        petViewHolder.gameObject.AddComponent<prefarbWidget>().depth = 30;
        gameObject.transform.ShowGameObject("Character");
        // lossyScale is read while the model is still under petViewHolder, so the scaler matches
        // the holder's world scale.
        gameObject.AddComponent<ParticleScalerRunTime>().scale = gameObject.transform.lossyScale.x;

        // The true argument also collects components on inactive children, so every Playground
        // particle system in the model is switched off.
        var ps = gameObject.GetComponentsInChildren<ParticlePlayground.PlaygroundParticlesC>(true);
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].enabled = false;
        }

        gameObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
        gameObject.GetComponentInChildren<Animator>().Play("standby");
    }
    /// <summary>
    /// The skin strip holds exactly one entry, whose icon comes from tempSkinName for the selected
    /// pet.
    /// </summary>
    private void InitPetSkin()
    {
        int skinCount = 1;
        this.SkinListAutoScaling(skinCount);
        List<Transform> skinList = skinGrid.GetChildList();
        int i = 0;
        for (; i < skinCount; i++)
        {
            UI2DSprite skinSprite = skinList[i].FindChild("skinIcon").GetComponent<UI2DSprite>();
            skinSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPetSkinIcon(tempSkinName(this._currentSelectedPetCfg));
        }
    }

    /// <summary>
    /// Waits one frame and then plays standby on the first Animator found under the preview holder,
    /// if there is one.
    /// </summary>
    private IEnumerator playStandby()
    {
        yield return null;
        var ani = petViewHolder.GetComponentInChildren<Animator>();
        if (ani)
        {
            ani.Play("standby");
        }
    }

    public override void OnMenuFocusChange(bool _isCurrentFocus)
    {
        base.OnMenuFocusChange(_isCurrentFocus);
        if (_isCurrentFocus)
        {
            // Runs on the manager's object, so the coroutine does not depend on this menu's
            // GameObject being active.
            SparkSingleton<RMDEMO_Manager>.Instance.StartCoroutine(playStandby());
            if (this._isGotoStore)
            {
                this._isGotoStore = false;
                // FirstOrDefault on a dictionary returns a pair with a null Key when nothing
                // matches, which the next check handles.
                var pair = this._toggle2PetCfg.FirstOrDefault(kv => kv.Value == this._currentSelectedPetCfg);
                if (pair.Key != null)
                {
                    var data = UserData.Instance.GetPetDataByCfgId(this._currentSelectedPetCfg);
                    if (data != null)
                    {
                        var unlock = data.unlocked || data.expireUnlocked;
                        pair.Key.transform.Find("Lock").gameObject.SetActive(!unlock);

                        this.btnBuy.SetActive(!unlock);
                        this.UpdateAllPetInfo(this._currentSelectedPetCfg);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignored while clicks are disabled or the menu is fading out; otherwise the button's
    /// GameObject name picks the action.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable)
        {
            return;
        }

        if (isFadeOut)
        {
            return;
        }

        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnEvo":
                {
                    int star;

                    // 如果英雄未解锁，星级的初始值为配置星级，如果解锁，则星级设置为玩家实际星级
                    PetData userPet = UserData.Instance.GetPetDataByCfgId(_currentSelectedPetCfg);
                    // Unlike UpdateAllPetInfo, the star used here is not clamped.
                    if (userPet == null || ! userPet.unlocked)
                    {
                        star = PetConfigData.Instance.GetOnePetSpecData(_currentSelectedPetCfg).star;
                    }
                    else
                    {
                        star = userPet.star;
                    }

                    ItemData soulData = UserData.Instance.Items.FirstOrDefault(
                        s => s.itemId == PetConfigData.Instance.GetOnePetSpecData(_currentSelectedPetCfg).fragment);
                    int num = ((soulData == null) ? 0 : soulData.count);
                    int evoCost = PetConfigData.Instance.GetEvoFragment(star);

                    // With enough fragments it evolves, which OnBtnEvoClicked still refuses for a
                    // pet that is not unlocked. Without them it sends the player to obtain more:
                    // shop tab 4 for most pets, tab 7 for 560, and for 550 a level selection whose
                    // targetMode and targetLevel preferences are written before the menu opens.
                    if (num >= evoCost)
                    {
                        OnBtnEvoClicked();
                    }
                    else if (_currentSelectedPetCfg != 550 && _currentSelectedPetCfg != 560)
                    {
                        superMarketMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<superMarketMenuLogic>("ShopMenu20", true);
                        menu.SetInitTab(4);
                    }
                    else if (_currentSelectedPetCfg == 560)
                    {
                        superMarketMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<superMarketMenuLogic>("ShopMenu20", true);
                        menu.SetInitTab(7);
                    }
                    else
                    {
                        SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetMode", 1);
                        SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetLevel", 0);
                        LevelSelectMenuLogic levelSelectMenu = SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu", true);
                        levelSelectMenu.GetIntoMap(LevelSelectMenuLogic.comesFrom.games);
                    }
                }
                break;
            case "btnBuy":
                {
                    // Both queries use the same filter, so the config and the key belong to the
                    // first series-1 store entry whose goods item detail equals the selected pet.
                    // At least one such entry must exist, or indexing [0] on the empty list
                    // throws.
                    this._oneStoreItemConfig = RftStoreConfig.Instance.Where(kv => kv.Value.series == 1 && ItemConfig.Instance.GetItemData(kv.Value.goods).detail == this._currentSelectedPetCfg).ToList()[0].Value;
                    this._index = RftStoreConfig.Instance.Where(kv => kv.Value.series == 1 && ItemConfig.Instance.GetItemData(kv.Value.goods).detail == this._currentSelectedPetCfg).ToList()[0].Key;
                    // The diamond check happens before the confirmation menu opens; BuyItem
                    // becomes its confirm callback.
                    if (this._oneStoreItemConfig.costValue > UserData.Instance.diamond)
                    {
                        URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "钻石不足");
                    }
                    else
                    {
                        this._conversionMenu = SparkSingleton<UIManager>.Instance.popMenu<ConversionMenuBuyHeroLogic>("ConversionMenuBuyHero", true);
                        this._conversionMenu.Init(this._index);
                        this._conversionMenu.BtnConfirmClicked = BuyItem;
                    }
                }
                break;
            case "btnEnchant":
                OnBtnEnchantClicked();
                break;
            case "btnProp":
                SparkSingleton<UIManager>.Instance.popMenu("PropUnlockMenu", true);
                unpopMe();
                break;
            case "getMat":
                ToMatInfoBar();
                break;
        }
    }

    /// <summary>
    /// Closes the confirmation menu and sends the purchase for the stored store key with the chosen
    /// ratio. On success, a series 0 or 1 item switches the panel to its owned state, and the
    /// active toggle in group 3 loses its lock icon before the rewards are applied and shown.
    /// </summary>
    public void BuyItem(int ratio)
    {
        this._conversionMenu.unpopMe();
        StartCoroutine(SparkSingleton<URRestClient>.Instance.purchaseHeroStore(_index, ratio, delegate(RewardResult result)
        {
            if (result.Success)
            {
                if (this._oneStoreItemConfig.series == 0 || this._oneStoreItemConfig.series == 1)
                {
                    btnBuy.gameObject.SetActive(false);
                    m_btnEnchant.SetActive(true);
                    TxtDiamond.gameObject.SetActive(false);
                    TxtGold.gameObject.SetActive(true);
                    TxtTime.gameObject.SetActive(false);
                    m_BtnEvo.BeColours();
                    txtFragment.GetComponent<UILabel>().color = new UnityEngine.Color(0.36078432f, 0.10196079f, 0.08627451f);
                    m_BtnEvo.FindChild("txt").GetComponent<UILabel>().color = new UnityEngine.Color(0.36078432f, 0.10196079f, 0.08627451f);
                    UIToggle.GetActiveToggle(3).gameObject.FindChild("Lock").SetActive(false);
                }
                ProcessReward(result);
            }
            else
            {
                URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message, null);
            }
        }));
    }

    /// <summary>
    /// The removal happens after processSpecialItems, so items 10010 and 10004 are still applied to
    /// UserData but left out of the reward popup.
    /// </summary>
    private void ProcessReward(RewardResult result)
	{
		UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
		UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
		result.Rewards.RemoveAll((BagItem item) => item.id == 10010 || item.id == 10004);
		StartCoroutine(this.showReward(result.Rewards, result.Equips));
	}

	/// <summary>
	/// Opens the trophies popup with the remaining items and equipment and waits until EventWaiter
	/// reports it done.
	/// </summary>
	private IEnumerator showReward(List<BagItem> bgItem, List<EquipData> equips)
	{
		TrophiesMenuLogic trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
		trophicsMenu.toSelectLevel = false;
		trophicsMenu.setTrophies(bgItem, equips, 0);
		yield return base.StartCoroutine(EventWaiter.Wait(trophicsMenu));
		yield break;
	}

	/// <summary>
	/// Toggle callback for list group 3. Reselecting the shown pet does nothing. Otherwise the
	/// panel switches, and the pet is also sent to battle when it is owned or time-unlocked.
	/// </summary>
	public void OnPetToggled()
	{
		UIToggle toggle = UIToggle.GetActiveToggle(3);
		if (toggle == null)
		{
			return;
		}
		int cfgId = this._toggle2PetCfg[toggle];
		if (this._currentSelectedPetCfg == cfgId)
		{
			return;
		}
		this.ChangePet(cfgId);
		this.OnBtnSelectClicked();
		SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
	}

	/// <summary>
	/// Creates the information bar only once, filled from matData at that moment; later clicks just
	/// show it again.
	/// </summary>
	private void ToMatInfoBar()
	{
		if (this.infoBar == null)
		{
			this.infoBar = Resources.Load<GameObject>("Client/UI720/SpecialItemInfomationBar");
			this.infoBar = this.infoBar.Clone();
			this.infoBar.setParent(base.transform, 1f);
			this.infoBar.FindChild("DetailEquip").GetComponent<KnapsackItemLogic>().Init(this.matData, null);
		}
		else
		{
			this.infoBar.SetActive(true);
		}
	}

	/// <summary>
	/// Makes the selected pet the battle pet on the server. It skips pets that are already current
	/// (unless the current id is 0), pets with no user data and locked pets.
	/// </summary>
	private void OnBtnSelectClicked()
	{
		if (UserData.Instance.currentPetCfg == this._currentSelectedPetCfg && UserData.Instance.currentPetCfg != 0)
		{
			return;
		}
		PetData petData = UserData.Instance.GetPetDataByCfgId(this._currentSelectedPetCfg);
		if (petData != null)
		{
			if (petData.unlocked || petData.expireUnlocked)
			{
				float atkBefore = 0f;
				float atkAfter = 0f;
				// atkBefore holds the new pet's attack and atkAfter the current pet's. The effect
				// shows new minus old, e.g. 1200 - 1000 = +200. If the current pet has no data,
				// both stay 0 and the effect shows 0.
				PetData currentPetData = UserData.Instance.GetPetDataByCfgId(UserData.Instance.currentPetCfg);
				if (petData != null && currentPetData != null)
				{
					atkBefore = UserAttrManager.Instance.CalcPetAttack(petData);
					atkAfter = UserAttrManager.Instance.CalcPetAttack(currentPetData);
				}
				SparkSingleton<URRestClient>.Instance.StartCoroutine(SparkSingleton<URRestClient>.Instance.toBattlePet(this._currentSelectedPetCfg, delegate(CommonResult result)
				{
					if (result.Success)
					{
						ShowLevelUpEffect(atkBefore - atkAfter);
						// The old battle pet's toggle is looked up before currentPetCfg is
						// overwritten below; swapping these steps would clear the new pet's marker
						// instead.
						KeyValuePair<UIToggle, int> pair = this._toggle2PetCfg.FirstOrDefault((KeyValuePair<UIToggle, int> kv) => kv.Value == UserData.Instance.currentPetCfg);
						if (pair.Key != null)
						{
							pair.Key.transform.FindChild("imgSelect").gameObject.SetActive(false);
						}
						this._toggle2PetCfg.First((KeyValuePair<UIToggle, int> kv) => kv.Value == this._currentSelectedPetCfg).Key.transform.FindChild("imgSelect").gameObject.SetActive(true);
						// The cast to ushort means config ids must fit in 0 to 65535.
						UserData.Instance.currentPetCfg = (ushort)this._currentSelectedPetCfg;
						SparkSingleton<GuideManager>.Instance.UpdatePetCondtion();
						SparkSingleton<GuideManager>.Instance.UpdateCondtion(GuideManager.GuideId.EquipGet1);
					}
					else
					{
						URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message, null);
					}
				}));
			}
		}
	}

	/// <summary>
	/// Raises the selected pet one level through the server after CanPetEnchant passes. The attack
	/// gain comes from measuring attack before and after writing the new level.
	/// </summary>
	private void OnBtnEnchantClicked()
	{
		PetData petData = UserData.Instance.GetPetDataByCfgId(this._currentSelectedPetCfg);
		if (!this.CanPetEnchant(petData))
		{
			return;
		}
		base.StartCoroutine(SparkSingleton<URRestClient>.Instance.upgradePet(petData.configId, delegate(PetUpgradeResult result)
		{
			// Guide 2210 is marked complete whether or not the upgrade succeeded.
			if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished(2210))
			{
				SparkSingleton<GuideManager2>.Instance.ForceMarkGuideComplete(2210);
			}
			if (result.Success)
			{
				float num = SparkSingleton<UserAttrManager>.Instance.CalcPetAttack(petData);
				petData.level = result.currentLevel;
				UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
				if (result.costItems != null && result.costItems.Count > 0)
				{
					UserData.Instance.processSpecialItems(result.costItems, null);
				}
				this.UpdateAllPetInfo(petData.configId);
				float num2 = SparkSingleton<UserAttrManager>.Instance.CalcPetAttack(petData);
				this.ShowLevelUpEffect(num2 - num);
				SparkSingleton<GuideManager>.Instance.UpdatePetCondtion();
				SparkSingleton<GuideManager>.Instance.UpdateCondtion(GuideManager.GuideId.EquipGet1);
				base.StopCoroutine("PlayEffect");
				base.StartCoroutine(this.PlayEffect(this.enchatEffect, -1));
			}
			else
			{
				URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, result.Message, null);
			}
		}));
	}

	/// <summary>
	/// currentPetId and userPetData are captured when the call starts, so the callback still
	/// updates the pet that was asked for even if the selection changes while the request is
	/// pending.
	/// </summary>
	private void Unlock()
	{
		int currentPetId = this._currentSelectedPetCfg;
		PetData userPetData = UserData.Instance.GetPetDataByCfgId(currentPetId);
		base.StartCoroutine(SparkSingleton<URRestClient>.Instance.unlockPet(currentPetId, delegate(PetEvoResult result)
		{
			if (result.Success)
			{
				// Unlocking sets the star back to the configured star. A pet without user data
				// gets a new level 1 entry added to UserData.Pets.
				int star = PetConfigData.Instance.GetOnePetSpecData(currentPetId).star;
				if (userPetData == null)
				{
					userPetData = new PetData
					{
						configId = currentPetId,
						level = 1,
						unlocked = true,
						star = star
					};
					UserData.Instance.Pets.Add(userPetData);
				}
				else
				{
					userPetData.unlocked = true;
					userPetData.star = star;
				}
				List<BagItem> cost = new List<BagItem>();
				cost.Add(result.costSoul);
				UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
				UserData.Instance.processSpecialItems(cost, null);
				// Clears the lock and red-dot markers on the list item for this pet before the
				// panel is redrawn.
				using (Dictionary<UIToggle, int>.Enumerator enumerator = this._toggle2PetCfg.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<UIToggle, int> kv = enumerator.Current;
						if (kv.Value == currentPetId)
						{
							kv.Key.transform.Find("Lock").gameObject.SetActive(false);
							kv.Key.transform.Find("imgRed").gameObject.SetActive(false);
						}
					}
				}
				this.UpdateAllPetInfo(currentPetId);
				SparkSingleton<GuideManager>.Instance.UpdatePetCondtion();
				SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
				SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.unlockheron);
				if (currentPetId == 550)
				{
					OnePetSpecData petData = PetConfigData.Instance.GetOnePetSpecData(currentPetId);
					SparkSingleton<UIManager>.Instance.popMenu<NewPetMenu>("NewPetMenu", true).InitMenu(petData.name);
				}
			}
			else
			{
				this.popCommonMenu(result.Message, null);
			}
		}));
	}

	/// <summary>
	/// Raises an unlocked pet's star by one after the server agrees, spending the soul item the
	/// server reports.
	/// </summary>
	private void OnBtnEvoClicked()
	{
		int currentPetId = this._currentSelectedPetCfg;
		PetData userPetData = UserData.Instance.GetPetDataByCfgId(currentPetId);
		if (userPetData == null || !userPetData.unlocked)
		{
			return;
		}
		base.StartCoroutine(SparkSingleton<URRestClient>.Instance.evolvePet(currentPetId, delegate(PetEvoResult result)
		{
			if (result.Success)
			{
				float num = SparkSingleton<UserAttrManager>.Instance.CalcPetAttack(userPetData);
				List<BagItem> list = new List<BagItem>();
				list.Add(result.costSoul);
				UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
				UserData.Instance.processSpecialItems(list, null);
				int star = userPetData.star;
				// The star is raised before UpdateAllPetInfo and UpdatePetList run, so both draw
				// the new star and its icon variant.
				userPetData.star = star + 1;
				float num2 = SparkSingleton<UserAttrManager>.Instance.CalcPetAttack(userPetData);
				this.ShowLevelUpEffect(num2 - num);
				this.UpdateAllPetInfo(currentPetId);
				this.UpdatePetList();
				SparkSingleton<GuideManager>.Instance.UpdatePetCondtion();
				SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.evolutionhero);
				base.StartCoroutine(this.PlayEffect(this.evoEffect, -1));
			}
			else
			{
				this.popCommonMenu(result.Message, null);
			}
		}));
	}

	/// <summary>
	/// Refreshes the icon and lock of the selected pet's list item for its current star. If no
	/// toggle in group 3 is active, the item is found by config id. The pet must have user data,
	/// since petData is used without a null check.
	/// </summary>
	private void UpdatePetList()
	{
		UIToggle toggle = UIToggle.GetActiveToggle(3);
		if (toggle == null)
		{
			using (Dictionary<UIToggle, int>.Enumerator enumerator = this._toggle2PetCfg.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<UIToggle, int> kv = enumerator.Current;
					if (kv.Value == this._currentSelectedPetCfg)
					{
						toggle = kv.Key;
						break;
					}
				}
			}
		}
		PetData petData = UserData.Instance.GetPetDataByCfgId(_currentSelectedPetCfg);
		string spriteName = PetConfigData.Instance.GetPetViewName(this._currentSelectedPetCfg, petData.star);
		string view = PetConfigData.Instance.GetOnePetSpecData(petData.configId).GetPetView(petData.star);
		toggle.transform.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = (SparkSingleton<PreLoadManager>.Instance.GetPetIcon(view));
		toggle.transform.FindChild("Lock").gameObject.SetActive(!(petData.unlocked || petData.expireUnlocked));
	}

	/// <summary>
	/// Scrolls the list so petCfg is in view. Lists of four or fewer are centred with Scroll(0.5).
	/// Indexes below 3 need no scroll. Otherwise the scroll amount is 1 - index; for example, index
	/// 5 scrolls by -4.
	/// </summary>
	private void MovetoPet(int petCfg)
	{
		List<int> cfgList = _toggle2PetCfg.Values.ToList();
		int index = cfgList.IndexOf(petCfg);

		// 如果英雄数小于5，不需要滑动
		if(cfgList.Count <= 4)
		{
			m_Grid.transform.parent.GetComponent<UIScrollView>().Scroll(0.5f);
			return;
		}

		// 设置下限，小于下限也不需要往下滑动
		if (index < 3)
		{
			return;
		}

		int yOffset = 1;
		m_Grid.transform.parent.GetComponent<UIScrollView>().Scroll(yOffset - index);
	}

	/// <summary>
	/// Sets the selection before the three redraws, because each of them reads
	/// _currentSelectedPetCfg.
	/// </summary>
	private void ChangePet(int petCfg)
	{
		_currentSelectedPetCfg = petCfg;
		UpdateAllPetInfo(petCfg);
		InitPetView(petCfg);
		InitPetSkin();
	}

	/// <summary>
	/// A config id counts only if it equals a value of the PetView enum, checked by a linear scan.
	/// </summary>
	private bool IsPetExist(int cfgid)
	{
		Array values = Enum.GetValues(typeof (PetView));
		for (int i = 0; i < values.Length; i++)
		{
			if ((int) values.GetValue(i) == cfgid)
			{
				return true;
			}
		}
		return false;
	}

	public override void unpopMe()
	{
		base.unpopMe();
		m_AttactUpEffect.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Clicking the skin that is already selected does nothing. Otherwise the new one scales up,
	/// the previous one scales back, and the scroll view springs so the entry's left edge lines up:
	/// index 2 with width 120 targets x -240.
	/// </summary>
	public void OnClickSkin(GameObject btn)
	{
		if (btn != lastSelectSkin)
		{
			btn.GetComponent<TweenScale>().PlayForward();
			int index = skinGrid.GetIndex(btn.transform);
			float width = btn.GetComponent<UI2DSprite>().width;
			Vector3 pos = new Vector3((float)(-(float)index) * width, 0f, 0f);
			SpringPanel.Begin(sv.gameObject, pos, 20f);
			if (lastSelectSkin != null)
			{
				lastSelectSkin.GetComponent<TweenScale>().PlayReverse();
			}
			lastSelectSkin = btn;
		}
	}
	
	/// <summary>
	/// Returns null for any pet other than the four listed ids.
	/// </summary>
	private string tempSkinName(int heroCfg)
	{
		switch (heroCfg)
		{
		case 550:
			return "Lion";
		case 500:
			return "Monkey";
		case 510:
			return "Dragon";
		case 540:
			return "Mecha";
		default:
			return null;
		}
	}
	
	/// <summary>
	/// Makes skinGrid hold exactly count children. It first pulls every parked entry back from
	/// tempScal, then clones extra entries or parks the surplus. For example, count 1 with 3
	/// children gives delta -2, and two entries move to tempScal. GetChild(0) is read again on each
	/// pass because reparenting shifts the indexes.
	/// </summary>
	private void SkinListAutoScaling(int count)
	{
		List<Transform> tempList = tempScal.GetChildList();
		int i = 0;
		int count2 = tempList.Count;
		while (i < count2)
		{
			tempList[i].SetParent(skinGrid.transform);
			i++;
		}
		int delta = count - skinGrid.transform.childCount;
		if (delta > 0)
		{
			int j = 0;
			while (j < delta)
			{
				GameObject go = skinPerfarb.Clone();
				go.setParent(skinGrid.transform, 1f);
				j++;
			}
		}
		else if (delta < 0)
		{
			int k = 0;
			int num = Mathf.Abs(delta);
			while (k < num)
			{
				skinGrid.GetChild(0).SetParent(tempScal.transform);
				k++;
			}
		}
		skinGrid.repositionNow = true;
	}

    /// <summary>
    /// Checks in order: unlocked, below maxLevel, enough resources, and below the player cap. Each
    /// failure shows its own floating message and returns false.
    /// </summary>
    private bool CanPetEnchant(PetData petData)
    {
        if (petData == null || !petData.unlocked)
        {
            URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "还未解锁");
            return false;
        }

        OnePetUpgradeData data = PetUpgradeConfigData.Instance.GetOneUpgradeData(petData.configId);
        if (petData.level >= data.maxLevel)
        {
            URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "已升至顶级");
            return false;
        }

        if (!data.IsUpgradeResEnough(petData.level))
        {
            URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "资源不足");
            return false;
        }

        // 坐骑等级不能超过玩家等级
        if (UserData.Instance.level + 1 <= petData.level)
        {
            URExtensions.PopFloatingBar(SparkSingleton<UIManager>.Instance, "坐骑等级不能超过队伍等级哦");
            return false;
        }

        return true;
    }

    private IEnumerator PlayEffect(GameObject effect, int unlockId = -1)
    {
        // Turning it off before on restarts the effect when it is already playing.
        effect.SetActive(false);
        effect.SetActive(true);
        yield return new WaitForSeconds(2f);
        if (unlockId != -1)
        {
            SparkSingleton<NewFunctionManager>.Instance.ActiveNewPet(unlockId);
        }
        effect.SetActive(false);
    }

    private void ShowLevelUpEffect(float AtcChange)
    {
        // The float change is truncated toward zero, so 12.7 shows as 12.
        this.m_AttactUpEffect.ShowAttactUp((int)AtcChange);
    }

    /// <summary>
    /// Counts down the selected pet's time-limited unlock. The remaining seconds are expire minus
    /// the seconds elapsed since startTime. When they reach zero, or are already zero or below, it
    /// rechecks temporary pets and switches the panel back to the diamond purchase view. The pet
    /// must have user data, since expire is read without a null check.
    /// </summary>
    private IEnumerator CountDownPropTime()
    {
        DateTime currDateTime = ClientTime.Now;
        PetData petData = UserData.Instance.GetPetDataByCfgId(this._currentSelectedPetCfg);
        double LeftTime = petData.expire - (currDateTime - startTime).TotalSeconds;
        while (LeftTime > 0.0)
        {
            TxtTime.gameObject.SetActive(true);
            TxtTime.text = SetLeftTimes((int)LeftTime);
            // Decrements locally once per WaitForSeconds(1) instead of reading the clock again.
            LeftTime -= 1.0;
            yield return new WaitForSeconds(1f);
        }
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpPet();
        btnBuy.gameObject.SetActive(true);
        TxtTime.gameObject.SetActive(false);
        TxtDiamond.gameObject.SetActive(true);
    }

    /// <summary>
    /// Formats at most two units, starting from the largest nonzero one, and adds a color tag for
    /// days or hours. 270000 s gives 3 days plus 3 hours; 7384 s gives 2 hours plus 3 minutes; 125
    /// s gives 2 minutes plus 5 seconds. An input of 0 returns an empty string.
    /// </summary>
    private string SetLeftTimes(int timeLeft)
    {
        string str = string.Empty;
        int day = timeLeft / 86400;
        if (day > 0)
        {
            str = "剩余" + day + "天";
            // Three or more days take one color tag and fewer days take another.
            str = ((day >= 3) ? ("[00FF00]" + str) : ("[FF9900]" + str));
            timeLeft %= 86400;
        }
        int hour = timeLeft / 3600;
        if (hour > 0)
        {
            if (day > 0)
            {
                str = str + hour + "小时";
                return str;
            }
            str = "[FF0000]剩余" + hour + "小时";
            timeLeft %= 3600;
        }
        int minute = timeLeft / 60;
        if (minute > 0)
        {
            if (str.Length > 0)
            {
                str = str + minute + "分";
                return str;
            }
            str = "剩余" + minute + "分";
            timeLeft %= 60;
        }
        int second = timeLeft;
        if (second > 0)
        {
            if (str.Length > 0)
            {
                str = str + second + "秒";
                return str;
            }
            str = "剩余" + second + "秒";
            return str;
        }
        return str;
    }

    private int CalcPetAtk(PetData petData)
    {
        OnePetSpecData data = PetConfigData.Instance.GetOnePetSpecData(petData.configId);
        OneLevelUpgradeDataPet data2 = PetUpgradeConfigData.Instance.GetOneUpgradeData(petData.configId).GetOneLevelUpgradeData(petData.level);
        // Attack is entry [1] of the star's initial values plus entry [1] of the level's per-star
        // growth; CalcPetSta uses entry [0] of both. For example, 100 initial plus 40 growth gives
        // 140.
        int _value = (data.GetInitValue(petData.star)[1] + data2.GetUpValue(petData.star, data.limitStar)[1]);
        return _value;
    }

    private int CalcPetSta(PetData petData)
    {
        OnePetSpecData data = PetConfigData.Instance.GetOnePetSpecData(petData.configId);
        OneLevelUpgradeDataPet data2 = PetUpgradeConfigData.Instance.GetOneUpgradeData(petData.configId).GetOneLevelUpgradeData(petData.level);
        int _value = (data.GetInitValue(petData.star)[0] + data2.GetUpValue(petData.star, data.limitStar)[0]);
        return _value;
    }

    /// <summary>
    /// Registered in InitListener. It opens the same shop tab 7 as the btnEvo path for pet 560.
    /// </summary>
    void OnBtnBuy2Click(GameObject obj)
    {
        superMarketMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<superMarketMenuLogic>("ShopMenu20", true);
        menu.SetInitTab(7);
    }

    /// <summary>
    /// Refreshes the panel when the menu is enabled again after its first build, so values changed
    /// elsewhere are shown.
    /// </summary>
    private void OnEnable()
    {
        if (this.isInit == false)
        {
            this.UpdateAllPetInfo(this._currentSelectedPetCfg);
        }        
    }
}
