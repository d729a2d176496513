/*
 * Drives one equipment cell in the equipment menus, filling its icon, quality board, enhancement
 * text, stars, masks and hints from an EquipData and the EquipConfig, ItemConfig and
 * PreLoadManager lookups. The one-argument Init serves views with no hero, while the hero-aware
 * Init also records the hero, works out whether that hero wears the item and, inside the preview
 * menu, wires the two bottom buttons. A click toggles selection in select mode, otherwise raises
 * ItemClicked or pops the preview menu and relays that menu's button callbacks back out. In the
 * preview menu, Btn1 sends a wear or unwear request and, on success, rewrites the local hero slots
 * and the item's owner, then reports the change in hero attack. ShowStars, ShowMask, CanUpgrade,
 * UpdateBtnState and OnClick read state that Init sets, so Init has to run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SharedLibrary.GameLogic;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class EquipMenuItemLogic : MonoBehaviour
{
    /// <summary>
    /// 装备图标
    /// </summary>
    public UI2DSprite ImgEquipIcon;
    /// <summary>
    /// 装备品质底图
    /// </summary>
    public UI2DSprite ImgEquipQuality;
    /// <summary>
    /// 头像图标
    /// </summary>
    public UI2DSprite ImgRoleFace;
    /// <summary>
    /// 装备名称
    /// </summary>
    public UILabel TxtEquipName;
    /// <summary>
    /// 文本框，显示该装备被强化到的等级
    /// </summary>
    public UILabel TxtLvNeeded;

    /// <summary>
    /// 文本框，显示该装备基本强化等级
    /// </summary>
    public UILabel TxtCurrentEnchant;
    /// <summary>
    /// 星级预设物体（用来隐藏或显示星星）
    /// </summary>
    public GameObject[] Stars;
    /// <summary>
    /// 使用中装备的文本框的背景
    /// </summary>
    public Sprite UsingEquipsBgSprite;


    /// <summary>
    /// Backing field for IsSelect; the IsSelectMode setter also clears it directly, and that path
    /// raises no event.
    /// </summary>
    private bool _isSelect;

    /// <summary>
    /// 当前是否为选中状态
    /// </summary>
    public bool IsSelect
    {
        get { return _isSelect; }
        set
        {
            // The setter updates the marker and raises SelectEventHandler on every assignment,
            // including one that keeps the same value, so listeners can see repeated
            // notifications.
            _isSelect = value;
            ImgSelected.SetActive(value);
            if (SelectEventHandler != null)
            {
                SelectEventHandler(this, value);
            }
        }
    }

    private bool _isSelectMode;

    /// <summary>
    /// 是否开启了选择模式
    /// </summary>
    public bool IsSelectMode
    {
        get { return _isSelectMode; }
        set
        {
            // Switching the mode either way drops any selection and hides the marker without
            // calling SelectEventHandler, so listeners that track a selected set have to reset
            // themselves.
            _isSelectMode = value;
            _isSelect = false;
            ImgSelected.SetActive(false);
        }
    }

    /// <summary>
    /// 是否显示进阶预览界面的按钮
    /// </summary>
    [HideInInspector]
    public bool IsShowBtns
    {
        get { return _isShowBtns; }
        set
        {
            // UpdateBtnState runs at once; when both buttons are assigned and this is true, it
            // reads EquipData, _heroData and _heroEquipStatus, which only the hero-aware Init
            // fills in.
            _isShowBtns = value;
            UpdateBtnState();
        }
    }

    /// <summary>
    /// Defaults to true, so the preview buttons show unless a caller turns them off; OnClick copies
    /// this value onto the preview menu it opens.
    /// </summary>
    private bool _isShowBtns = true;

    /// <summary>
    /// 加号图片
    /// </summary>
    public GameObject ImgPlus;
    /// <summary>
    /// 被选中标记图片
    /// </summary>
    public GameObject ImgSelected;
    /// <summary>
    /// 使用中装备的箭头图片
    /// </summary>
    public GameObject ImgArrow;
    /// <summary>
    /// 使用中装备的箭头图片
    /// </summary>
    public GameObject ImgArrowInUsingPanel;
    /// <summary>
    /// 使用中装备的升星的提示文本
    /// </summary>
    public GameObject TxtCanEvoInUsingPanel;
    /// <summary>
    /// 使用中装备的部位文本
    /// </summary>
    public GameObject TxtEquipPartInUsingPanel;
    /// <summary>
    /// 强化满级时遮蔽装备强化二次界面
    /// </summary>
    public GameObject ImgFullLvMask;

    public UILabel TxtEquipType;
    public UILabel TxtFighting;
    public UILabel TxtAtk;
    public UILabel TxtEndurance;
    /// <summary>
    /// 装备名称、装备等级、强化等级、恢复效果
    /// </summary>
    public UILabel[] TxtDescs;

    /// <summary>
    /// 进阶预览界面底部功能按钮
    /// </summary>
    public UIButton Btn0;
    /// <summary>
    /// 进阶预览界面底部功能按钮
    /// </summary>
    public UIButton Btn1;

    /// <summary>
    /// Filled lazily by UpdateBtnState from the first child of Btn0 and Btn1; OnBtn0Clicked and
    /// OnBtn1Clicked branch on their text.
    /// </summary>
    private UILabel _txtBtn0;
    private UILabel _txtBtn1;

    /// <summary>
    /// 当前人物是否正在装备这件装备
    /// </summary>
    private bool _isWearing;
    /// <summary>
    /// 已达到强化满级
    /// </summary>
    private bool _isFullLv;
    /// <summary>
    /// 装备可以升星的阶数
    /// </summary>
    private int _canEvo;

    public EquipData EquipData;
    /// <summary>
    /// Config row for EquipData.equip, set by either Init; its part (0 to 3) picks the hero slot,
    /// and its star, quality and lv drive the display.
    /// </summary>
    private OneEquipConfig _oneEquipConfig;
    private HeroData _heroData;
    /// <summary>
    /// Snapshot of the hero's four slot ids in part order 0..3, indexed by _oneEquipConfig.part;
    /// PutOnEquip rebuilds it after a successful change.
    /// </summary>
    private List<int> _heroEquipStatus;

    /// <summary>
    /// When set, a click outside select mode goes here instead of opening the preview menu.
    /// </summary>
    public Action<EquipData> ItemClicked;
    public Action<EquipMenuItemLogic, bool> SelectEventHandler;
    /// <summary>
    /// The PreviewMenu callbacks fire when this cell is the one shown inside the preview menu; the
    /// EquipMenu callbacks relay that menu's buttons back to the owner of the list cell.
    /// </summary>
    public Action<EquipData, string> PreviewMenuBtn0Clicked;
    public Action<EquipData, string> EquipMenuBtn0Clicked;
    public Action<int> PreviewMenuBtn1Clicked;
    public Action<int> EquipMenuBtn1Clicked;

    /// <summary>
    /// 锦囊界面装备名字符串初始化
    /// </summary>
    /// <param name="equipData">装备数据</param>
    public void Init(EquipData equipData)
    {
        // Assigned before any drawing so ShowStars sees the null case and hides every star.
        EquipData = equipData;
        // Every widget is null-checked because the prefabs using this overload carry different
        // subsets of them.
        if (equipData == null)
        {
            // 未装备
            if (ImgEquipIcon)
            {
                ImgEquipIcon.sprite2D = null;
            }

            if (ImgEquipQuality)
            {
                // An empty slot uses the neutral board instead of a quality board.
                ImgEquipQuality.sprite2D = PreLoadManager.Instance.GetItemBoardIcon("commonItemBg");
            }

            ShowStars();

            if (ImgPlus)
            {
                ImgPlus.SetActive(true);
            }

            if (TxtEquipName)
            {
                TxtEquipName.text = string.Empty;
            }

            if (TxtLvNeeded)
            {
                TxtLvNeeded.gameObject.SetActive(false);
            }

            if (TxtCanEvoInUsingPanel)
            {
                TxtCanEvoInUsingPanel.SetActive(false);
            }

            if (ImgArrowInUsingPanel)
            {
                ImgArrowInUsingPanel.SetActive(false);
            }

            if (TxtEquipPartInUsingPanel)
            {
                TxtEquipPartInUsingPanel.SetActive(true);
            }
        }
        else
        {
            // 已装备
            _oneEquipConfig = EquipConfig.Instance.get(equipData.equip);

            OneItem item = ItemConfig.Instance.GetItemData(_oneEquipConfig.itemId);

            if (ImgEquipIcon)
            {
                ImgEquipIcon.sprite2D = PreLoadManager.Instance.GetEquipIcon(item.ani);
            }

            int quantityColor = _oneEquipConfig.quality;
            if (ImgEquipQuality)
            {
                // The quality number, as a string, is the key for the board sprite, and the
                // UIButton's normal sprite is set to the same board so the button shows it in its
                // normal state.
                ImgEquipQuality.sprite2D = PreLoadManager.Instance.GetItemBoardIcon(quantityColor.ToString()); 
                UIButton btn = GetComponent<UIButton>();
                if (btn != null)
                {
                    btn.normalSprite2D = ImgEquipQuality.sprite2D;
                }
            }

            // Passes -1 as the second argument, whereas the hero-aware overload passes
            // equipData.enchant; the result is cast to int and only a positive value is shown,
            // e.g. 3 becomes "[00FF00]+3", a green "+3" in NGUI colour markup.
            int currentEnchant = (int)EquipConfig.Instance.GetEquipCurrentEnchant(equipData, -1);
            if (TxtLvNeeded)
            {
                if (currentEnchant > 0)
                {
                    TxtLvNeeded.gameObject.SetActive(true);
                    TxtLvNeeded.text = "[00FF00]+" + currentEnchant;
                }
                else
                {
                    TxtLvNeeded.gameObject.SetActive(false);
                }
            }

            if (TxtCurrentEnchant)
            {
                if (currentEnchant > 0)
                {
                    TxtCurrentEnchant.text = EquipConfig.Instance.SetEquipNameColor("+" + currentEnchant,_oneEquipConfig.quality);
                }
                else
                {
                    TxtCurrentEnchant.text = string.Empty;
                }
            }

            ShowStars();

            if (TxtEquipType)
            {
                TxtEquipType.text = EquipConfig.Instance.GetEquipType(equipData.equip);
            }

            if (ImgPlus)
            {
                ImgPlus.SetActive(false);
            }

            if (TxtFighting)
            {
                // Combat value of this single item, truncated by the cast, e.g. 152.8 shows as
                // "152".
                TxtFighting.text =
                    ((int)
                        UserAttrManager.Instance.CalcEquipAttack(new List<EquipData> {equipData})).ToString();
            }

            if (TxtAtk)
            {
                TxtAtk.text = "待处理";
            }

            if (TxtEndurance)
            {
                TxtEndurance.text = "待处理";
            }

            if (TxtEquipName)
            {
                TxtEquipName.text = ItemConfig.Instance.SetNameColor(_oneEquipConfig.name, _oneEquipConfig.itemId);
            }

            int maxEnchant = EquipConfig.Instance.GetMaxEnchant(equipData.equip);
            // An item at or above its max level counts as full, e.g. max 20 and enchant 20 shows
            // the mask; CanUpgrade and ShowMask reuse this flag.
            _isFullLv = equipData.enchant >= maxEnchant;
            if (ImgFullLvMask)
            {
                ImgFullLvMask.SetActive(_isFullLv);
            }

            _canEvo = EquipConfig.Instance.CanEvo(equipData.equip, equipData.enchant, equipData.evoCount);

            // The arrow is cleared first and only turned back on when no evolution is available
            // and owned materials can reach the next level, so it and the evolution hint never
            // show together.
            if (ImgArrowInUsingPanel)
            {
                ImgArrowInUsingPanel.SetActive(false);
                if (_canEvo == -1)
                {
                    ImgArrowInUsingPanel.SetActive(CanUpgrade());
                }
            }

            if (TxtCanEvoInUsingPanel)
            {
                TxtCanEvoInUsingPanel.SetActive(_canEvo != -1);
            }

            if (TxtEquipPartInUsingPanel)
            {
                // The slot-part text is the empty-slot label; a filled slot hides it.
                TxtEquipPartInUsingPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 装备进阶界面初始化
    /// </summary>
    /// <param name="equipData">装备数据</param>
    /// <param name="currentHeroId"></param>
    /// <param name="parentMenuName"></param>
    public void Init(EquipData equipData, int currentHeroId, string parentMenuName = "")
    {
        EquipData = equipData;
        if (equipData == null)
        {
            // Unlike the other overload, the icon and quality board are not null-checked here, so
            // prefabs using this overload need both assigned.
            ImgEquipIcon.sprite2D = null;
            ImgEquipQuality.sprite2D = PreLoadManager.Instance.GetItemBoardIcon("commonItemBg");
            ShowStars();

            if (ImgPlus)
            {
                ImgPlus.SetActive(true);
            }

            if (TxtEquipName)
            {
                TxtEquipName.text = string.Empty;
            }

            if (TxtLvNeeded)
            {
                TxtLvNeeded.gameObject.SetActive(false);
            }

            if (TxtCanEvoInUsingPanel)
            {
                TxtCanEvoInUsingPanel.SetActive(false);
            }

            if (ImgArrowInUsingPanel)
            {
                ImgArrowInUsingPanel.SetActive(false);
            }

            if (TxtEquipPartInUsingPanel)
            {
                TxtEquipPartInUsingPanel.SetActive(true);
            }
        }
        else
        {
            // currentHeroId must match a hero in UserData.Instance.Heroes, because Find returns
            // null otherwise and the next line reads that hero's slots.
            _heroData = UserData.Instance.Heroes.Find(hero => hero.configID == currentHeroId);
            _heroEquipStatus = new List<int> { _heroData.equip0, _heroData.equip1, _heroData.equip2, _heroData.equip3 };
            _oneEquipConfig = EquipConfig.Instance.get(equipData.equip);

            OneItem item = ItemConfig.Instance.GetItemData(_oneEquipConfig.itemId);
            ImgEquipIcon.sprite2D = PreLoadManager.Instance.GetEquipIcon(item.ani);

            int quantityColor = _oneEquipConfig.quality;
            ImgEquipQuality.sprite2D = PreLoadManager.Instance.GetItemBoardIcon(quantityColor.ToString());
            UIButton btn = GetComponent<UIButton>();
            if (btn != null)
            {
                btn.normalSprite2D = ImgEquipQuality.sprite2D;
            }
            // Wearing needs both links to agree: the item names this hero as owner and the hero's
            // slot for the item's part holds the item id, e.g. part 2 requires equip2 ==
            // equipData.id.
            _isWearing = equipData.hero == currentHeroId && _heroEquipStatus[_oneEquipConfig.part] == equipData.id;

            if (TxtEquipName)
            {
                // This overload takes the name from the item config, while the one-argument
                // overload uses the equipment config name.
                TxtEquipName.text = ItemConfig.Instance.SetNameColor(item.name, _oneEquipConfig.itemId);
                if (_isWearing)
                {
                    TxtEquipName.text += "（装备中）";
                }
            }

            int currentEnchant = (int)EquipConfig.Instance.GetEquipCurrentEnchant(equipData, equipData.enchant);
            if (TxtLvNeeded)
            {
                // In the preview menu the label shows the required equipment level, red when the
                // hero's level is below it and green otherwise, e.g. hero level 18 with lv 20 is
                // red; this branch leaves the label's active state as it is.
                if (parentMenuName == "EquipPreviewMenu")
                {
                    string str = "[00FF00]";
                    HeroData heros = UserData.Instance.Heroes.FirstOrDefault(data => data.configID == _heroData.configID);
                    if (heros !=null && heros.level < _oneEquipConfig.lv)
                    {
                        str = "[FF0000]";
                    }
                    TxtLvNeeded.text = str + "装备等级:" + _oneEquipConfig.lv;
                }
                else if (currentEnchant > 0)
                {
                    TxtLvNeeded.gameObject.SetActive(true);
                    TxtLvNeeded.text = "[00FF00]+" + currentEnchant;
                }
                else
                {
                    TxtLvNeeded.gameObject.SetActive(false);
                }
            }

            if (TxtCurrentEnchant)
            {
                if (currentEnchant > 0)
                {
                    if (parentMenuName == "EquipPreviewMenu")   //进阶菜单上的字体强化+x不能改色
                    {
                        TxtCurrentEnchant.text = "[00FF00]+" + currentEnchant;
                    }
                    else
                    {
                        TxtCurrentEnchant.text = EquipConfig.Instance.SetEquipNameColor("+" + currentEnchant, _oneEquipConfig.quality);
                    }
                }
                else
                {
                    TxtCurrentEnchant.text = string.Empty;
                }
            }

            ShowStars();

            if (TxtEquipType)
            {
                TxtEquipType.text = EquipConfig.Instance.GetEquipType(equipData.equip);
            }

            if (ImgPlus)
            {
                ImgPlus.SetActive(false);
            }

            if (TxtFighting)
            {
                TxtFighting.text =
                    ((int)UserAttrManager.Instance.CalcEquipAttack(new List<EquipData> { equipData })).ToString();
            }

            if (TxtAtk)
            {
                TxtAtk.text = "待处理";
            }

            if (TxtEndurance)
            {
                TxtEndurance.text = "待处理";
            }

            int maxEnchant = EquipConfig.Instance.GetMaxEnchant(equipData.equip);
            _isFullLv = equipData.enchant >= maxEnchant;
            if (ImgFullLvMask)
            {
                ImgFullLvMask.SetActive(_isFullLv);
            }

            _canEvo = EquipConfig.Instance.CanEvo(equipData.equip, equipData.enchant, equipData.evoCount);
            if (ImgArrowInUsingPanel)
            {
                ImgArrowInUsingPanel.SetActive(false);
                if (_canEvo == -1)
                {
                    ImgArrowInUsingPanel.SetActive(CanUpgrade());
                }
            }

            if (TxtCanEvoInUsingPanel)
            {
                TxtCanEvoInUsingPanel.SetActive(_canEvo != -1);
            }

            if (TxtEquipPartInUsingPanel)
            {
                TxtEquipPartInUsingPanel.SetActive(false);
            }

            // The bottom buttons are wired and labelled only when the cell sits inside the preview
            // menu.
            if (parentMenuName == "EquipPreviewMenu")
            {
                if (Btn0 && Btn1)
                {
                    EventDelegate.Add(Btn0.onClick, OnBtn0Clicked);
                    EventDelegate.Add(Btn1.onClick, OnBtn1Clicked);
                }
                UpdateBtnState();
            }
        }
    }

    /// <summary>
    /// 显示星星
    /// </summary>
    private void ShowStars()
    {
        // A prefab without star objects skips star drawing entirely.
        if (Stars == null)
        {
            return;
        }

        if (EquipData == null)
        {
            foreach (GameObject star in Stars)
            {
                star.SetActive(false);
            }
        }
        else
        {
            // The first star count objects are shown and the rest hidden, e.g. star 3 with five
            // objects shows three; a count above Stars.Length shows them all.
            int numberOfStars = _oneEquipConfig.star;
            for (int i = 0; i < Stars.Length; i++)
            {
                if (i < numberOfStars)
                {
                    Stars[i].SetActive(true);
                }
                else
                {
                    Stars[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// 显示遮罩
    /// </summary>
    /// <param name="show">是否显示</param>
    /// <param name="tabIndex">子界面的索引（0：强化，1：进阶）</param>
    public void ShowMask(bool show, int tabIndex = 0)
    {
        if (!ImgFullLvMask)
        {
            return;
        }

        // Tab 0 shows the mask only when asked and the item is at full level; tab 1 inverts this
        // and hides the mask only when asked and the item has evolution material; any other index
        // changes nothing.
        if (tabIndex == 0)
        {
            if (show && _isFullLv)
            {
                ImgFullLvMask.SetActive(true);
            }
            else
            {
                ImgFullLvMask.SetActive(false);
            }
        }
        if (tabIndex == 1)
        {
            // Reads EquipData.equip, so tab 1 needs a non-null EquipData.
            if (show && EquipEvoConfig.Instance.GetEvoMat(EquipData.equip) != null)
            {
                ImgFullLvMask.SetActive(false);
            }
            else
            {
                ImgFullLvMask.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 检测使用中装备是否可强化到下一级
    /// </summary>
    private bool CanUpgrade()
    {
        // A full-level item never counts as upgradeable, whatever materials are owned.
        if (_isFullLv)
        {
            return false;
        }

        // leftExp is the experience the next level needs for this quality minus what the item
        // already has, e.g. 500 needed with 200 held leaves 300.
        long leftExp = EquipUpConfig.Instance.Get((int) _oneEquipConfig.quality, EquipData.enchant + 1) - (long)EquipData.exp;
        IEnumerable<ItemData> items = UserData.Instance.Items.Where(item => EquipUpConfig.ExpMaterail.Contains(item.itemId));
        int sumExp = 0;
        // Materials are summed in inventory order and the method returns as soon as the total
        // reaches leftExp, e.g. two 100-exp items then three 50-exp items reach 350 against 300;
        // it returns true only from inside the loop, so with no material items it returns false.
        foreach (ItemData itemData in items)
        {
            // Each entry adds its per-item experience times the owned count, all as int.
            sumExp += (int) EquipUpConfig.ExpMaterialDic[itemData.itemId]*(int) itemData.count;
            if (sumExp >= leftExp)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// NGUI sends OnClick to this object; select mode takes priority, then an ItemClicked handler,
    /// and only without one does the preview menu open.
    /// </summary>
    void OnClick()
    {
        if (IsSelectMode)
        {
            IsSelect = !IsSelect;
        }
        else
        {
            if (ItemClicked != null)
            {
                ItemClicked(EquipData);
            }
            else
            {
                EquipPreviewMenuLogic menu =
                    SparkSingleton<UIManager>.Instance.popMenu<EquipPreviewMenuLogic>("EquipPreviewMenu", true);
                // A worn item is previewed alone; otherwise the hero's current item for the same
                // part goes first so the menu can compare it with this one.
                if (_isWearing)
                {
                    menu.Init(new List<EquipData> { EquipData }, _heroData.configID);
                }
                else
                {
                    EquipData currentEquipData = null;
                    // _heroData is only set by the hero-aware Init, so cells built with the
                    // one-argument Init open the preview with hero id -1.
                    if (_heroData != null)
                    {
                        switch (_oneEquipConfig.part)
                        {
                            case 0:
                                currentEquipData = UserData.Instance.GetEquipData(_heroData.equip0);
                                break;
                            case 1:
                                currentEquipData = UserData.Instance.GetEquipData(_heroData.equip1);
                                break;
                            case 2:
                                currentEquipData = UserData.Instance.GetEquipData(_heroData.equip2);
                                break;
                            case 3:
                                currentEquipData = UserData.Instance.GetEquipData(_heroData.equip3);
                                break;
                        }

                        if (currentEquipData != null)
                        {
                            menu.Init(new List<EquipData> { currentEquipData , EquipData}, _heroData.configID);
                        }
                        else
                        {
                            menu.Init(new List<EquipData> { EquipData }, _heroData.configID);
                        }
                    }
                    else
                    {
                        menu.Init(new List<EquipData> { EquipData }, -1);
                    }
                }

                // Assigned after Init so the menu's bottom buttons report back through this cell
                // to EquipMenuBtn0Clicked and EquipMenuBtn1Clicked.
                menu.Btn0Clicked = ItemBtn0Clicked;
                menu.Btn1Clicked = ItemBtn1Clicked;
                menu.IsShowBtns = IsShowBtns;
            }
        }
    }

    /// <summary>
    /// Passes the preview menu's Btn0 result on unchanged; nothing happens when no listener is set.
    /// </summary>
    private void ItemBtn0Clicked(EquipData equipData, string action)
    {
        if (EquipMenuBtn0Clicked != null)
        {
            EquipMenuBtn0Clicked(equipData, action);
        }
    }

    private void ItemBtn1Clicked(int atkChange)
    {
        if (EquipMenuBtn1Clicked != null)
        {
            EquipMenuBtn1Clicked(atkChange);
        }
    }

    #region 进阶菜单对应方法

    private void OnBtn0Clicked()
    {
        string action = string.Empty;
        // Maps the label that UpdateBtnState wrote to an action name; an unmatched label leaves
        // the action empty and the callback still fires with it.
        switch (_txtBtn0.text)
        {
            case "重铸":
                action = "GotoRecast";
                break;
            case "升星":
                action = "GotoEvolution";
                break;
            case "强化":
                action = "GotoIntensify";
                break;
        }

        if (PreviewMenuBtn0Clicked != null)
        {
            PreviewMenuBtn0Clicked(EquipData, action);
        }
    }

    private void OnBtn1Clicked()
    {
        // The label written by UpdateBtnState decides between a wear request and an unwear
        // request.
        if (_txtBtn1.text == "装备")
        {
            StartCoroutine(PutOnEquip());
        }
        else
        {
            StartCoroutine(PutOnEquip(false));
        }
    }

    IEnumerator PutOnEquip(bool isWear = true)
    {
        // A hero id of 0 asks the server to unequip; the level check only applies to wearing, e.g.
        // equip lv 30 on a level 25 hero shows a float message and sends nothing.
        int heroCfg = isWear ? _heroData.configID : 0;
        if (heroCfg > 0 &&  _oneEquipConfig.lv > _heroData.level)
        {
            UIManager.Instance.FloatBar("等级不足");
            yield break;
        }
        // Waits for the wearEquip request; local data changes only when result.Success is true, so
        // a failed request leaves slots and ownership as they were.
        yield return
            StartCoroutine(
                URRestClient.Instance.wearEquip((int)EquipData.id, heroCfg,
                    result =>
                    {
                        if (result.Success)
                        {
                            // Attack is measured before and after the local slot change, and the
                            // difference is reported as an int, e.g. 1200 to 1350 reports 150.
                            float currAttack = CalcPlayerAttack(_heroData);
                            if (heroCfg == 0)
                            {
                                //卸下
                                EquipData.hero = 0;
                                switch (_oneEquipConfig.part)
                                {
                                    case 0:
                                        _heroData.equip0 = -1;
                                        break;
                                    case 1:
                                        _heroData.equip1 = -1;
                                        break;
                                    case 2:
                                        _heroData.equip2 = -1;
                                        break;
                                    case 3:
                                        _heroData.equip3 = -1;
                                        break;
                                }
                                AudioManager.Instance.PlaySound(AudioManager.SoundType.getoff);
                            }
                            else
                            {
                                //穿戴
                                ClearPreviousOwnerSlot();
                                switch (_oneEquipConfig.part)
                                {
                                    case 0:
                                        // Any item already in this hero's slot is detached (owner
                                        // 0) before the slot takes the new id, so two items never
                                        // claim the same slot.
                                        if(_heroData.equip0 != -1)
                                            UserData.Instance.GetEquipData(_heroData.equip0).hero = 0;
                                         _heroData.equip0 = (int) EquipData.id;
                                        EquipData.hero = (uint)_heroData.configID;                                        
                                        break;
                                    case 1:
                                        if (_heroData.equip1 != -1)
                                            UserData.Instance.GetEquipData(_heroData.equip1).hero = 0;
                                        _heroData.equip1 = (int) EquipData.id;
                                        EquipData.hero = (uint)_heroData.configID;
                                        break;
                                    case 2:
                                        if (_heroData.equip2 != -1)
                                            UserData.Instance.GetEquipData(_heroData.equip2).hero = 0;
                                        _heroData.equip2 = (int) EquipData.id;
                                        EquipData.hero = (uint)_heroData.configID;
                                        break;
                                    case 3:
                                        if (_heroData.equip3 != -1)
                                            UserData.Instance.GetEquipData(_heroData.equip3).hero = 0;
                                        _heroData.equip3 = (int) EquipData.id;
                                        EquipData.hero = (uint)_heroData.configID;
                                        break;
                                }
                                AudioManager.Instance.PlaySound(AudioManager.SoundType.wear);

                            }
                            float nextAttack = CalcPlayerAttack(_heroData);
                                // Rebuilt so UpdateBtnState's wearing test sees the new slots and
                                // flips Btn1's label between wear and unwear.
                                _heroEquipStatus = new List<int>
                                    {
                                        _heroData.equip0,
                                        _heroData.equip1,
                                        _heroData.equip2,
                                        _heroData.equip3
                                    };
                                UpdateBtnState();
                            if (PreviewMenuBtn1Clicked != null)
                            {
                                //通知上层显示战斗力文本
                                PreviewMenuBtn1Clicked((int)(nextAttack - currAttack));
                            }
                            // Lets the guide system re-check its equipment conditions after the
                            // change.
                            GuideManager.Instance.UpdateEquipCondtion();
                        }
                    }));

    }

    /// <summary>
    /// 进阶预览页底部功能按钮状态统一修改
    /// </summary>
    private void UpdateBtnState()
    {
        // Nothing happens unless both buttons are assigned; the label lookups assume each button's
        // first child carries the UILabel.
        if (Btn0 && Btn1)
        {
            if (_txtBtn0 == null)
            {
                _txtBtn0 = Btn0.transform.GetChild(0).GetComponent<UILabel>();
                _txtBtn1 = Btn1.transform.GetChild(0).GetComponent<UILabel>();
            }

            if (IsShowBtns)
            {
                // Btn0 is restored to colour first so a gray state from an earlier call does not
                // stick; it is grayed again only when no evolution is available and the item is at
                // full level, and its text then matches the not-full case.
                Btn0.gameObject.BeColours();

                // Recomputed from current data; here only a positive result selects the evolution
                // label, while Init treats any value other than -1 as evolvable.
                int canEvo = EquipConfig.Instance.CanEvo(EquipData.equip, EquipData.enchant, EquipData.evoCount);
                if (canEvo > 0)
                {
                    _txtBtn0.text = "升星";
                }
                else if (!_isFullLv)
                {
                    _txtBtn0.text = "强化";
                }
                else
                {
                    Btn0.gameObject.BeGray(false);
                    _txtBtn0.text = "强化";
                }

                // Same two-way ownership test as Init, recomputed from the refreshed
                // _heroEquipStatus after a wear or unwear.
                _isWearing = EquipData.hero == _heroData.configID && _heroEquipStatus[_oneEquipConfig.part] == EquipData.id;
                if (_isWearing)
                {
                    _txtBtn1.text = "卸下";
                }
                else
                {
                    _txtBtn1.text = "装备";
                }
            }
            else
            {
                // Hidden buttons are deactivated, and this method never activates them again.
                Btn0.gameObject.SetActive(false);
                Btn1.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Detaches the item from another hero before this hero wears it; it returns early when the
    /// item is unowned, is already this hero's, or its owner cannot be found.
    /// </summary>
    private void ClearPreviousOwnerSlot()
    {
        if (EquipData.hero == 0 || EquipData.hero == (uint)_heroData.configID)
        {
            return;
        }

        HeroData prevHero = UserData.Instance.Heroes.Find(h => (uint)h.configID == EquipData.hero);
        if (prevHero == null)
        {
            return;
        }

        // The previous owner's slot is cleared only if it still holds this id, e.g. item 57 in
        // hero B's equip1 becomes -1 when hero A wears it.
        int id = EquipData.id;
        switch (_oneEquipConfig.part)
        {
            case 0:
                if (prevHero.equip0 == id) prevHero.equip0 = -1;
                break;
            case 1:
                if (prevHero.equip1 == id) prevHero.equip1 = -1;
                break;
            case 2:
                if (prevHero.equip2 == id) prevHero.equip2 = -1;
                break;
            case 3:
                if (prevHero.equip3 == id) prevHero.equip3 = -1;
                break;
        }
    }

    /// <summary>
    /// Collects the hero's equipped items by id, skipping ids with no matching equipment such as
    /// -1, then computes attack with the owned prop ids; SingleOrDefault throws if two equipment
    /// entries share an id.
    /// </summary>
    private float CalcPlayerAttack(HeroData herodata)
    {
        int[] eqs = herodata.getEquipIds();
        List<EquipData> eqlis = new List<EquipData>();
        for (int i = 0; i < eqs.Length; i++)
        {
            EquipData e = UserData.Instance.Equips.SingleOrDefault(s => s.id == eqs[i]);
            if (e == null)
            {
                continue;
            }

            eqlis.Add(e);
        }
        return UserAttrManager.Instance.CalcUserAttack(herodata, null, eqlis,
            UserData.Instance.getPropIds());
    }
    #endregion
}
