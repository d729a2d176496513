/*
 * Builds the pre-match bag menu where the player picks wish items and one skill item from the
 * inventory. onStart sorts items with a nonzero count into two lists by configured type and clones
 * one entry per item into the wish grid or the props grid. Entries that m_ShowSelectBuff already
 * holds as bag buffs are marked as chosen. Toggling an entry calls SelectEvent, which keeps
 * Wish_showPreList, Prop_showPreList and DicItem in step with m_ShowSelectBuff and then reapplies
 * the masks. Cancels raised through UIShowSelectBuff's static events undo a selection. Those
 * handlers are added in onStart and removed in the btnSure case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using RalbeTia;
using TableConfig;

/// <summary>
/// 装备背包道具菜单
/// </summary>
public class PrepareBagMenuLogic : URMenuBase
{
    /// <summary>
    /// Template cloned once per inventory item. Each clone must carry a UIshowPrepareInfo.
    /// </summary>
    public GameObject itemPrefarb;

    public UIGrid wishGrid;
    public UIGrid propsGrid;

    /// <summary>
    /// Tab highlight objects: index 0 is the wish tab and index 1 is the props tab.
    /// </summary>
    public GameObject[] SelectState;

    public UIShowSelectBuff m_ShowSelectBuff;
    public Action OnConfirmClick;

    /// <summary>
    /// Current tab, 1 for wish and 2 for props. It starts at 0, so the first SelectGroup call
    /// always switches.
    /// </summary>
    private int selected;
    //背包
    private List<ItemData> matItem = new List<ItemData>();
    private List<ItemData> propItem = new List<ItemData>();
    //道具选择界面的ID
    private int selectPropBuff = -1;

    //当前界面，选中的祈愿道具
    private List<UIshowPrepareInfo> Wish_showPreList = new List<UIshowPrepareInfo>();
    //当前界面，选中的技能道具
    private List<UIshowPrepareInfo> Prop_showPreList = new List<UIshowPrepareInfo>();
    //选中的道具，方便出问题时候通过ID，直接得到控件
    private Dictionary<int, UIshowPrepareInfo> DicItem = new Dictionary<int, UIshowPrepareInfo>();

    // Use this for initialization
    public override void onStart()
    {
        // Hides the upper bar while this menu is open. The btnSure case shows it again.
        UpperBarLogic.Instance.hideMe(true);

        var itemList = UserData.Instance.Items;
        for (int i = 0; i < itemList.Count; i++)
        {
            // Items with a zero count get no entry.
            if (itemList[i].count == 0)
            {
                continue;
            }
            // Type 14 goes to the wish list and type 15 to the props list. Type 22 joins the props
            // list only when its detail value equals the current hero's config id.
            int temp = ItemConfig.Instance.GetItemType(itemList[i].itemId.ToString());
            if (temp == 14)
            {
                matItem.Add(itemList[i]);
            }

            if (temp == 15)
            {
                propItem.Add(itemList[i]);
            }
            if (temp == 22)
            {
                int id = ItemConfig.Instance.GetItemDetail(itemList[i].itemId);
                if (id == UserData.Instance.CurrentHero.configID)
                {
                    propItem.Add(itemList[i]);
                }
            }

        }

        //初始化玩家所有的祈愿道具
        ResetItemInWishType(matItem);
        //初始化玩家所有的技能道具
        ResetItemInPropType(propItem);
        // This overrides any id the props pass stored. The props mask then follows it: -1 or 0
        // leaves the grid unmasked, and any other value masks entries outside Prop_showPreList.
        selectPropBuff = SeasonTaskMenuLogic2.StartProp.id;
        InitBuffMask();
        InitPropMask();


        // These are static events, so they are removed again in the btnSure case.
        UIShowSelectBuff.onBuffClick += this.OnBuffCancel;
        UIShowSelectBuff.onPropClick += this.OnPropCancel;
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch (btn.name)
        {
            case "wish":
                SelectGroup(1);
                break;
            case "props":
                SelectGroup(2);
                break;
            case "btnSure":
                UpperBarLogic.Instance.hideMe(false);
                // OnConfirmClick runs before unpopMe, while this menu is still up.
                if (OnConfirmClick != null)
                {
                    OnConfirmClick();
                }
                unpopMe();
                UIShowSelectBuff.onBuffClick -= this.OnBuffCancel;
                UIShowSelectBuff.onPropClick -= this.OnPropCancel;
                break;
            default:
                break;

        }
    }





    void SelectGroup(int _select)
    {
        // Reselecting the open tab does nothing. Values other than 1 and 2 change nothing either.
        if (selected == _select)
            return;
        switch (_select)
        {
            case 1:
                allSetActiveFalse();
                SelectState[0].SetActive(true);
                wishGrid.gameObject.SetActive(true);
                selected = _select;
                break;
            case 2:
                allSetActiveFalse();
                SelectState[1].SetActive(true);
                propsGrid.gameObject.SetActive(true);
                selected = _select;
                break;
        }
    }

    void allSetActiveFalse()
    {
        SelectState[0].SetActive(false);
        SelectState[1].SetActive(false);
        wishGrid.gameObject.SetActive(false);
        propsGrid.gameObject.SetActive(false);
    }

    /// <summary>
    /// 重设背包祈愿道具
    /// </summary>
    /// <param name="data">Data.</param>
    private void ResetItemInWishType(List<ItemData> data)
    {
        // For each item, this pulls the id, icon, description and held count from config and user
        // data, then clones an entry into the wish grid. The entry is registered as selected when
        // m_ShowSelectBuff already holds it as a bag buff.
        for (int i = 0; i < data.Count; i++)
        {
            var item = ItemConfig.Instance.GetItemData(data[i].itemId);
            int itemId = item.itemId;
            bool isAvatar = false;
            Sprite itemIcon = ItemConfig.Instance.GetItemSprite(itemId.ToString(), ref isAvatar);
            string desc = item.description;
            int itemNum = UserData.Instance.GetItemNum(itemId);

            GameObject button = itemPrefarb.Clone();
            var showPre = button.GetComponent<UIshowPrepareInfo>();
            showPre.callBackUpdateSelect = this.SelectEvent;
            showPre.setValue(itemId, itemIcon, desc, itemNum);
            button.setParent(wishGrid.transform, 1.0F);
            if (m_ShowSelectBuff.HasBuffSelect(itemId) && m_ShowSelectBuff.isBagBuff(itemId))
            {
                Wish_showPreList.Add(showPre);

                // Dictionary.Add throws if the same id is already a key.
                DicItem.Add(itemId, showPre);
                // Re-adds the buff to m_ShowSelectBuff with the bag flag set.
                m_ShowSelectBuff.AddSelectBuff(itemId, true);
            }
        }
        // Asks the grid to lay out the new children on its next update.
        wishGrid.repositionNow = true;
    }
    /// <summary>
    /// 重设背包技能道具
    /// </summary>
    /// <param name="data">Data.</param>
    private void ResetItemInPropType(List<ItemData> data)
    {
        // Mirrors the wish pass for the props grid, with two differences: it does not re-add to
        // m_ShowSelectBuff, and it stores a preselected entry's id in selectPropBuff. If several
        // entries are preselected, the last one wins.
        for (int i = 0; i < data.Count; i++)
        {
            var item = ItemConfig.Instance.GetItemData(data[i].itemId);
            int itemId = item.itemId;
            bool isAvatar = false;
            Sprite itemIcon = ItemConfig.Instance.GetItemSprite(itemId.ToString(), ref isAvatar);
            string desc = item.description;
            int itemNum = UserData.Instance.GetItemNum(itemId);

            GameObject button = itemPrefarb.Clone();
            var showPre = button.GetComponent<UIshowPrepareInfo>();
            showPre.setValue(itemId, itemIcon, desc, itemNum);
            showPre.callBackUpdateSelect = this.SelectEvent;
            button.setParent(propsGrid.transform, 1.0F);
            if (m_ShowSelectBuff.HasBuffSelect(itemId) && m_ShowSelectBuff.isBagBuff(itemId))
            {
                selectPropBuff = itemId;
                Prop_showPreList.Add(showPre);

                DicItem.Add(itemId, showPre);
            }
        }
        propsGrid.repositionNow = true;
    }

    private void SelectEvent(Sprite _Icon, int _itemId, bool isSelect, UIshowPrepareInfo uishowPre)
    {
        // The item type is looked up from config again, so the same 14, 15 and 22 split as in
        // onStart decides which list the entry belongs to.
        int itemType = ItemConfig.Instance.GetItemType(_itemId.ToString());
        //祈愿
        switch (itemType)
        {
            case 14:
                // Any number of wish entries may be selected. Selecting adds the entry to the
                // list, DicItem and m_ShowSelectBuff, and deselecting removes it from all three.
                if (isSelect)
                {
                    Wish_showPreList.Add(uishowPre);

                    DicItem.Add(_itemId, uishowPre);
                    m_ShowSelectBuff.AddSelectBuff(_itemId, true);
                }
                else
                {
                    Wish_showPreList.Remove(uishowPre);

                    DicItem.Remove(_itemId);
                    m_ShowSelectBuff.RemoveSelectBuff(_itemId);
                }
                // The wish grid is masked once SelectedBuffs holds 4 entries.
                InitBuffMask();
                break;
            case 15:
            case 22:
                if (isSelect)
                {
                    // Only one skill entry is kept. The first selection fills the empty list. A
                    // later, different entry deselects the old one and replaces slot 0.
                    // Reselecting the same entry changes no list.
                    if (Prop_showPreList.Count == 0)
                    {
                        selectPropBuff = _itemId;

                        Prop_showPreList.Add(uishowPre);
                        DicItem.Add(_itemId, uishowPre);
                    }
                    else if (uishowPre != Prop_showPreList[0])
                    {
                        DicItem.Remove(Prop_showPreList[0].currentItemId);
                        Prop_showPreList[0].EnableSelect(false);
                        Prop_showPreList[0] = uishowPre;
                        selectPropBuff = _itemId;
                        DicItem.Add(_itemId, uishowPre);

                    }
                    // m_ShowSelectBuff is told about the prop in every select case.
                    m_ShowSelectBuff.SetSelectProp(_itemId, true);

                }
                else
                {
                    DicItem.Remove(_itemId);
                    Prop_showPreList.Remove(uishowPre);
                    // -1 marks that no prop is selected, which unmasks the props grid.
                    selectPropBuff = -1;
                    m_ShowSelectBuff.SetSelectProp(-1, true);
                }
                InitPropMask();
                break;
        }
    }

    private void OnBuffCancel(int buffId, bool isBag)
    {
        // Undoes a wish selection cancelled from the selected-buff panel. The mask is rebuilt even
        // when the id is not one of this menu's entries.
        if (DicItem.ContainsKey(buffId))
        {
            Wish_showPreList.Remove(DicItem[buffId]);
            DicItem[buffId].EnableSelect(false);
            DicItem.Remove(buffId);
        }
        InitBuffMask();

    }

    private void OnPropCancel(int id, bool isBag)
    {
        // Cancels of props that are not from the bag are ignored.
        if (!isBag)
        {
            return;
        }
        if (DicItem.ContainsKey(id))
        {
            DicItem[id].EnableSelect(false);
            Prop_showPreList.Remove(DicItem[id]);
            DicItem.Remove(id);
            selectPropBuff = -1;
            InitPropMask();

        }
    }

    /// <summary>
    /// 初始化Buff遮罩
    /// </summary>
    private void InitBuffMask()
    {
        // At 4 buffs, wish entries outside Wish_showPreList are masked and made unclickable. Below
        // 4, the whole grid is restored.
        if (SeasonTaskMenuLogic2.SelectedBuffs.Count == 4)
        {
            //打开buff
            EnableMask(wishGrid, Wish_showPreList, false);
        }
        else
        {
            DisableMask(wishGrid);
        }

    }
    /// <summary>
    /// 初始化Prop遮罩
    /// </summary>
    private void InitPropMask()
    {
        // 0 is treated the same as -1.
        if (selectPropBuff == -1 || selectPropBuff == 0)
        {
            //没有选择过技能道具，两个背包都不用遮罩
            DisableMask(propsGrid);
        }
        else
        {
            EnableMask(propsGrid, Prop_showPreList, true);
        }
    }

    /// <summary>
    /// 开启遮罩
    /// </summary>
    /// <param name="grid">打开遮罩的背包</param>
    /// <param name="showPrep">哪个道具UI不遮罩</param>
    private void EnableMask(UIGrid grid, List<UIshowPrepareInfo> showPrep, bool enableBtn)
    {
        // Entries in showPrep are unmasked and ticked again if they are still selected bag buffs.
        // The rest are masked, and enableBtn decides whether they stay clickable. Masked props
        // stay clickable so the single prop can be swapped, while masked wish entries do not.
        var list = grid.GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            var showPreScript = list[i].GetComponent<UIshowPrepareInfo>();
            if (showPrep.Contains(showPreScript))
            {
                showPreScript.EnableMask(false);
                if (m_ShowSelectBuff.HasBuffSelect(showPreScript.currentItemId)
                    && m_ShowSelectBuff.isBagBuff(showPreScript.currentItemId))
                {
                    showPreScript.EnableSelect(true);
                }
            }
            else
            {
                showPreScript.EnableMask(true);
                showPreScript.EnableClick(enableBtn);
            }
        }
    }

    /// <summary>
    /// 关闭遮罩
    /// </summary>
    /// <param name="grid">关闭遮罩的背包.</param>
    private void DisableMask(UIGrid grid)
    {
        // Selected items that are not bag items stay masked and unclickable. Every other entry is
        // unmasked and made clickable.
        var list = grid.GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            var showPreScript = list[i].GetComponent<UIshowPrepareInfo>();
            if (m_ShowSelectBuff.HasBuffSelect(showPreScript.currentItemId))
            {
                //该道具是被选中的
                if (m_ShowSelectBuff.isBagBuff(showPreScript.currentItemId))
                {
                    //被选中的道具是背包道具
                    showPreScript.EnableMask(false);
                    showPreScript.EnableClick(true);
                    showPreScript.EnableSelect(true);
                }
                else
                {
                    //被选中的道具不是背包道具
                    showPreScript.EnableMask(true);
                    showPreScript.EnableClick(false);
                }

            }
            else
            {
                showPreScript.EnableMask(false);
                showPreScript.EnableClick(true);
            }
        }
    }
}
