/*
 * Runs an equipment menu whose four tabs show the bag list, enhancement with exp materials,
 * star-up evolution and decomposition of one selected equip. onStart filters the player's equips
 * by the part stored by Init, sorts them into the bag grid and clicks the first entry, whose
 * handler ItemClicked stores selectEquip and rebuilds every tab from it. Enhancement derives the
 * exp bar, gold cost and stat deltas from index-aligned owned and added material lists and a
 * preview copy, _tempEquip. Server calls run as coroutines that on success update UserData and
 * call RefreshEquipList to rebuild and reselect.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// getMenuState and OnClick override URMenuBase members; the inspector fields below must point at
/// panels whose children FindChild reaches by the path strings used throughout the class.
/// </summary>
public class EquipmentMenuLogic : URMenuBase
{
    /// <summary>
    /// Event name posted after a successful enhancement with argument 0 and after a successful
    /// evolution with argument 1.
    /// </summary>
    public static string EVENT_EQUIP_UP = "onEquipUp";
    /// <summary>
    /// Gold charged per point of exp fed into an equip: CanAddMaterial, UpdateEquipExpBar and the
    /// quick-add fill all multiply consumed exp by it, so 35 exp costs 350 gold. OnClick also uses
    /// it as the upper bound for numeric tab button names.
    /// </summary>
    public const int MONEYFACTOR = 10;
    /// <summary>
    /// Tab buttons in tab order, matching the panels backage, enhancement, starUp and release. Each
    /// needs children 0 and 1, shown while unselected, children 2 and 3, shown while selected, and
    /// an imgRed child that InitRedTag toggles on entries 1 and 2.
    /// </summary>
    public GameObject[] TabBtns;
    public GameObject equipSelect;
    public UIGrid bagGrid;
    public UIScrollView bagScrollView;
    public GameObject backage;
    public GameObject enhancement;
    public GameObject starUp;
    public GameObject release;
    public GameObject equipDetail;
    public GameObject equipPrefab;
    public GameObject logo;
    /// <summary>
    /// Row templates for the stats list: entry 0 is cloned once per base attribute and entry 1 once
    /// per ultra buff, and the parent of entry 0 must contain the Buffs container that SetItemBuff,
    /// SetInfoShows and PropChange look rows up in.
    /// </summary>
    public List<GameObject> buffPrefab;
    /// <summary>
    /// Comparison arrow sprites: entry 0 marks a selected equip or stat that beats the same-part
    /// equip worn by the current hero, entry 1 one that falls short.
    /// </summary>
    public List<Sprite> arrows;
    /// <summary>
    /// Row dot sprites: entry 0 for base attribute rows, entry 1 for ultra buff rows that are
    /// already unlocked; locked ultra rows keep the template sprite and are grayed.
    /// </summary>
    public List<Sprite> buffDot;
    /// <summary>
    /// Plus and minus buttons of the enhancement slots. PlusOrMinusMaterial reads their names,
    /// which must contain Plus or Minus and carry the material index after the first underscore.
    /// </summary>
    public List<GameObject> btnPlusOrMinusList;
    /// <summary>
    /// Enhancement exp bar; UpdateEquipExpBar sets it directly on first display and animates it
    /// through LerpSlider after material changes.
    /// </summary>
    public UISlider m_Slider;
    public Sprite normalBoard;

    /// <summary>
    /// Equips shown in the grid. With equipPart -1 it is the same list object as
    /// UserData.Instance.Equips, otherwise a filtered copy made by ToList, so removing from it
    /// reaches UserData only in the first case.
    /// </summary>
    private List<EquipData> itemEquipDatas;
    /// <summary>
    /// Grid entry currently selected. ItemClicked sets it, and the enhancement, star-up and
    /// decomposition code reads selectEquip.itemEquipData directly, so those paths require a
    /// selection to exist.
    /// </summary>
    private EquipmentItemLogic selectEquip;
    /// <summary>
    /// Owned count per exp material, index-aligned with EquipUpConfig.ExpMaterail; entries are the
    /// player's own ItemData objects when owned, otherwise zero-count placeholders.
    /// </summary>
    private List<ItemData> materialCount;
    /// <summary>
    /// Count the player has put into each enhancement slot, same indexes as materialCount; the have
    /// slot shows owned minus added.
    /// </summary>
    private List<ItemData> materialAdded;
    /// <summary>
    /// Equip ids already viewed, read from the PlayerPrefs string stored under the user id plus
    /// UnSeeEquip and split on underscores; handed to each grid item's Init.
    /// </summary>
    private List<string> unseeItemList;
    private int tab;
    /// <summary>
    /// Preview of the selected equip after the added materials are applied: UpdateEquipExpBar
    /// writes its enchant and exp, CanAddMaterial checks its enchant against the cap and
    /// ShowPropertyChanges compares its stats with the real equip.
    /// </summary>
    private EquipData _tempEquip;
    private bool _isLerpSlider;
    /// <summary>
    /// Last exp bar animation started by UpdateEquipExpBar.
    /// </summary>
    private IEnumerator _lerpSlider;
    /// <summary>
    /// Part filter set by Init: -1 shows every equip, 0 to 3 show one part, matching the titles
    /// chosen in SetBlank.
    /// </summary>
    private int equipPart = -1;
    /// <summary>
    /// Seconds left before ShowTip accepts another message; while above zero new tips are dropped.
    /// </summary>
    private float _tipShowTime;
    /// <summary>
    /// Decomposition preview entries built by ShowDecomposeItems through AddItem, one per item id.
    /// </summary>
    private List<BagItem> _bagItems;
    /// <summary>
    /// Indexed by equip quality in ShowDecomposeItems, so every quality value reaching that method
    /// must lie between 0 and 3.
    /// </summary>
    private List<int> _guarantee = new List<int> { 10012, 10016, 10017, 10018 };

    //目录页Logic
    public override int getMenuState(int param)
    {
        // Reports the active tab index, 0 to 3, as last set by ChangeTabState.
        return tab;
    }

    public void Init(int part)
    {
        // Stores the part filter that onStart and RefreshEquipList read, so it has to be called
        // before the menu starts for the filter to apply.
        equipPart = part;
    }

    public override void onStart()
    {
        int part = equipPart;
        itemEquipDatas = null;
        if (UserData.Instance.Equips != null)
        {
            // A part other than -1 keeps only equips whose config part matches it.
            if (part != -1)
            {
                itemEquipDatas = UserData.Instance.Equips.Where(x => EquipConfig.Instance.get(x.equip).part == part).ToList();

            }
            else
            {
                itemEquipDatas = UserData.Instance.Equips;

            }

        }



        // With no equips, or none of the requested part, the menu opens on the backage tab in its
        // blank state and returns before any button listener is registered.
        if (UserData.Instance.Equips == null || itemEquipDatas == null || itemEquipDatas.Count == 0)
        {
            ChangeTabState(0);
            SetBlank();
            return;
        }
        // DetailEquip is hidden by SetBlank, so it is shown again before the grid is filled.
        equipDetail.FindChild("DetailEquip").SetActive(true);
        logo.SetActive(false);
        // If selectEquip is still null at this point, SetInfoShows and InitRedTag do nothing; the
        // click below fills them in.
        ChangeTabState(0);
        // Seen-state must be loaded before InitEqiups, because each grid item receives
        // unseeItemList in its Init.
        InitUnSeeQuip(itemEquipDatas);
        InitEqiups(itemEquipDatas);
        // Invoking the first item's ButtonClickAction runs ItemClicked for it, which highlights it
        // and fills every tab; selectEquip is then set again to the same item.
        if (bagGrid.transform.childCount != 0)
        {
            EquipmentItemLogic item = bagGrid.transform.GetChild(0).gameObject.GetComponent<EquipmentItemLogic>();
            item.ButtonClickAction(item);
            selectEquip = item;
        }
        // Listeners are attached with += after the auto-selection, so every handler finds
        // selectEquip set when clicked.
        InitEventListener();
    }

    /// <summary>
    /// Marks as seen every equip in the list whose quality does not exceed that of the same-part
    /// equip worn by the current hero, appending its id to the underscore-separated PlayerPrefs
    /// string, then reloads unseeItemList from that string.
    /// </summary>
    private void InitUnSeeQuip(List<EquipData> equipList)
    {
        // The key is built from the user id, so each account keeps its own seen list.
        string equipStr = PlayerPrefs.GetString(UserData.Instance.id + "UnSeeEquip");
        unseeItemList = equipStr.Split('_').ToList();
        if (equipStr != null)
        {
            foreach (EquipData eq in equipList)
            {
                OneEquipConfig config = EquipConfig.Instance.get(eq.equip);
                // SingleOrDefault expects at most one equip per part worn by the current hero;
                // more than one match throws InvalidOperationException.
                EquipData hero = equipList.SingleOrDefault(equip => equip.hero == UserData.Instance.currentHeroCfg && EquipConfig.Instance.get(equip.equip).part == config.part);
                // Example: if the worn equip of this part has quality 2, a bag equip of the same
                // part with quality 1 or 2 is marked seen and one with quality 3 is not.
                if (hero != null && config.quality <= EquipConfig.Instance.get(hero.equip).quality)
                {
                    if (equipStr == null)
                    {
                        PlayerPrefs.SetString(UserData.Instance.id + "UnSeeEquip", eq.equip.ToString());
                        PlayerPrefs.Save();
                    }
                    else if (!unseeItemList.Contains(eq.equip.ToString()))
                    {
                        PlayerPrefs.SetString(UserData.Instance.id + "UnSeeEquip", equipStr + "_" + eq.equip);
                        PlayerPrefs.Save();
                    }
                }
            }
            // Reading the key again picks up the ids written in the loop, so the grid items get
            // the updated list.
            equipStr = PlayerPrefs.GetString(UserData.Instance.id + "UnSeeEquip");
            unseeItemList = equipStr.Split('_').ToList();
        }
    }

    /// <summary>
    /// Hooks the five action buttons and every plus or minus button to their handlers; the child
    /// names here must match the prefab hierarchy.
    /// </summary>
    private void InitEventListener()
    {
        var btnEquip = equipDetail.FindChild("btnEquip").gameObject;
        var listener = UIEventListener.Get(btnEquip);
        listener.onClick += OnClickEquipBtn;

        var btnEnchantOnce = enhancement.FindChild("btnEnchantOnce").gameObject;
        var listenerOnce = UIEventListener.Get(btnEnchantOnce);
        listenerOnce.onClick += OnBtnQuickAddClicked;

        var btnEnchant = enhancement.FindChild("btnEnchant").gameObject;
        var listenerStr = UIEventListener.Get(btnEnchant);
        listenerStr.onClick += LayerInfoBtnIntensifyClicked;

        var btnStarUp = starUp.FindChild("StarUp").gameObject;
        var listenerStarUp = UIEventListener.Get(btnStarUp);
        listenerStarUp.onClick += LayerEvolutionBtnEvoClicked;

        var btnDecompose = release.FindChild("btnDecompose").gameObject;
        var listenerDecompose = UIEventListener.Get(btnDecompose);
        listenerDecompose.onClick += OnDecomposeItemsButtonClick;

        foreach (var plusOrMinusBtn in btnPlusOrMinusList)
        {
            var listener2 = UIEventListener.Get(plusOrMinusBtn);
            listener2.onClick += PlusOrMinusMaterial;
        }
    }
    /// <summary>
    /// Grays all five action buttons with the same dark gray text and turns off the colliders of
    /// the plus and minus buttons so material counts cannot change; SetBlank calls it last.
    /// </summary>
    private void DisableButton()
    {
        var btnEquip = equipDetail.FindChild("btnEquip").gameObject;
        var btnEnchantOnce = enhancement.FindChild("btnEnchantOnce").gameObject;
        var btnEnchant = enhancement.FindChild("btnEnchant").gameObject;
        var btnStarUp = starUp.FindChild("StarUp").gameObject;
        var btnDecompose = release.FindChild("btnDecompose").gameObject;

        btnEquip.BeGray(false);
        btnEquip.FindChild("txt").GetComponent<UILabel>().color = new Color(0.361f, 0.361f, 0.361f);
        btnEnchantOnce.BeGray(false);
        btnEnchantOnce.FindChild("txt").GetComponent<UILabel>().color = new Color(0.361f, 0.361f, 0.361f);
        btnEnchant.BeGray(false);
        btnEnchant.FindChild("txt").GetComponent<UILabel>().color = new Color(0.361f, 0.361f, 0.361f);
        btnEnchant.FindChild("value").GetComponent<UILabel>().color = new Color(0.361f, 0.361f, 0.361f);
        btnStarUp.BeGray(false);
        btnStarUp.FindChild("txt").GetComponent<UILabel>().color = new Color(0.361f, 0.361f, 0.361f);
        btnDecompose.BeGray(false);
        btnDecompose.FindChild("txt").GetComponent<UILabel>().color = new Color(0.361f, 0.361f, 0.361f);
        foreach (var plusOrMinusBtn in btnPlusOrMinusList)
        {
            plusOrMinusBtn.GetComponent<BoxCollider>().enabled = false;
        }
    }
    /// <summary>
    /// Switches the visible tab: for the chosen index, children 0 and 1 of its button are hidden
    /// and 2 and 3 shown, the reverse for the others, and only the matching panel among backage,
    /// enhancement, starUp and release stays active.
    /// </summary>
    private void ChangeTabState(int tabIndex)
    {
        tab = tabIndex;
        for (int i = 0; i < TabBtns.Length; i++)
        {
            TabBtns[i].transform.GetChild(0).gameObject.SetActive(!(tabIndex == i));
            TabBtns[i].transform.GetChild(1).gameObject.SetActive(!(tabIndex == i));
            TabBtns[i].transform.GetChild(2).gameObject.SetActive(tabIndex == i);
            TabBtns[i].transform.GetChild(3).gameObject.SetActive(tabIndex == i);
        }
        backage.SetActive(tabIndex == 0);
        enhancement.SetActive(tabIndex == 1);
        starUp.SetActive(tabIndex == 2);
        release.SetActive(tabIndex == 3);

        // Reapplies which arrows and change labels are visible for this tab, then recomputes the
        // red dots, whose position depends on the active tab.
        SetInfoShows(tabIndex);
        InitRedTag();

        // Entering tab 1 or tab 2 starts that tab's guide only while the guide is unfinished and
        // UserDataExt returns a non-null equip for it.
        if (tabIndex == 1 && !SparkSingleton<GuideManager2>.Instance.isGuideFinished(2222) && UserDataExt.checkFirstEquipUpgrade(null) != null)
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(2222);
        }
        if (tabIndex == 2 && !SparkSingleton<GuideManager2>.Instance.isGuideFinished(2224) && UserDataExt.checkFirstEquipEvo(null) != null)
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(2224);
        }
    }

    /// <summary>
    /// Controls tab-dependent visibility through alpha rather than active state: comparison arrows
    /// show only on tab 0 and stat change labels only on tab 1. Because PropChange and
    /// ShowPropertyChanges toggle active state for content, the two settings combine without
    /// overwriting each other.
    /// </summary>
    private void SetInfoShows(int tabIndex)
    {
        if (selectEquip != null)
        {
            OneEquipConfig _oneEquipConfig = EquipConfig.Instance.get(selectEquip.itemEquipData.equip);
            Transform Buffs = buffPrefab[0].transform.parent.FindChild("Buffs");
            if (tabIndex != 0)
            {
                // Loops over the selected equip's base attributes, so rows item_0 onward must
                // already exist under Buffs; SetItemBuff creates them one frame after clearing.
                for (int i = 0; i < _oneEquipConfig.attrs.Count; i++)
                {
                    Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").GetComponent<UI2DSprite>().alpha = 0;
                }

                equipDetail.FindChild("DetailEquip/TxtNub/imgArrow").gameObject.GetComponent<UI2DSprite>().alpha = 0;
            }
            else
            {
                for (int i = 0; i < _oneEquipConfig.attrs.Count; i++)
                {
                    Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").GetComponent<UI2DSprite>().alpha = 1;
                }

                equipDetail.FindChild("DetailEquip/TxtNub/imgArrow").gameObject.GetComponent<UI2DSprite>().alpha = 1;
            }
            if (tabIndex != 1)
            {
                for (int i = 0; i < _oneEquipConfig.attrs.Count; i++)
                {
                    equipDetail.FindChild("Prop/Buffs/item_" + i + "/TxtDesc/Change").GetComponent<UILabel>().alpha = 0;
                }
                equipDetail.FindChild("DetailEquip/TxtNub/Change").GetComponent<UILabel>().alpha = 0;
                equipDetail.FindChild("DetailEquip/TxtName/Change").gameObject.GetComponent<UILabel>().alpha = 0;
            }
            else
            {
                for (int i = 0; i < _oneEquipConfig.attrs.Count; i++)
                {
                    equipDetail.FindChild("Prop/Buffs/item_" + i + "/TxtDesc/Change").GetComponent<UILabel>().alpha = 1;
                }
                equipDetail.FindChild("DetailEquip/TxtNub/Change").GetComponent<UILabel>().alpha = 1;
                equipDetail.FindChild("DetailEquip/TxtName/Change").gameObject.GetComponent<UILabel>().alpha = 1;
            }
        }
    }


    /// <summary>
    /// Tab buttons are named by their index. Names that do not parse as integers are ignored, as
    /// are numbers above MONEYFACTOR; a button named 2 calls the base handler and opens tab 2,
    /// while one named 11 returns early.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        int num;
        if (int.TryParse(btn.name, out num))
        {
            if (num > MONEYFACTOR)
            {
                return;
            }
            base.OnClick(btn);
            ChangeTabState(int.Parse(btn.name));
        }
    }

    #region Logic

    /// <summary>
    /// Central selection handler: highlights the clicked entry's Select child and hides the others,
    /// records the equip as seen, then rebuilds the detail panel and every tab.
    /// </summary>
    private void ItemClicked(EquipmentItemLogic item)
    {
        for (int i = 0; i < bagGrid.transform.childCount; i++)
        {
            if (bagGrid.transform.GetChild(i).GetComponent<EquipmentItemLogic>() != item)
            {
                bagGrid.transform.GetChild(i).FindChild("Select").gameObject.SetActive(false);
            }
            else
            {
                bagGrid.transform.GetChild(i).FindChild("Select").gameObject.SetActive(true);
            }
        }

        string equipStr = PlayerPrefs.GetString(UserData.Instance.id + "UnSeeEquip");
        if (equipStr != null)
        {
            string[] str = equipStr.Split('_');
            // The seen list is an underscore-joined string, so an id is appended only when the
            // split does not already contain it; for example 101_205 plus 330 becomes 101_205_330.
            if (!str.Contains(item.itemEquipData.equip.ToString()))
            {
                PlayerPrefs.SetString(UserData.Instance.id + "UnSeeEquip", equipStr + "_" + item.itemEquipData.equip);
                PlayerPrefs.Save();
            }
        }
        else
        {
            PlayerPrefs.SetString(UserData.Instance.id + "UnSeeEquip", item.itemEquipData.equip.ToString());
            PlayerPrefs.Save();
        }


        SetSelectedItemInfo(item);
        // Order matters: SetSelectedItemInfo works from the item argument, but RefreshEquipBtn,
        // InitEnhanInfo, InitStarUp, ShowDecomposeItems and InitRedTag all read selectEquip, so it
        // must hold the clicked item before they run.
        selectEquip = item;
        RefreshEquipBtn();
        InitEnhanInfo();
        InitStarUp();
        ShowDecomposeItems();
        InitRedTag();
    }


    /// <summary>
    /// The same button wears or removes: WearEquip sends an unequip when the selected equip is
    /// already on the current hero.
    /// </summary>
    private void OnClickEquipBtn(GameObject obj)
    {
        if (selectEquip != null)
        {
            StartCoroutine(WearEquip(UserData.Instance.CurrentHero, selectEquip.itemEquipData));
        }
    }



    /// <summary>
    /// Fills the grid from the list: sets the title, sorts, reuses existing grid children before
    /// cloning new ones, drops surplus children and enables scrolling only past three rows.
    /// </summary>
    private void InitEqiups(List<EquipData> equipDatas)
    {
        if (equipPart != -1)
        {
            // With a part filter every entry shares one part, so the first entry's type names the
            // whole list; this needs a non-empty list.
            backage.FindChild("TitleBG/TxtName").GetComponent<UILabel>().text = EquipConfig.Instance.GetEquipType(equipDatas[0].equip);
        }
        else
        {
            backage.FindChild("TitleBG/TxtName").GetComponent<UILabel>().text = "装备";
        }
        // 排序
        if (equipDatas != null && equipDatas.Count > 0)
        {
            equipDatas = SortEquipList(equipDatas);
        }
        for (int i = 0; i < equipDatas.Count; i++)
        {
            GameObject newItemSprite;
            if (i < bagGrid.transform.childCount)
            {
                newItemSprite = bagGrid.GetChild(i).gameObject;
            }
            else
            {
                // Only newly cloned entries are subscribed here, so reused children are not
                // subscribed to ItemClicked a second time.
                newItemSprite = equipPrefab.Clone();
                newItemSprite.GetComponent<EquipmentItemLogic>().ButtonClickAction += ItemClicked;
            }
            InitEquipItem(newItemSprite, equipDatas[i]);
        }
        for (int i = equipDatas.Count; i < bagGrid.transform.childCount; i++)
        {
            bagGrid.transform.GetChild(i).gameObject.SetActive(false);
            bagGrid.RemoveChild(bagGrid.transform.GetChild(i));
        }
        // Scrolling turns on only past three full rows; with maxPerLine 4, twelve entries stay
        // fixed and a thirteenth enables the scroll view.
        if (bagGrid.transform.childCount <= 3 * bagGrid.GetComponent<UIGrid>().maxPerLine)
        {
            bagGrid.transform.parent.GetComponent<UIScrollView>().enabled = false;
        }
        else
        {
            bagGrid.transform.parent.GetComponent<UIScrollView>().enabled = true;
        }
        // Asks UIGrid to lay out its children again, since entries were added, renamed or removed.
        bagGrid.repositionNow = true;
    }

    /// <summary>
    /// Parents the entry under the grid, initialises it with its data and the seen list, resets its
    /// scale and names it after the config itemId.
    /// </summary>
    private void InitEquipItem(GameObject item, EquipData data)
    {
        item.transform.SetParent(bagGrid.transform);
        item.GetComponent<EquipmentItemLogic>().Init(data, unseeItemList);
        item.SetActive(true);
        item.transform.localScale = new Vector3(1f, 1f, 1f);
        item.name = EquipConfig.Instance.get(data.equip).itemId.ToString();
    }

    /// <summary>
    /// Rebuilds after any change to UserData: refreshes the equip button from the current
    /// selection, refilters equips by part, redraws the grid and reselects the entry holding
    /// eqData, which reruns ItemClicked. ChangeTabState then restores the active tab's visibility
    /// rules; an empty result shows the blank state instead.
    /// </summary>
    private void RefreshEquipList(EquipData eqData)
    {
        RefreshEquipBtn();

        if (equipPart != -1)
        {
            itemEquipDatas = UserData.Instance.Equips.Where(x => EquipConfig.Instance.get(x.equip).part == equipPart).ToList();
        }
        else
        {
            itemEquipDatas = UserData.Instance.Equips;
        }
        if (itemEquipDatas != null && itemEquipDatas.Count != 0)
        {
            InitUnSeeQuip(itemEquipDatas);
            InitEqiups(itemEquipDatas);
            for (int i = 0; i < bagGrid.transform.childCount; i++)
            {
                EquipmentItemLogic item = bagGrid.transform.GetChild(i).GetComponent<EquipmentItemLogic>();
                // When no entry's data compares equal to eqData, no click runs and the previous
                // selection and panels stay as they were.
                if (item.itemEquipData == eqData)
                {
                    item.ButtonClickAction(item);
                    break;
                }
            }
            ChangeTabState(tab);
        }
        else
        {
            SetBlank();
        }
    }

    /// <summary>
    /// Puts equips worn by any hero before unworn ones. Each group is sorted three times with
    /// OrderByDescending, which is stable, so the last key dominates: power first, quality for
    /// equal power, enchant for equal quality. Example: two unworn equips with equal power and
    /// quality keep the higher-enchant one first.
    /// </summary>
    private List<EquipData> SortEquipList(List<EquipData> equipDatas)
    {
        List<EquipData> equips = new List<EquipData>();
        List<EquipData> equipsWithHero = new List<EquipData>();
        equipsWithHero = equipDatas.Where(equip => equip.hero != 0).ToList();


        List<EquipData> equipsWithoutHero = new List<EquipData>();
        equipsWithoutHero = equipDatas.Where(equip => equip.hero == 0).ToList();

        equipsWithHero = SortByEnchant(equipsWithHero);
        equipsWithoutHero = SortByEnchant(equipsWithoutHero);

        equipsWithHero = SortByQuality(equipsWithHero);
        equipsWithoutHero = SortByQuality(equipsWithoutHero);

        equipsWithHero = SortByPower(equipsWithHero);
        equipsWithoutHero = SortByPower(equipsWithoutHero);

        foreach (var param in equipsWithHero)
        {
            equips.Add(param);
        }
        foreach (var data in equipsWithoutHero)
        {
            equips.Add(data);
        }
        return equips;
    }
    private List<EquipData> SortByPower(List<EquipData> equips)
    {
        // Power is computed for each equip alone by passing CalcEquipAttack a one-element list.
        return equips.OrderByDescending(x => SparkSingleton<UserAttrManager>.Instance.CalcEquipAttack(new List<EquipData> { x })).ToList();
    }
    private List<EquipData> SortByEnchant(List<EquipData> equips)
    {
        return equips.OrderByDescending(x => EquipConfig.Instance.GetEquipCurrentEnchant(x, x.enchant)).ToList();
    }
    private List<EquipData> SortByQuality(List<EquipData> equips)
    {
        return equips.OrderByDescending(x => EquipConfig.Instance.get(x.equip).quality).ToList();
    }

    /// <summary>
    /// Fills the detail panel for the clicked entry: stars, the entry's number, quality frame and
    /// icon, name, part, worn marker, power and level. It then compares power with the same-part
    /// equip the current hero wears and starts the stats rebuild.
    /// </summary>
    private void SetSelectedItemInfo(EquipmentItemLogic item)
    {
        // Grade
        OneEquipConfig _oneEquipConfig = EquipConfig.Instance.get(item.itemEquipData.equip);
        GameObject stars = equipSelect.FindChild("Stars");
        // Five fixed star images; a 3-star equip lights ImgStar0 to ImgStar2.
        stars.FindChild("ImgStar0").SetActive(_oneEquipConfig.star > 0);
        stars.FindChild("ImgStar1").SetActive(_oneEquipConfig.star > 1);
        stars.FindChild("ImgStar2").SetActive(_oneEquipConfig.star > 2);
        stars.FindChild("ImgStar3").SetActive(_oneEquipConfig.star > 3);
        stars.FindChild("ImgStar4").SetActive(_oneEquipConfig.star > 4);

        GameObject greyStars = equipSelect.FindChild("GreyStars");
        // Highest star reached by any config in the same series, shown as grey stars; a 2-star
        // equip of a series topping out at 4 shows 2 lit over 4 grey.
        int maxstar = EquipConfig.Instance.Where(e => e.Value.series == _oneEquipConfig.series).Max(e => e.Value.star);
        greyStars.FindChild("ImgStar0").SetActive(maxstar > 0);
        greyStars.FindChild("ImgStar1").SetActive(maxstar > 1);
        greyStars.FindChild("ImgStar2").SetActive(maxstar > 2);
        greyStars.FindChild("ImgStar3").SetActive(maxstar > 3);
        greyStars.FindChild("ImgStar4").SetActive(maxstar > 4);

        equipSelect.FindChild("TxtNum").GetComponent<UILabel>().text = item.txtNum.text;
        equipSelect.FindChild("Equip_Lv").GetComponent<UI2DSprite>().sprite2D = item.qualitySprite.sprite2D;
        equipSelect.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = item.icon.sprite2D;


        GameObject detailEquip = equipDetail.FindChild("DetailEquip");
        detailEquip.FindChild("TxtName").GetComponent<UILabel>().text = _oneEquipConfig.name;
        detailEquip.FindChild("HaveEquiped").SetActive(item.itemEquipData.hero != 0);
        detailEquip.FindChild("EquipPart").GetComponent<UILabel>().text = EquipConfig.Instance.GetEquipType(item.itemEquipData.equip);


        //战力计算
        UILabel attrEquip = detailEquip.FindChild("TxtNub").GetComponent<UILabel>();
        UserAttrManager userAttrManager = SparkSingleton<UserAttrManager>.Instance;
        attrEquip.text = userAttrManager.CalcEquipAttack(new List<EquipData> { item.itemEquipData }).ToString();

        // 等级
        detailEquip.FindChild("LabelGrade").GetComponent<UILabel>().text = "装备等级" + _oneEquipConfig.lv;
        // The label turns red when the equip level exceeds the current hero's level, the same
        // condition under which RefreshEquipBtn grays the equip button.
        if (_oneEquipConfig.lv > UserData.Instance.CurrentHero.level)
        {
            detailEquip.FindChild("LabelGrade").GetComponent<UILabel>().color = new Color(0.99f, 0.247f, 0.247f);
            detailEquip.FindChild("LabelGrade").GetComponent<UILabel>().effectColor = new Color(0.011f, 0.05f, 0.011f);
        }
        else
        {
            detailEquip.FindChild("LabelGrade").GetComponent<UILabel>().color = new Color(0.11f, 0.17f, 0.42f);
            detailEquip.FindChild("LabelGrade").GetComponent<UILabel>().effectColor = new Color(0.55f, 0.7f, 0.87f);
        }

        //比较战力
        EquipData heroEquip = itemEquipDatas.SingleOrDefault(equip => equip.hero == UserData.Instance.currentHeroCfg && EquipConfig.Instance.get(equip.equip).part == _oneEquipConfig.part);
        float curEquipPower = userAttrManager.CalcEquipAttack(new List<EquipData> { item.itemEquipData });
        float heroEquipPower = 0f;
        if (heroEquip != null)
        {
            heroEquipPower = userAttrManager.CalcEquipAttack(new List<EquipData> { heroEquip });
        }

        // Up arrow when nothing of this part is worn or the selected equip is stronger, down arrow
        // when weaker, no arrow when equal, including when the selected equip is itself the worn
        // one.
        if (heroEquip == null || curEquipPower > heroEquipPower)
        {
            detailEquip.FindChild("TxtNub/imgArrow").gameObject.SetActive(true);
            detailEquip.FindChild("TxtNub/imgArrow").gameObject.GetComponent<UI2DSprite>().sprite2D = arrows[0];
        }
        if (heroEquip != null && curEquipPower < heroEquipPower)
        {
            detailEquip.FindChild("TxtNub/imgArrow").gameObject.SetActive(true);
            detailEquip.FindChild("TxtNub/imgArrow").gameObject.GetComponent<UI2DSprite>().sprite2D = arrows[1];
        }
        if (heroEquip != null && curEquipPower == heroEquipPower)
        {
            detailEquip.FindChild("TxtNub/imgArrow").gameObject.SetActive(false);
        }

        // Stat rows are rebuilt in a coroutine because it waits a frame between clearing the old
        // rows and creating new ones.
        StartCoroutine(SetItemBuff(heroEquip, item.itemEquipData));
    }

    /// <summary>
    /// Clears all rows under Buffs, waits one frame, then stacks one row per base attribute
    /// followed by one per ultra buff, each placed below the previous by its label height plus 10.
    /// Example: rows with 24-high labels sit at y 0, -34 and -68. It ends by setting the comparison
    /// arrows through PropChange.
    /// </summary>
    private IEnumerator SetItemBuff(EquipData heroEquip, EquipData equipData)
    {

        //数值
        int space = 0;
        OneEquipConfig _oneEquipConfig = EquipConfig.Instance.get(equipData.equip);
        List<int> ats = _oneEquipConfig.attrs;
        Transform Buffs = buffPrefab[0].transform.parent.FindChild("Buffs");
        SparkExtensions.DestroyAllChildren(Buffs);
        // The one-frame wait separates removing the old rows from creating new rows with the same
        // item_ names, which PropChange and SetInfoShows find by path.
        yield return null;
        for (int i = 0; i < ats.Count; i++)
        {
            GameObject item = buffPrefab[0].gameObject.Clone();
            item.GetComponent<UI2DSprite>().sprite2D = buffDot[0];
            item.name = "item_" + i;
            item.SetActive(true);
            item.setParent(Buffs, 1f);
            UILabel desc = item.FindChild("TxtDesc").GetComponent<UILabel>();
            string buffName;
            desc.text = EquipConfig.Instance.GetBuffDesc(equipData, ats[i], out buffName, 0f);
            item.transform.localPosition = new Vector3(0, -space, 0);
            space += desc.height + 10;
        }

        //特殊技能+护盾
        EquipData _equipData = equipData;
        List<int> buffs = new List<int>();
        List<int> allBuffs = EquipConfig.Instance.GetAllUltraBuff(equipData.equip);
        foreach (int buff in allBuffs)
        {
            buffs.Add(buff);
        }
        for (int i = 0; i < buffs.Count; i++)
        {
            int _buffid = buffs[i];
            GameObject item = buffPrefab[1].gameObject.Clone();
            item.name = _buffid.ToString();
            item.SetActive(true);
            item.setParent(Buffs, 1f);
            bool istrue = EquipConfig.Instance.IsLimitBuffActive(_buffid, _equipData);
            string desStr = string.Empty;
            // An ultra buff is unlocked only while ultAttrs has an entry at its index; otherwise
            // the row is grayed, described as inactive and given an unlock note, two stars for the
            // first slot and three stars for later ones.
            if (_oneEquipConfig.ultAttrs.Count > i)
            {
                item.GetComponent<UI2DSprite>().sprite2D = buffDot[1];
            }
            else
            {
                item.BeGray(false);
                istrue = false;
                if (i == 0)
                {
                    desStr = "（二星解锁）";
                }
                else
                {
                    desStr = "（三星解锁）";
                }
            }
            // A buff equal to the equip's attr1 is described as group 1, any other as group 2.
            int group = _buffid == _equipData.attr1 ? 1 : 2;
            UILabel desc = item.transform.GetChild(0).GetComponent<UILabel>();
            desc.text = EquipConfig.Instance.GetLimitEqBuffDes(_buffid, _oneEquipConfig, _equipData, istrue, group)+desStr;
            item.transform.localPosition = new Vector3(0, -space, 0);
            space += desc.height + 10;
        }
        PropChange(EquipConfig.Instance.get(equipData.equip), heroEquip, equipData);
    }
    /// <summary>
    /// Sets an arrow on each base attribute row by comparing with the worn same-part equip, pairing
    /// attributes by effect type. A higher value or no counterpart gives arrows[0], a lower one
    /// arrows[1], and an equal value hides the arrow only when both equips carry the same attribute
    /// id. Arrows are made transparent off tab 0.
    /// </summary>
    private void PropChange(OneEquipConfig data, EquipData heroEq, EquipData selectEq)
    {
        Transform Buffs = buffPrefab[0].transform.parent.FindChild("Buffs");
        OneEquipConfig oldData = null;
        Dictionary<int, BuffProperty> oldProDic = new Dictionary<int, BuffProperty>();
        if (heroEq != null)
        {
            oldData = EquipConfig.Instance.get(heroEq.equip);
            foreach (int attr in oldData.attrs)
            {
                // Dictionary.Add throws ArgumentException if the worn equip has two attributes
                // with the same effect.
                oldProDic.Add(BuffPropertyConfig.Instance.get(attr).effect, (BuffPropertyConfig.Instance.get(attr)));
            }
        }
        for (int i = 0; i < data.attrs.Count; i++)
        {
            int m = BuffPropertyConfig.Instance.get(data.attrs[i]).effect;
            // The worn equip's value for this effect is higher, so the row gets the down arrow.
            if (oldData != null && oldProDic.Keys.Contains(m) && EquipConfig.Instance.GetBuffValue(heroEq, oldProDic[m].id) > EquipConfig.Instance.GetBuffValue(selectEq, data.attrs[i]))
            {
                Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").GetComponent<UI2DSprite>().sprite2D = arrows[1];
                Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").gameObject.SetActive(true);
                if (tab != 0)
                {
                    Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").GetComponent<UI2DSprite>().alpha = 0;
                }
            }

            // No worn equip, no attribute of this effect on it, or a lower value on it: the row
            // gets the up arrow.
            if (oldData == null || !oldProDic.Keys.Contains(m) || EquipConfig.Instance.GetBuffValue(heroEq, oldProDic[m].id) < EquipConfig.Instance.GetBuffValue(selectEq, data.attrs[i]))
            {
                Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").GetComponent<UI2DSprite>().sprite2D = arrows[0];
                Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").gameObject.SetActive(true);
                if (tab != 0)
                {
                    Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").GetComponent<UI2DSprite>().alpha = 0;
                }
            }

            // The equal test looks up the selected attribute's own id on both equips, so it
            // applies when the worn equip lists exactly that attribute.
            if (oldData != null && oldData.attrs.Contains(data.attrs[i]) && EquipConfig.Instance.GetBuffValue(heroEq, data.attrs[i]) == EquipConfig.Instance.GetBuffValue(selectEq, data.attrs[i]))
            {
                Buffs.FindChild("item_" + i + "/TxtDesc/imgArrow").gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region 上下阵

    //换装备
    private IEnumerator WearEquip(HeroData heroData, EquipData eqData)
    {
        // Toggles the equip on heroData: if heroData already wears it, the request sends hero 0
        // and the local slot becomes -1; otherwise it sends the hero's config id and the slot gets
        // the equip id.
        uint heroDataConifg = eqData.hero == heroData.configID ? 0 : (uint)heroData.configID;

        int equipId = eqData.hero == heroData.configID ? -1 : (int)eqData.id;

        // On success the slot for the equip's part changes locally in three steps: the hero that
        // wore this equip loses it, the equip in heroData's slot is marked unworn, then slot and
        // equip hero are set. For a removal the previous wearer is heroData, so its slot goes to
        // -1, the second step is skipped, and the slot stays -1 with hero 0.
        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.wearEquip((int)eqData.id, (int)heroDataConifg,
            (CommonResult result) =>
            {
                if (result.Success)
                {
                    switch (EquipConfig.Instance.get(eqData.equip).part)
                    {
                        case 0:
                            if (eqData.hero != 0)   // 表示之前是穿戴的，上面有装备，将之前的装备卸下。
                            {
                                HeroData previousHero = UserData.Instance.Heroes.SingleOrDefault(x => x.configID == eqData.hero);
                                previousHero.equip0 = -1;
                            }

                            if (heroData.equip0 != -1)
                            {
                                //替换装备
                                UserData.Instance.GetEquipData(heroData.equip0).hero = 0;
                                heroData.equip0 = -1;
                            }
                            heroData.equip0 = equipId;
                            eqData.hero = heroDataConifg;
                            break;
                        case 1:
                            if (eqData.hero != 0)
                            {
                                HeroData previousHero = UserData.Instance.Heroes.SingleOrDefault(x => x.configID == eqData.hero);
                                previousHero.equip1 = -1;

                            }

                            if (heroData.equip1 != -1)
                            {
                                //替换装备
                                UserData.Instance.GetEquipData(heroData.equip1).hero = 0;
                                heroData.equip1 = -1;
                            }
                            heroData.equip1 = equipId;
                            eqData.hero = heroDataConifg;
                            break;
                        case 2:
                            if (eqData.hero != 0)
                            {
                                HeroData previousHero = UserData.Instance.Heroes.SingleOrDefault(x => x.configID == eqData.hero);
                                previousHero.equip2 = -1;
                            }

                            if (heroData.equip2 != -1)
                            {
                                //替换装备
                                UserData.Instance.GetEquipData(heroData.equip2).hero = 0;
                                heroData.equip2 = -1;
                            }
                            heroData.equip2 = equipId;
                            eqData.hero = heroDataConifg;
                            break;
                        case 3:
                            if (eqData.hero != 0)
                            {
                                HeroData previousHero = UserData.Instance.Heroes.SingleOrDefault(x => x.configID == eqData.hero);
                                previousHero.equip3 = -1;
                            }

                            if (heroData.equip3 != -1)
                            {
                                //替换装备
                                UserData.Instance.GetEquipData(heroData.equip3).hero = 0;
                                heroData.equip3 = -1;
                            }
                            heroData.equip3 = equipId;
                            eqData.hero = heroDataConifg;
                            break;
                    }
                    // Guide conditions and the grid are refreshed only after success; on failure
                    // nothing local changes and no message is shown.
                    SparkSingleton<GuideManager>.Instance.UpdateEquipCondtion();
                    RefreshEquipList(eqData);
                }
            }
        ));
    }
    /// <summary>
    /// Sets the equip button: a grayed equip label when the equip level exceeds the current hero's
    /// level, the unequip label when the current hero already wears it, otherwise the coloured
    /// equip label.
    /// </summary>
    private void RefreshEquipBtn()
    {
        if (EquipConfig.Instance.get(selectEquip.itemEquipData.equip).lv > UserData.Instance.CurrentHero.level)
        {
            equipDetail.FindChild("btnEquip/txt").GetComponent<UILabel>().text = "装 备";
            equipDetail.FindChild("btnEquip").BeGray(false);
            equipDetail.FindChild("btnEquip/txt").GetComponent<UILabel>().color = new Color(0.384f, 0.384f, 0.384f);
        }
        else
        {
            if (selectEquip.itemEquipData.hero == UserData.Instance.currentHeroCfg)
            {
                equipDetail.FindChild("btnEquip/txt").GetComponent<UILabel>().text = "卸 下";
                equipDetail.FindChild("btnEquip").BeColours();
                equipDetail.FindChild("btnEquip/txt").GetComponent<UILabel>().color = new Color(0.361f, 0.102f, 0.086f);
            }
            else
            {
                equipDetail.FindChild("btnEquip/txt").GetComponent<UILabel>().text = "装 备";
                equipDetail.FindChild("btnEquip").BeColours();
                equipDetail.FindChild("btnEquip/txt").GetComponent<UILabel>().color = new Color(0.361f, 0.102f, 0.086f);
            }
        }
    }
    #endregion

    #region 强化
    private void InitEnhanInfo()
    {
        // _tempEquip must exist before InitMaterialInfo, whose final UpdateEquipExpBar writes into
        // it.
        InitTempEquip();
        InitMaterialInfo();
    }

    private void InitTempEquip()
    {
        // Copies the fields the enchant preview needs; hero is left at its default.
        _tempEquip = new EquipData
        {
            enchant = selectEquip.itemEquipData.enchant,
            exp = selectEquip.itemEquipData.exp,
            id = selectEquip.itemEquipData.id,
            attr1 = selectEquip.itemEquipData.attr1,
            attr2 = selectEquip.itemEquipData.attr2,
            enchantAttr1 = selectEquip.itemEquipData.enchantAttr1,
            enchantAttr2 = selectEquip.itemEquipData.enchantAttr2,
            equip = selectEquip.itemEquipData.equip
        };
    }

    /// <summary>
    /// Rebuilds both material lists from inventory with every added count at zero, refreshes each
    /// slot label, resets the gold label, sets slot icons and the max-level state, then draws the
    /// bar without animation.
    /// </summary>
    private void InitMaterialInfo()
    {
        materialCount = new List<ItemData>();
        materialAdded = new List<ItemData>();
        for (int i = 0; i < EquipUpConfig.ExpMaterail.Count; i++)
        {
            // FirstOrDefault takes the first inventory stack of that id; a missing material gets a
            // zero placeholder so indexes stay aligned with ExpMaterail.
            var itemData = UserData.Instance.Items.FirstOrDefault(item => item.itemId == EquipUpConfig.ExpMaterail[i]);
            if (itemData != null)
            {
                materialCount.Add(itemData);
                materialAdded.Add(new ItemData { itemId = itemData.itemId, count = 0 });
            }
            else
            {
                materialCount.Add(new ItemData { itemId = EquipUpConfig.ExpMaterail[i], count = 0 });
                materialAdded.Add(new ItemData { itemId = EquipUpConfig.ExpMaterail[i], count = 0 });
            }

            MaterialCountChange(i);
        }

        enhancement.FindChild("btnEnchant/value").GetComponent<UILabel>().text = "0";
        int maxEnchant = EquipConfig.Instance.GetMaxEnchant(selectEquip.itemEquipData.equip);
        // Three slots are hard-wired here, matching the item0 to item2 objects; their icons use
        // sprites equipUp1 to equipUp3.
        for (int i = 0; i < 3; i++)
        {
            enhancement.FindChild("item" + i + "_have/MaterialAdd/icon").GetComponent<UI2DSprite>().sprite2D = ItemConfig.Instance.GetItemSpriteByName("equipUp" + (i + 1));
            enhancement.FindChild("item" + i + "_add/MaterialAdd/icon").GetComponent<UI2DSprite>().sprite2D = ItemConfig.Instance.GetItemSpriteByName("equipUp" + (i + 1));
            // At max enchant the bar is forced full with MAX text and both enhance buttons are
            // grayed; UpdateEquipExpBar returns early in that state, so these values stay.
            if (selectEquip.itemEquipData.enchant >= maxEnchant)
            {
                enhancement.FindChild("item" + i + "_add/TxtName").GetComponent<UILabel>().text = "已强化\n到顶级";
                enhancement.FindChild("expBg").GetComponent<UISlider>().value = 1;
                enhancement.FindChild("expBg/txtExp").GetComponent<UILabel>().text = "MAX";
                enhancement.FindChild("btnEnchantOnce").BeGray(false);
                enhancement.FindChild("btnEnchant").BeGray(false);
                enhancement.FindChild("btnEnchantOnce/txt").gameObject.GetComponent<UILabel>().color = new Color(0.384f, 0.384f, 0.384f);
                enhancement.FindChild("btnEnchant/txt").gameObject.GetComponent<UILabel>().color = new Color(0.384f, 0.384f, 0.384f);
                enhancement.FindChild("btnEnchant/value").gameObject.GetComponent<UILabel>().color = new Color(0.384f, 0.384f, 0.384f);
            }
            else
            {
                enhancement.FindChild("item" + i + "_add/TxtName").GetComponent<UILabel>().text = "点击添\n加材料";
                enhancement.FindChild("btnEnchantOnce").BeColours();
                enhancement.FindChild("btnEnchant").BeColours();
                enhancement.FindChild("btnEnchantOnce/txt").gameObject.GetComponent<UILabel>().color = new Color(0.0705f, 0.326f, 0.337f);
                enhancement.FindChild("btnEnchant/txt").gameObject.GetComponent<UILabel>().color = new Color(0.361f, 0.102f, 0.086f);
                enhancement.FindChild("btnEnchant/value").gameObject.GetComponent<UILabel>().color = new Color(1, 1, 1);
            }
        }

        UpdateEquipExpBar(true);
    }

    private void PlusOrMinusMaterial(GameObject obj)
    {
        // A name such as Plus_1 gives index 1 from the text after the first underscore. Plus adds
        // one unit only when CanAddMaterial allows it, Minus removes one while the count is above
        // zero; each change redraws the bar and deltas, and all slot labels are refreshed
        // afterwards.
        int index = int.Parse(obj.name.Split('_')[1]);
        if (obj.name.Contains("Plus") && CanAddMaterial(index))
        {
            materialAdded[index].count++;
            UpdateEquipExpBar(false);
            ShowPropertyChanges();
        }
        if (obj.name.Contains("Minus") && materialAdded[index].count > 0)
        {
            materialAdded[index].count--;
            UpdateEquipExpBar(false);
            ShowPropertyChanges();
        }

        for (int i = 0; i < materialAdded.Count; i++)
        {
            MaterialCountChange(i);
        }
    }

    private void MaterialCountChange(int i)
    {
        // Example: 5 owned and 2 added shows 3 in the have slot and 2 in the add slot. The add
        // slot icon shows only when something is added, and the hint label is drawn in front with
        // depth 23 only when nothing is.
        enhancement.FindChild("item" + i + "_have/MaterialAdd/TxtNum").GetComponent<UILabel>().text = (materialCount[i].count - materialAdded[i].count).ToString();
        enhancement.FindChild("item" + i + "_add/MaterialAdd/TxtNum").GetComponent<UILabel>().text = materialAdded[i].count.ToString();
        enhancement.FindChild("item" + i + "_add/MaterialAdd").SetActive(materialAdded[i].count != 0);
        enhancement.FindChild("item" + i + "_add/TxtName").SetActive(true);
        enhancement.FindChild("item" + i + "_add/TxtName").GetComponent<UILabel>().depth = (materialAdded[i].count == 0) ? 23 : -1;
    }

    // false: 数量达到上限, 或者经验已满, 或者区赵币数量不足
    private bool CanAddMaterial(int index)
    {
        // 数量达到上限
        if (materialAdded[index].count >= materialCount[index].count)
        {
            return false;
        }

        var result = false;
        // 达到最大强化
        var maxEnchant = EquipConfig.Instance.GetMaxEnchant(selectEquip.itemEquipData.equip);
        if (_tempEquip.enchant >= maxEnchant)
        {
            StartCoroutine(ShowTip("等级已满，无法添加材料"));
        }
        else
        {
            result = true;
        }

        if (result)
        {
            // Simulates the level-ups with this unit included: the equip's exp plus every added
            // unit is spent level by level, and exp left over after reaching max enchant is not
            // charged. Example: enchant 3, exp 40, max 5, requirements 100 then 150, added 230:
            // 270 reaches level 4 with 170 left, level 5 with 20 left, so 210 exp costs 2100 gold.
            var equip = selectEquip.itemEquipData;
            var exp = GetTotalExp() + EquipUpConfig.ExpMaterialDic[EquipUpConfig.ExpMaterail[index]];
            var config = EquipConfig.Instance.get(equip.equip);
            var max = EquipConfig.Instance.GetMaxEnchant(equip.equip);
            byte upEnchant = 0;
            var exp1 = (int)equip.exp + exp;
            int _tempExp = 0;
            // Requirements come from EquipUpConfig by quality and target enchant level.
            var requireExp = EquipUpConfig.Instance.Get(config.quality, equip.enchant + 1);
            while (exp1 >= requireExp)
            {
                upEnchant++;
                exp1 -= requireExp;
                if (equip.enchant + upEnchant >= max)
                {
                    _tempExp = exp1;
                    exp1 = 0;
                    break;
                }
                requireExp = EquipUpConfig.Instance.Get(config.quality, equip.enchant + upEnchant + 1);
            }
            var consumeExp = exp - _tempExp;
            var gold = consumeExp * MONEYFACTOR;

            //区赵币数量不足
            if (UserData.Instance.gold < gold)
            {
                result = false;
                StartCoroutine(ShowTip("胜利币不足，无法继续添加材料"));
            }


        }
        return result;
    }

    /// <summary>
    /// Previews enchant from the added materials with the same level loop as CanAddMaterial, but
    /// also tracks the current level's requirement so that reaching max shows a full bar. It
    /// animates or sets the slider, shows the gold cost on the enchant button and writes the
    /// resulting enchant and exp into _tempEquip.
    /// </summary>
    private void UpdateEquipExpBar(bool isInitial)
    {
        var equip = selectEquip.itemEquipData;
        var max = EquipConfig.Instance.GetMaxEnchant(equip.equip);
        var _oneEquipConfig = EquipConfig.Instance.get(equip.equip);
        // Already at max: the MAX display set by InitMaterialInfo is left unchanged.
        if (equip.enchant == max)
        {
            return;
        }
        bool _tempMax = false;
        var exp = GetTotalExp();
        byte upEnchant = 0;
        var leftExp = 0;
        var exp1 = (int)equip.exp + exp;
        var requireExp1 = EquipUpConfig.Instance.Get(_oneEquipConfig.quality, equip.enchant + 1);
        var requireExp0 = EquipUpConfig.Instance.Get(_oneEquipConfig.quality, equip.enchant);

        while (exp1 >= requireExp1)
        {
            upEnchant++;
            exp1 -= requireExp1;
            // On reaching max, exp and requirement are both set to the last level's requirement so
            // the bar ratio is 1, and leftover exp is kept aside to exclude it from the cost.
            if (equip.enchant + upEnchant >= max)
            {
                leftExp = exp1;
                _tempMax = true;
                exp1 = requireExp0;
                requireExp1 = requireExp0;
                break;
            }
            requireExp1 = EquipUpConfig.Instance.Get(_oneEquipConfig.quality, equip.enchant + upEnchant + 1);
            requireExp0 = EquipUpConfig.Instance.Get(_oneEquipConfig.quality, equip.enchant + upEnchant);
        }
        if (!isInitial)
        {
            // Levels gained or lost relative to the previous preview: 4 before and 6 now gives 2,
            // 5 before and 4 after removing materials gives -1. When max is reached the count is
            // one lower, so the animation stops on the full bar instead of wrapping again.
            var upgrade = equip.enchant + upEnchant - _tempEquip.enchant;
            if (_tempMax)
            {
                upgrade--;
            }
            _lerpSlider = LerpSlider(exp1, requireExp1, upgrade);
            StartCoroutine(_lerpSlider);
        }
        else
        {
            m_Slider.value = (float)exp1 / requireExp1;
        }

        var consumeExp = exp - leftExp;
        var gold = consumeExp * MONEYFACTOR;
        enhancement.FindChild("btnEnchant/value").GetComponent<UILabel>().text = (gold).ToString();

        // _tempEquip now holds the preview that CanAddMaterial checks and ShowPropertyChanges
        // compares.
        _tempEquip.exp = (uint)exp1;
        _tempEquip.enchant = (byte)(equip.enchant + upEnchant);
        enhancement.FindChild("expBg/txtExp").GetComponent<UILabel>().text = exp1 + "/" + requireExp1;
    }

    /// <summary>
    /// Animates the bar across level boundaries. Going up, it fills to 1 at 0.3 seconds per full
    /// bar, makes one 0.5 second sweep per extra level, then grows from 0 to the target; going down
    /// it mirrors this with 0.3 second sweeps. Example: at 0.5 going up two levels to 0.25 it takes
    /// 0.15 s, one 0.5 s sweep, then 0.075 s.
    /// </summary>
    private IEnumerator LerpSlider(int currentExp, int totalExp, int upEnchant)
    {
        _isLerpSlider = true;
        var val = (float)currentExp / totalExp;

        if (upEnchant >= 1)
        {
            var time = (1 - m_Slider.value) * 0.3f;
            yield return m_Slider.LerpToValue(1, time);

            for (var i = 0; i < upEnchant - 1; i++)
            {
                m_Slider.value = 0;
                yield return m_Slider.LerpToValue(1, 0.5f);
            }

            m_Slider.value = 0;
            time = val * 0.3f;
            yield return m_Slider.LerpToValue(val, time);
        }
        else if (upEnchant <= -1)
        {
            var time = m_Slider.value * 0.3f;
            yield return m_Slider.LerpToValue(0, time);

            for (var i = 0; i < -upEnchant - 1; i++)
            {
                m_Slider.value = 1;
                yield return m_Slider.LerpToValue(0, 0.3f);
            }

            m_Slider.value = 1;
            time = (1 - val) * 0.3f;
            yield return m_Slider.LerpToValue(val, time);
        }
        else
        {
            var time = Mathf.Abs(val - m_Slider.value) * 0.3f;
            yield return m_Slider.LerpToValue(val, time);
        }

        _isLerpSlider = false;
    }

    private int GetTotalExp()
    {
        // Sums count times exp per unit over all slots; two units worth 10 and one worth 50 give
        // 70. Every slot id must be a key of ExpMaterialDic.
        int exp = 0;
        foreach (var mat in materialAdded)
        {
            exp += (mat.count * EquipUpConfig.ExpMaterialDic[mat.itemId]);
        }
        return exp;
    }

    private void ShowPropertyChanges()
    {
        // Shows what the added materials would change: a power gain label only when preview power
        // is higher, the enchant gain next to the name, and per base attribute the value
        // difference between the real equip and _tempEquip.
        float oldEquipPower = SparkSingleton<UserAttrManager>.Instance.CalcEquipAttack(new List<EquipData> { selectEquip.itemEquipData });
        float newEquipPower = SparkSingleton<UserAttrManager>.Instance.CalcEquipAttack(new List<EquipData> { _tempEquip });
        if (newEquipPower > oldEquipPower)
        {
            equipDetail.FindChild("DetailEquip/TxtNub/Change").SetActive(true);
            equipDetail.FindChild("DetailEquip/TxtNub/Change").GetComponent<UILabel>().text = "+" + (newEquipPower - oldEquipPower);
        }
        else
        {
            equipDetail.FindChild("DetailEquip/TxtNub/Change").SetActive(false);
        }
        int change = _tempEquip.enchant - selectEquip.itemEquipData.enchant;
        if (change > 0)
        {
            equipDetail.FindChild("DetailEquip/TxtName/Change").SetActive(true);
            equipDetail.FindChild("DetailEquip/TxtName/Change").GetComponent<UILabel>().text = "+" + change;
        }
        else
        {
            equipDetail.FindChild("DetailEquip/TxtName/Change").SetActive(false);
        }

        OneEquipConfig cfg = EquipConfig.Instance.get(selectEquip.itemEquipData.equip);
        OneEquipConfig _cfg = EquipConfig.Instance.get(_tempEquip.equip);
        // Both configs come from the same equip id, so attributes line up by index.
        for (int i = 0; i < cfg.attrs.Count; i++)
        {
            var oldAttr = EquipConfig.Instance.GetBuffValue(selectEquip.itemEquipData, BuffPropertyConfig.Instance.get(cfg.attrs[i]).id);
            var newAttr = EquipConfig.Instance.GetBuffValue(_tempEquip, BuffPropertyConfig.Instance.get(_cfg.attrs[i]).id);
            int oldAttrType = BuffPropertyConfig.Instance.get(cfg.attrs[i]).effect;
            int newAttrType = BuffPropertyConfig.Instance.get(_cfg.attrs[i]).effect;
            if (oldAttr != newAttr)
            {
                equipDetail.FindChild("Prop/Buffs/item_" + i + "/TxtDesc/Change").SetActive(true);
                // Whole differences print without decimals and fractional ones with two, giving +3
                // versus +2.50.
                if ((newAttr - oldAttr) * 100 % 100 == 0)
                {
                    equipDetail.FindChild("Prop/Buffs/item_" + i + "/TxtDesc/Change").GetComponent<UILabel>().text = "+" + ((newAttr - oldAttr) * 100 / 100);
                }
                else
                {
                    equipDetail.FindChild("Prop/Buffs/item_" + i + "/TxtDesc/Change").GetComponent<UILabel>().text = "+" + (newAttr - oldAttr).ToString("F2");
                }
            }
            else
            {
                equipDetail.FindChild("Prop/Buffs/item_" + i + "/TxtDesc/Change").SetActive(false);
            }
        }
    }

    // 一键添加
    private void OnBtnQuickAddClicked(GameObject obj)
    {
        // Fills the slots with materials aimed at max enchant. The exp still needed is summed,
        // then a greedy pass from the last material to the first adds units without overshooting
        // while gold allows. If exp is still missing, a second pass from the first material adds
        // units until the need is met or passed, and a trim pass returns units the overshoot makes
        // unnecessary.
        var equip = selectEquip.itemEquipData;
        var maxEnchant = EquipConfig.Instance.GetMaxEnchant(equip.equip);
        var config = EquipConfig.Instance.get(equip.equip);

        if (equip.enchant == maxEnchant)
        {
            return;
        }

        int requiredExp = 0, consumeValue = 0, totalExp = 0;
        var initEnchant = EquipConfig.Instance.GetInitEnchant(equip.equip);
        var maxLevel = EquipConfig.Instance.GetMaxEnchant(equip.equip);
        // Needed exp is the rest of the next level plus the full requirements of the levels after
        // it up to max; for enchant 3 of max 5 that is the entry for level initEnchant+5 plus the
        // next level's requirement minus current exp.
        for (int i = maxLevel - equip.enchant; i > 1; i--)
        {
            requiredExp += EquipUpConfig.Instance.Get(config.quality, initEnchant + equip.enchant + i);
        }
        requiredExp += EquipUpConfig.Instance.Get(config.quality, equip.enchant + 1) - (int)equip.exp;
        totalExp = requiredExp;

        // Owned counts are copied into arrays, so the passes below leave materialAdded untouched
        // until the result is written back.
        var matIds = EquipUpConfig.ExpMaterail.ToArray();
        var matCountTotal = new int[EquipUpConfig.ExpMaterail.Count];
        {
            for (var i = 0; i < matIds.Length; i++)
            {
                var item = UserData.Instance.Items.FirstOrDefault(matItem => matItem.itemId == matIds[i]);
                if (item != null)
                {
                    matCountTotal[i] = item.count;
                }
            }
        }
        var matCountAdded = new int[EquipUpConfig.ExpMaterail.Count];
        // Largest index first; each unit must fit within the remaining need and within gold after
        // its cost.
        for (var i = matIds.Length - 1; i >= 0; i--)
        {
            while (matCountTotal[i] > 0)
            {
                if (requiredExp - EquipUpConfig.ExpMaterialDic[matIds[i]] >= 0
                    && consumeValue + EquipUpConfig.ExpMaterialDic[matIds[i]] * MONEYFACTOR <= UserData.Instance.gold)
                {
                    matCountTotal[i]--;
                    matCountAdded[i]++;
                    requiredExp -= EquipUpConfig.ExpMaterialDic[matIds[i]];
                    consumeValue += EquipUpConfig.ExpMaterialDic[matIds[i]] * MONEYFACTOR;
                }
                else
                {
                    break;
                }
            }
        }

        if (requiredExp > 0)    // 后面还有一些处理
        {
            // This pass from index 0 accepts the unit that meets or passes the need, and stops
            // outright at the first material gold cannot pay for. Example with units worth 10, 50
            // and 100, one 10 owned and a need of 30: the first pass adds the 10 leaving 20, this
            // pass adds a 50 leaving -30, and the trim returns the 10, ending at -20.
            for (var i = 0; i < 3; i++)
            {
                if (requiredExp <= 0 || consumeValue + EquipUpConfig.ExpMaterialDic[matIds[i]] * MONEYFACTOR > UserData.Instance.gold)
                {
                    break;
                }
                while (matCountTotal[i] > 0)
                {
                    if (consumeValue + EquipUpConfig.ExpMaterialDic[matIds[i]] * MONEYFACTOR > UserData.Instance.gold)
                    {
                        break;
                    }
                    if (requiredExp - EquipUpConfig.ExpMaterialDic[matIds[i]] > 0)
                    {
                        matCountTotal[i]--;
                        matCountAdded[i]++;
                        requiredExp -= EquipUpConfig.ExpMaterialDic[matIds[i]];
                        consumeValue += EquipUpConfig.ExpMaterialDic[matIds[i]] * MONEYFACTOR;
                    }
                    else
                    {
                        matCountTotal[i]--;
                        matCountAdded[i]++;
                        requiredExp -= EquipUpConfig.ExpMaterialDic[matIds[i]];
                        consumeValue += EquipUpConfig.ExpMaterialDic[matIds[i]] * MONEYFACTOR;
                        break;
                    }
                }
            }

            // From index 0, units are taken back one by one while removing one still leaves the
            // need met.
            if (requiredExp < 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    while (matCountAdded[i] > 0)
                    {
                        if (requiredExp + EquipUpConfig.ExpMaterialDic[matIds[i]] > 0)
                        {
                            break;
                        }
                        matCountAdded[i]--;
                        matCountTotal[i]++;
                        requiredExp += EquipUpConfig.ExpMaterialDic[matIds[i]];
                    }
                }
            }
        }

        // Writes the chosen counts into the slots and redraws bar, deltas and labels the same way
        // a manual add does.
        for (int i = 0; i < matCountAdded.Length; i++)
        {
            materialAdded[i].count = matCountAdded[i];
        }
        UpdateEquipExpBar(false);
        ShowPropertyChanges();
        for (int i = 0; i < materialAdded.Count; i++)
        {
            MaterialCountChange(i);
        }
    }

    /// <summary>
    /// Shows a floating tip and blocks further tips for one second by counting _tipShowTime down
    /// each frame; calls during that second end at once.
    /// </summary>
    private IEnumerator ShowTip(string msg)
    {
        if (_tipShowTime > 0)
        {
            yield break;
        }
        SparkSingleton<UIManager>.Instance.FloatBar(msg);
        _tipShowTime = 1;
        while (_tipShowTime > 0)
        {
            _tipShowTime -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Sends the upgrade request with every slot's id and count, zeros included, after checking
    /// that at least one unit is added.
    /// </summary>
    private void LayerInfoBtnIntensifyClicked(GameObject obj)
    {
        if (materialAdded == null || materialAdded.All(mat => mat.count == 0))
        {
            StartCoroutine(ShowTip("请选择强化材料"));
            return;
        }
        StartCoroutine(SparkSingleton<URRestClient>.Instance.upgradeEquip((int)selectEquip.itemEquipData.id,
            materialAdded.Select(mat => mat.itemId).ToList(), materialAdded.Select(mat => mat.count).ToList(),
            (EquipResult result) =>
            {
                if (result.Success)
                {
                    // On success the returned equip and costs are applied, the grid is rebuilt and
                    // reselected, the slots are reset from the new inventory and the change labels
                    // are recomputed against the fresh preview, then guide, sound and
                    // EVENT_EQUIP_UP with 0 follow.
                    UserDataExt.updateEquip(result.equip);
                    if (result.costItems != null && result.costItems.Count > 0)
                        UserData.Instance.processSpecialItems(result.costItems);
                    UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                    RefreshEquipList(result.equip);
                    InitEnhanInfo();
                    ShowPropertyChanges();

                    SparkSingleton<GuideManager>.Instance.UpdateEquipCondtion();
                    SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.upgrade);
                    this.PostEvent(EVENT_EQUIP_UP, EVENT_EQUIP_UP, 0);
                }
                else
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                }
            }));
    }

    /// <summary>
    /// Decides the enhancement red dot: true when owned exp materials together cover what the next
    /// level still needs, stopping once the running total is enough. Example: a requirement of 100
    /// with 40 exp leaves 60; stacks worth 3 x 10 and 1 x 50 reach 80 and return true.
    /// </summary>
    private bool CanUpgrade()
    {
        var equip = selectEquip.itemEquipData;
        // 已经达到最高
        if (equip.enchant >= EquipConfig.Instance.GetMaxEnchant(equip.equip))
        {
            return false;
        }

        var config = EquipConfig.Instance.get(equip.equip);
        var requiredExp = EquipUpConfig.Instance.Get(config.quality, equip.enchant + 1) - equip.exp;

        var matList = UserData.Instance.Items.Where(item => EquipUpConfig.ExpMaterail.Contains(item.itemId));

        int materialExp = 0;
        foreach (var item in matList)
        {
            materialExp += (EquipUpConfig.ExpMaterialDic[item.itemId] * item.count);
            if (materialExp >= requiredExp)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region 升星
    private void InitStarUp()
    {
        InitStarUpMaterial();
    }

    /// <summary>
    /// Draws the evolution cost. GetEvoMat returns null when no evolution exists, which leaves the
    /// slots empty with hint labels in front and grays the button; otherwise row 0 lists ids and
    /// row 1 counts. The first two ids are inventory items, the third, if present, an equip id
    /// counted among all owned equips.
    /// </summary>
    private void InitStarUpMaterial()
    {
        var evoMat = EquipEvoConfig.Instance.GetEvoMat(selectEquip.itemEquipData.equip);
        bool isUnable = evoMat == null;
        for (int i = 0; i < 3; i++)
        {
            starUp.FindChild("Material" + i + "/TxtName").GetComponent<UILabel>().depth = isUnable ? 17 : -1;
            starUp.FindChild("Material" + i + "/TxtName").SetActive(true);
            starUp.FindChild("Material" + i + "/TxtNum").GetComponent<UILabel>().text = string.Empty;
            starUp.FindChild("Material" + i + "/TxtNum").SetActive(true);
            starUp.FindChild("Material" + i + "/icon").GetComponent<UI2DSprite>().sprite2D = null;
        }
        if (!isUnable)
        {
            int len = evoMat[0].Count > 2 ? 2 : evoMat[0].Count;
            for (int i = 0; i < len; i++)
            {
                var itemid = evoMat[0][i];
                var num = evoMat[1][i];
                var item = UserData.Instance.Items.SingleOrDefault(x => x.itemId == itemid);
                starUp.FindChild("Material" + i + "/icon").GetComponent<UI2DSprite>().sprite2D = ItemConfig.Instance.GetItemIcon(itemid);
                // Counts use NGUI colour tags: red when short, green when enough, so 5 owned of 3
                // needed shows [00FF00]5/3.
                if (item == null || item.count == 0)
                {
                    starUp.FindChild("Material" + i + "/TxtNum").GetComponent<UILabel>().text = "[FF0000]0/" + num;
                }
                else
                {
                    string s = item.count + "/" + num;
                    if (item.count < num)
                    {
                        s = "[FF0000]" + s;
                    }
                    else
                    {
                        s = "[00FF00]" + s;
                    }
                    starUp.FindChild("Material" + i + "/TxtNum").GetComponent<UILabel>().text = s;
                }
            }
            if (evoMat[0].Count > 2)
            {
                starUp.FindChild("Material2/icon").GetComponent<UI2DSprite>().sprite2D = ItemConfig.Instance.GetItemIcon(evoMat[0][2]);
                // The count includes worn equips and the selected equip itself when they share
                // this equip id; any shortfall is shown as 0 over the required number.
                var itemList = UserData.Instance.Equips.Where(x => x.equip == evoMat[0][2]).ToList();
                if (itemList == null || itemList.Count < evoMat[1][2])
                {
                    starUp.FindChild("Material2/TxtNum").GetComponent<UILabel>().text = "[FF0000]0/" + evoMat[1][2];
                }
                else
                {
                    string s = itemList.Count + "/" + evoMat[1][2];
                    if (itemList.Count < evoMat[1][2])
                    {
                        s = "[FF0000]" + s;
                    }
                    else
                    {
                        s = "[00FF00]" + s;
                    }
                    starUp.FindChild("Material2/TxtNum").GetComponent<UILabel>().text = s;
                }
            }
            starUp.FindChild("StarUp").BeColours();
            starUp.FindChild("StarUp/txt").GetComponent<UILabel>().color = new Color(0.361f, 0.102f, 0.086f);
        }
        else
        {
            starUp.FindChild("StarUp").BeGray(false);
            starUp.FindChild("StarUp/txt").GetComponent<UILabel>().color = new Color(0.384f, 0.384f, 0.384f);
        }
    }

    /// <summary>
    /// Same material rules as the display: up to two inventory items checked against their counts,
    /// and the optional third entry checked against the number of owned equips with that equip id.
    /// Expects a non-null list.
    /// </summary>
    private bool isEnoughMaterial(List<List<int>> evo)
    {
        int num = evo[0].Count > 2 ? 2 : evo[0].Count;
        for (int i = 0; i < num; i++)
        {
            var item = UserData.Instance.Items.SingleOrDefault(x => x.itemId == evo[0][i]);
            if (item == null || item.count < evo[1][i])
            {
                return false;
            }
        }
        if (evo[0].Count > 2)
        {
            var itemList = UserData.Instance.Equips.Where(x => x.equip == evo[0][2]).ToList();
            if (itemList == null || itemList.Count < evo[1][2])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks materials, then asks the server to evolve the equip captured before the call, so the
    /// callback works on it even if the selection changes. On success it removes consumed equips
    /// locally, applies the new equip and costs, rebuilds the grid and star-up panel, and posts
    /// EVENT_EQUIP_UP with 1.
    /// </summary>
    private void LayerEvolutionBtnEvoClicked(GameObject obj)
    {
        var evo = EquipEvoConfig.Instance.GetEvoMat(selectEquip.itemEquipData.equip);

        EquipData _currentSelectedEquip = selectEquip.itemEquipData;

        if (!isEnoughMaterial(evo))
        {
            SparkSingleton<UIManager>.Instance.FloatBar("进化材料不足");
            return;
        }

        StartCoroutine(SparkSingleton<URRestClient>.Instance.evoEquip((int)_currentSelectedEquip.id,
            (EquipResult result) =>
            {
                if (result.Success)
                {
                    // Materials are read for _currentSelectedEquip before UserDataExt.updateEquip
                    // runs.
                    var evoTo = EquipEvoConfig.Instance.GetEvoMat(_currentSelectedEquip.equip);
                    for (int i = 0; i < evoTo[0].Count; i++)
                    {
                        var matId = evoTo[0][i];
                        var num = evoTo[1][i];
                        // Ids between 31000 and 40000 exclusive are removed from Equips: the num
                        // unworn equips with the highest enchant whose config itemId matches,
                        // excluding the evolved one. The filtered list must hold at least num
                        // entries or the index lookup throws.
                        if (matId > 31000 && matId < 40000)
                        {
                            List<EquipData> itemList = UserData.Instance.Equips.Where(e => e.hero == 0 && e.id != _currentSelectedEquip.id && EquipConfig.Instance.get(e.equip).itemId == matId).OrderByDescending(e => e.enchant).ToList();
                            for(int j = num - 1; j >= 0; j--)
                            {
                                UserData.Instance.Equips.Remove(itemList[j]);
                            }
                        }
                    }


                    UserDataExt.updateEquip(result.equip);
                    if (result.costItems != null && result.costItems.Count > 0)
                        UserData.Instance.processSpecialItems(result.costItems);
                    UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                    RefreshEquipList(result.equip);
                    InitStarUp();
                    
                    SparkSingleton<GuideManager>.Instance.UpdateEquipCondtion();
                    SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.evolution);
                    this.PostEvent(EVENT_EQUIP_UP, EVENT_EQUIP_UP, 1);
                }
                else
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                }
            }));
    }
    #endregion

    #region 分解
    /// <summary>
    /// Builds the decomposition preview. Total exp is the current exp plus the requirement of every
    /// level from the starting enchant up to the current one; from it come an entry under id 10000
    /// worth exp times 10, one item chosen by quality from _guarantee, exp materials picked
    /// greedily from the last one, and the totals from GetTotalEvoMat.
    /// </summary>
    private void ShowDecomposeItems()
    {
        EquipData selectedItem = selectEquip.itemEquipData;
        EquipData idToItemIdEquipMap = selectedItem;
        _bagItems = new List<BagItem>();
        EquipData eqData = selectedItem;
        if (null == eqData)
        {
            return;
        }
        var cfg = EquipConfig.Instance.get(eqData.equip);
        var enchant = eqData.enchant;
        var initEnchant = EquipConfig.Instance.GetInitEnchant(eqData.equip);
        var exp = (int)eqData.exp;
        // Example: enchant 2 with 30 exp adds the requirements for levels initEnchant+2 and
        // initEnchant+1 to the 30.
        while (enchant > 0)
        {
            exp += EquipUpConfig.Instance.Get(cfg.quality, initEnchant + enchant);
            enchant--;
        }
        AddItem(10000, exp * 10);
        AddItem(_guarantee[cfg.quality], 1);

        var matIds = EquipUpConfig.ExpMaterail.ToArray();
        // Largest index first; 170 exp with units worth 100, 50 and 10 gives one, one and two
        // units.
        for (var i = matIds.Length - 1; i >= 0; i--)
        {
            var payExp = EquipUpConfig.ExpMaterialDic[matIds[i]];
            while (exp - payExp >= 0)
            {
                AddItem(matIds[i], 1);
                exp -= payExp;
            }
        }
        var evoMat = EquipEvoConfig.Instance.GetTotalEvoMat(eqData.equip);

        foreach (var item in evoMat)
        {
            AddItem(item.Key, item.Value);
        }
        // Ids 10011 to 10013 share one slot drawn with the icon of 10012 and their quantities
        // summed; _tempIdx counts merged entries so later items shift left. Example: entries A, X,
        // B, Y with X and Y in that range fill slot 0 with A, slot 1 with X plus Y, slot 2 with B.
        var idx = -1;
        var _tempIdx = 0;
        for (var i = 0; i < _bagItems.Count; i++)
        {
            if (idx == -1 && _bagItems[i].id >= 10011 && _bagItems[i].id <= 10013)
            {
                idx = i;
                var sp = ItemConfig.Instance.GetItemIcon(10012);
                release.FindChild("equip_" + i + "/icon").GetComponent<UI2DSprite>().sprite2D = sp;
                release.FindChild("equip_" + i + "/TxtNum").GetComponent<UILabel>().text = _bagItems[i].quantity.ToString();
            }
            else if (_bagItems[i].id >= 10011 && _bagItems[i].id <= 10013)
            {
                var sp = ItemConfig.Instance.GetItemIcon(10012);
                release.FindChild("equip_" + idx + "/icon").GetComponent<UI2DSprite>().sprite2D = sp;
                release.FindChild("equip_" + idx + "/TxtNum").GetComponent<UILabel>().text = (int.Parse(release.FindChild("equip_" + idx + "/TxtNum").GetComponent<UILabel>().text) + _bagItems[i].quantity).ToString();
                _tempIdx++;
            }
            else
            {
                var sp = ItemConfig.Instance.GetItemIcon(_bagItems[i].id);
                release.FindChild("equip_" + (i - _tempIdx) + "/icon").GetComponent<UI2DSprite>().sprite2D = sp;
                release.FindChild("equip_" + (i - _tempIdx) + "/TxtNum").GetComponent<UILabel>().text = _bagItems[i].quantity.ToString();
            }
        }
        // Six slots exist; those after the last filled one are cleared.
        for (var i = _bagItems.Count - _tempIdx; i < 6; i++)
        {
            release.FindChild("equip_" + i + "/icon").GetComponent<UI2DSprite>().sprite2D = null;
            release.FindChild("equip_" + i + "/TxtNum").GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Adds index-aligned pairs of ids and counts.
    /// </summary>
    private void AddItem(List<int> itemIds, List<int> itemCount)
    {
        for (int i = 0; i < itemIds.Count; i++)
        {
            AddItem(itemIds[i], itemCount[i]);
        }
    }

    /// <summary>
    /// Skips zero counts and merges repeats, so AddItem(5, 2) then AddItem(5, 3) leaves one entry
    /// of 5 units.
    /// </summary>
    private void AddItem(int itemId, int itemCount)
    {
        if (itemCount == 0)
        {
            return;
        }
        var dropItem = _bagItems.FirstOrDefault(item => item.id == itemId);
        if (dropItem == null)
        {
            _bagItems.Add(new BagItem { id = itemId, quantity = itemCount });
        }
        else
        {
            dropItem.quantity += itemCount;
        }
    }

    /// <summary>
    /// Confirm callback of the decomposition dialog: sends the selected equip to the server, and on
    /// success removes it from UserData, applies gold and rewards, picks a new selection and plays
    /// the sound.
    /// </summary>
    private void Decompose()
    {
        List<EquipData> _selectedItems;
        // The list is assigned inside the argument so the callback can remove the same objects.
        StartCoroutine(SparkSingleton<URRestClient>.Instance.breakEquip2(_selectedItems = new List<EquipData> { selectEquip.itemEquipData },
            result =>
            {
                if (result.Success)
                {
                    foreach (EquipData data in _selectedItems)
                    {
                        UserData.Instance.Equips.Remove(data);
                    }

                    UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                    UserData.Instance.processSpecialItems(result.Rewards);
                    DecomposeSuccess();
                    SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.resolve);
                }
                else
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                }
            }));
    }
    /// <summary>
    /// Selects the first grid entry other than the decomposed one and drops the decomposed data
    /// from itemEquipDatas before rebuilding. With only the decomposed entry in the grid the loop
    /// finds nothing, and RefreshEquipList shows the blank state when no equip of the filter
    /// remains.
    /// </summary>
    private void DecomposeSuccess()
    {
        for (int i = 0; i < bagGrid.transform.childCount; i++)
        {
            if (bagGrid.transform.GetChild(i).GetComponent<EquipmentItemLogic>() != selectEquip)
            {
                itemEquipDatas.Remove(selectEquip.itemEquipData);
                selectEquip = bagGrid.transform.GetChild(i).GetComponent<EquipmentItemLogic>();
                break;
            }
        }
        RefreshEquipList(selectEquip.itemEquipData);
    }
    /// <summary>
    /// Opens the decomposition dialog for the selected equip, routes its confirm button to
    /// Decompose and hides this menu's object.
    /// </summary>
    private void OnDecomposeItemsButtonClick(GameObject obj)
    {
        List<EquipData> selectedItems = new List<EquipData>();
        selectedItems.Add(selectEquip.itemEquipData);
        var uiLogic = PopMenu<DecomposeResultMenuLogic>("DecomposeResultMenu");
        uiLogic.Init(selectedItems);
        uiLogic.BtnConfirmClicked = Decompose;
        transform.gameObject.SetActive(false);

    }
    /// <summary>
    /// Opens a menu through UIManager with the second argument true and returns it as the requested
    /// type.
    /// </summary>
    private T PopMenu<T>(string name) where T : URMenuBase
    {
        T menu = SparkSingleton<UIManager>.Instance.popMenu<T>(name, true);
        return menu;
    }
    #endregion

    /// <summary>
    /// Empty state: hides the detail, titles the panel by part, clears stars, icons, slots and the
    /// exp bar, shows the logo and grays every action button. DisableButton runs last so its gray
    /// wins over the colouring applied to the equip button just before.
    /// </summary>
    private void SetBlank()
    {
        equipDetail.FindChild("DetailEquip").SetActive(false);
        UILabel titileText = backage.FindChild("TitleBG/TxtName").GetComponent<UILabel>();
        // Part values outside -1 to 3 leave the title unchanged.
        switch (equipPart)
        {
            case -1:
                titileText.text = "装备";
                break;
            case 0:
                titileText.text = "头饰";
                break;
            case 1:
                titileText.text = "衣服";
                break;
            case 2:
                titileText.text = "饰品";
                break;
            case 3:
                titileText.text = "幸运物";
                break;
        }
        equipSelect.FindChild("Stars").SetActive(false);
        equipSelect.FindChild("TxtNum").SetActive(false);
        equipSelect.FindChild("icon").SetActive(false);
        equipSelect.FindChild("Equip_Lv").GetComponent<UI2DSprite>().sprite2D = normalBoard;
        equipSelect.FindChild("GreyStars").SetActive(false);
        equipDetail.FindChild("btnEquip/txt").GetComponent<UILabel>().text = "装 备";
        equipDetail.FindChild("btnEquip/txt").GetComponent<UILabel>().color = new Color(0.384f, 0.384f, 0.384f);
        equipDetail.FindChild("btnEquip").BeColours();
        bagGrid.gameObject.SetActive(false);
        equipDetail.FindChild("Prop/Buffs").SetActive(false);

        for (int i = 0; i < 3; i++)
        {
            enhancement.FindChild("item" + i + "_have").FindChild("MaterialAdd/icon").SetActive(false);
            enhancement.FindChild("item" + i + "_add").FindChild("MaterialAdd/icon").SetActive(false);
            enhancement.FindChild("item" + i + "_have").FindChild("MaterialAdd/TxtNum").SetActive(false);
            enhancement.FindChild("item" + i + "_add").FindChild("MaterialAdd/TxtNum").SetActive(false);
        }
        for (int i = 0; i < 3; i++)
        {
            starUp.FindChild("Material" + i).FindChild("icon").SetActive(false);
            starUp.FindChild("Material" + i).FindChild("TxtNum").SetActive(false);
        }
        for (int i = 0; i < 6; i++)
        {
            release.FindChild("equip_" + i).FindChild("icon").SetActive(false);
            release.FindChild("equip_" + i).FindChild("TxtNum").SetActive(false);
            release.FindChild("equip_" + i).FindChild("Equip_Lv").GetComponent<UI2DSprite>().sprite2D = normalBoard;
        }
        enhancement.FindChild("expBg").GetComponent<UISlider>().value = 0;
        enhancement.FindChild("expBg/txtExp").GetComponent<UILabel>().text = "0/0";

        logo.SetActive(true);
        DisableButton();
    }

    /// <summary>
    /// Red dots for tabs 1 and 2: shown when CanUpgrade succeeds or when an evolution exists and
    /// isEnoughMaterial passes, placed at one offset while their tab is inactive and another while
    /// active. Nothing changes when no equip is selected.
    /// </summary>
    private void InitRedTag()
    {
        if (selectEquip != null)
        {
            if (CanUpgrade())
            {
                TabBtns[1].FindChild("imgRed").GetComponent<UI2DSprite>().enabled = true;
                if (tab != 1)
                {
                    TabBtns[1].FindChild("imgRed").transform.localPosition = new Vector3(95, 28, 0);
                }
                else
                {
                    TabBtns[1].FindChild("imgRed").transform.localPosition = new Vector3(110, 30, 0);
                }
            }
            else
            {
                TabBtns[1].FindChild("imgRed").GetComponent<UI2DSprite>().enabled = false;
            }


            var evo = EquipEvoConfig.Instance.GetEvoMat(selectEquip.itemEquipData.equip);
            bool isUnable = evo == null;
            if (!isUnable && isEnoughMaterial(evo))
            {
                TabBtns[2].FindChild("imgRed").GetComponent<UI2DSprite>().enabled = true;
                if (tab != 2)
                {
                    TabBtns[2].FindChild("imgRed").transform.localPosition = new Vector3(95, 28, 0);
                }
                else
                {
                    TabBtns[2].FindChild("imgRed").transform.localPosition = new Vector3(110, 30, 0);
                }
            }
            else
            {
                TabBtns[2].FindChild("imgRed").GetComponent<UI2DSprite>().enabled = false;
            }
        }
    }

}
