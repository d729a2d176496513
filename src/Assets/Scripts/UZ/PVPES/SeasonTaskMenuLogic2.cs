/*
 * Builds a pre-match selection menu with two grids cloned from one item prefab: the left holds the
 * user's nonzero prop ids and the right holds one entry per buff config key. Clicks toggle
 * selection and keep a running gold total in TxtGoldCost, whose text is parsed back on every
 * click. At most one prop and four buffs can be chosen, and a pick that would push the total above
 * the user's gold is refused. Pressing btnStart copies the choices into static fields that outlive
 * the menu, then pops "MatchMenu". Those statics are read through SelectedBuff and SelectProp and
 * are reset by ClearSelectData or OnGameStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using URProtoData;
using URRank;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using RalbeTia.REST;
using UZ.Data;
using Random = UnityEngine.Random;
using UZ.PVPES;


public class SeasonTaskMenuLogic2 : URMenuBase
{
    public SeasonTaskItemLogic ItemPref;
    public UIScrollView ScrollViewLeft;
    public UIScrollView ScrollViewRight;
    public UIGrid GridLeft;
    public UIGrid GridRight;
    public UILabel TxtTitleLeft;
    public UILabel TxtTitleRight;
    public UILabel TxtGoldCost;
    public UILabel TxtHPCost;

    //选中的BUFF
    public static List<SelectBuff> SelectedBuffs = new List<SelectBuff>();
    //开局道具
    public static SelectBuff StartProp;

    /// <summary>
    /// Negates each id whose isBag is set; for example {5, true} and {3, false} give [-5, 3].
    /// btnStart in this class always sets isBag false, so ids stored from here come out positive.
    /// </summary>
    public static int[] SelectedBuff
    {
        get
        {
            int[] ids = new int[SelectedBuffs.Count];
            for (int i = 0; i < SelectedBuffs.Count; i++)
            {
                ids[i] = SelectedBuffs[i].id;
                if (SelectedBuffs[i].isBag)
                {
                    ids[i] = -ids[i];
                }
            }
            return ids;
        }
    }

    /// <summary>
    /// Returns 0 when start was pressed with no prop chosen. After a clear the id is -1, so this
    /// returns -1 while isBag is false.
    /// </summary>
    public static int SelectProp
    {
        get
        {
            if (StartProp.isBag)
            {
                return -StartProp.id;
            }
            return StartProp.id;
        }
    }

    /// <summary>
    /// Sorted nonzero prop ids from user data, filled by InitItem.
    /// </summary>
    private List<int> _usingPropIDs = null;

    List<SeasonTaskItemLogic> _currentSelectBuffItems = new List<SeasonTaskItemLogic>();
    SeasonTaskItemLogic _currentSelectProp = null;

    /// <summary>
    /// Set by btnStart so that OnDestroy keeps the statics for the match. It is reset whenever the
    /// menu regains focus.
    /// </summary>
    bool _isStartClicked = false;

    public override void onStart()
    {
        base.onStart();
        // Drops selections left over from an earlier visit. The cost label must read "0" before
        // any click, because both click handlers parse it as an int.
        ClearSelectData();

        TxtGoldCost.text = "0";
        InitItem();
        StartCoroutine(InitConfig());
    }

    private void InitItem()
    {
        // Zero ids are filtered out, and sorting fixes the left grid's order.
        _usingPropIDs = RalbeTia.Models.UserDataExt.getPropIds(UserData.Instance).Where(id => id != 0).ToList();
        _usingPropIDs.Sort();

        foreach (var id in _usingPropIDs)
        {
            GameObject go = ItemPref.gameObject.Clone();
            go.SetActive(true);
            SeasonTaskItemLogic logic = go.GetComponent<SeasonTaskItemLogic>();
            // Props are initialised with an id and a null key, while buffs get id 0 and a config
            // key.
            logic.Init(id, null);
            logic.ItemClicked = OnPropItemClicked;

            UIDragScrollView dragScroll = go.GetComponent<UIDragScrollView>();
            dragScroll.scrollView = ScrollViewLeft;

            GridLeft.AddChild(go.transform);
            go.transform.localScale = Vector3.one;
        }

        // Flags the grid to lay out the newly added children.
        GridLeft.repositionNow = true;

        var keys = ItemBuffConfig.Instance.Keys.ToArray();

        foreach (var key in keys)
        {
            GameObject go = ItemPref.gameObject.Clone();
            go.SetActive(true);
            SeasonTaskItemLogic logic = go.GetComponent<SeasonTaskItemLogic>();
            logic.Init(0, key);
            logic.ItemClicked = OnBuffItemClicked;

            UIDragScrollView dragScroll = go.GetComponent<UIDragScrollView>();
            dragScroll.scrollView = ScrollViewRight;

            GridRight.AddChild(go.transform);
            go.transform.localScale = Vector3.one;
        }

        GridRight.repositionNow = true;
    }

    private IEnumerator InitConfig()
    {
        yield return StartCoroutine(CheckAndPopMenu());
    }
    
    private IEnumerator CheckAndPopMenu()
    {
        UpgradeMenu upmenu = SparkSingleton<UIManager>.Instance.getMenu<UpgradeMenu>();
        if (upmenu != null)
            yield return StartCoroutine(EventWaiter.Wait(upmenu));
        int taskIndex = RalbeTia.Models.UserData.Instance.rankTask.order;

        
        // The check is true only when the user's level is exactly 10.
        if (RalbeTia.Models.UserData.Instance.level + 1 == 11)
            yield return StartCoroutine(SparkSingleton<NewFunctionManager>.Instance.ActiveDoubelProp());
    }

    private void OnPropItemClicked(SeasonTaskItemLogic propItem)
    {
        bool isSelect = propItem.IsSelect;
        int itemPrice = propItem.Price;
        int curAllPrice = int.Parse(TxtGoldCost.text);

        if (!isSelect)
        {
            // When a prop replaces another, only the price difference is added. For example, a
            // total of 150 with a selected prop of 50, then clicking a prop of 80, gives 150 + (80
            // - 50) = 180.
            int futurePrice = curAllPrice + (_currentSelectProp == null ? itemPrice : itemPrice - _currentSelectProp.Price);

            if (futurePrice > UserData.Instance.gold)
            {
                URExtensions.FloatBar(SparkSingleton<UIManager>.Instance, "胜利币不足，无法继续购买");
                return;
            }

            propItem.IsSelect = true;

            TxtGoldCost.text = futurePrice.ToString();
            TxtTitleLeft.text = "（1/1）";

            if (_currentSelectProp == null)
            {
                _currentSelectProp = propItem;
            }
            else
            {
                // The previous prop is deselected, so at most one prop stays selected.
                _currentSelectProp.IsSelect = false;
                _currentSelectProp = propItem;
            }
        }
        else
        {
            propItem.IsSelect = false;
            TxtGoldCost.text = (curAllPrice - itemPrice).ToString();
            _currentSelectProp = null;

            TxtTitleLeft.text = "（0/1）";
        }
    }

    private void OnBuffItemClicked(SeasonTaskItemLogic buffItem)
    {
        bool isSelect = buffItem.IsSelect;
        int itemPrice = buffItem.Price;

        // Buffs with PriceType 1 count as 0 both on select and on deselect, so the running total
        // stays consistent.
        if (buffItem.PriceType == 1)
        {
            itemPrice = 0;
        }

        int curAllPrice = int.Parse(TxtGoldCost.text);
        if (!isSelect)
        {
            // A fifth buff is ignored silently, with no message.
            if (_currentSelectBuffItems.Count >= 4)
            {
                return;
            }

            int val = curAllPrice + itemPrice;

            if (val > UserData.Instance.gold)
            {
                URExtensions.FloatBar(SparkSingleton<UIManager>.Instance, "胜利币不足，无法继续购买");
                return;
            }

            _currentSelectBuffItems.Add(buffItem);
            buffItem.IsSelect = true;
            TxtGoldCost.text = val.ToString();
            TxtTitleRight.text = string.Format("（{0}/4）", _currentSelectBuffItems.Count);
        }
        else
        {
            buffItem.IsSelect = false;
            TxtGoldCost.text = (curAllPrice - itemPrice).ToString();
            _currentSelectBuffItems.Remove(buffItem);
            TxtTitleRight.text = string.Format("（{0}/4）", _currentSelectBuffItems.Count);
        }
    }

    public override void OnMenuFocusChange(bool _isCurrentFocus)
    {
        base.OnMenuFocusChange(_isCurrentFocus);

        if (_isCurrentFocus)
        {
            _isStartClicked = false;
        }
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnStart":
                _isStartClicked = true;
                PVPPrepareMenu.selectedPVPType = 0;
                // The structs are rebuilt from the item ids, with 0 meaning no prop.
                StartProp = _currentSelectProp == null ? new SelectBuff { id = 0, isBag = false } : new SelectBuff { id = _currentSelectProp.ItemId, isBag = false };
                SelectedBuffs = _currentSelectBuffItems.Select(item => new SelectBuff { id = item.ItemId, isBag = false }).ToList();
                SparkSingleton<UIManager>.Instance.popMenu("MatchMenu", true);
                break;
        }
    }

    /// <summary>
    /// Resets the static selection, the same as ClearSelectData but callable without a menu
    /// instance.
    /// </summary>
    public static void OnGameStart()
    {
        SelectedBuffs.Clear();
        StartProp.id = -1;
    }
    
    private void OnDestroy()
    {
        // When start was clicked, the selections are kept for the match that was popped.
        if (!_isStartClicked)
        {
            ClearSelectData();
        }
    }

    private void ClearSelectData()
    {
        SelectedBuffs.Clear();
        // StartProp is a static struct field, so this assignment changes the stored value in
        // place.
        StartProp.id = -1;
    }

    /// <summary>
    /// A value type, so entries copied into SelectedBuffs are independent of the menu items.
    /// </summary>
    public struct SelectBuff
    {
        public int id;
        public bool isBag;
    }
}
