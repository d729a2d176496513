/*
 * Builds an equipment comparison popup from a list of EquipData. Init first clears the tiles and
 * attribute rows left by any earlier call. It then fills one tile per entry, reusing ItemPref for
 * most entries and cloning it for the second. Each tile is parented under Grid, with cloned
 * buffPref rows for its normal and limited attributes stacked beneath it. Button presses on a tile
 * come back through OnBtn0Clicked or OnBtn1Clicked, which forward to the public callbacks and then
 * close the menu. Clicking the object named mask also closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class EquipPreviewMenuLogic : URMenuBase
{
    public EquipMenuItemLogic ItemPref;
    public UIGrid Grid;
    /// <summary>
    /// Only index 1 is used here, as the dot for limited attribute rows whose slot the equipment's
    /// config already unlocks.
    /// </summary>
    public Sprite[] BuffDot;

    // Action0 : 通常按钮的回调
    public Action<EquipData, string> Btn0Clicked;
    // Action1 : 强化按钮的回调
    public Action<int> Btn1Clicked;

    private bool _isShowBtns = true;
    private List<EquipMenuItemLogic> _itemList = new List<EquipMenuItemLogic>();
    /// <summary>
    /// Rows cloned by the last Init, kept so the next Init can destroy them before building new
    /// ones.
    /// </summary>
    private List<GameObject> _attrs = new List<GameObject>();

    [HideInInspector]
    public bool IsShowBtns
    {
        get
        {
            return _isShowBtns;
        }
        set
        {
            // Only tiles already in _itemList receive the new value; Init does not reapply it to
            // the tiles it builds later.
            _isShowBtns = value;
            foreach (var item in _itemList)
            {
                item.IsShowBtns = value;
            }
        }
    }

    /// <summary>
    /// A heroCfgID of -1 (the default) selects the plain tile Init and adds level and enchant
    /// labels; any other value uses the hero-aware overload tagged "EquipPreviewMenu" and skips
    /// those labels.
    /// </summary>
    public void Init(List<EquipData> equipDataList, int heroCfgID = -1)
    {
        Grid.transform.DestroyAllChildren();
        for (int i = _attrs.Count - 1; i >= 0; i--)
        {
            Destroy(_attrs[i]);
        }
        _attrs.Clear();
        _itemList.Clear();
        // Walks the list backwards, so for two entries _itemList[0] is the clone holding
        // equipDataList[1] and _itemList[1] is ItemPref itself holding equipDataList[0].
        for (int i = equipDataList.Count - 1; i >= 0; i--)
        {
            EquipMenuItemLogic itemLogic = null;
            // Only index 1 gets a fresh clone; any other index reuses the ItemPref instance.
            if (i == 1)
            {
                itemLogic = ItemPref.gameObject.Clone().GetComponent<EquipMenuItemLogic>();
            }
            else
            {
                itemLogic = ItemPref;
            }
            if (heroCfgID != -1)
            {
                itemLogic.Init(equipDataList[i], heroCfgID, "EquipPreviewMenu");
            }
            else
            {
                itemLogic.Init(equipDataList[i]);
            }
            itemLogic.PreviewMenuBtn0Clicked = OnBtn0Clicked;
            itemLogic.PreviewMenuBtn1Clicked = OnBtn1Clicked;
            _itemList.Add(itemLogic);

            if (heroCfgID == -1)
            {
                OneEquipConfig OneConfig = EquipConfig.Instance.get(equipDataList[i].equip);
                int enchant = EquipConfig.Instance.GetEquipCurrentEnchant(equipDataList[i], equipDataList[i].enchant);
                if (itemLogic.TxtLvNeeded)
                {
                    // [00FF00] is NGUI color markup that makes the label text green.
                    itemLogic.TxtLvNeeded.text = "[00FF00]装备等级:" + OneConfig.lv;
                    itemLogic.TxtLvNeeded.gameObject.SetActive(true);
                }
                if (itemLogic.TxtCurrentEnchant && enchant > 0)
                {
                    itemLogic.TxtCurrentEnchant.text = "[00FF00]+" + enchant;
                }
            }
        }
        // Iterating backwards again undoes the reversal, so for two entries ItemPref
        // (equipDataList[0]) is added to Grid before the clone.
        for (int i = _itemList.Count - 1; i >= 0; i--)
        {
            Grid.AddChild(_itemList[i].transform);
            _itemList[i].transform.localScale = Vector3.one;

            // 处理附加属性
            Transform pref = _itemList[i].transform.FindChild("buffPref");
            // y is the running downward offset for this tile's rows, reset for each tile; limited
            // rows continue from where the normal rows stop. With label heights 30 and 20, rows
            // land 0, 40 and 70 below buffPref.
            int y = 0;
            var config = EquipConfig.Instance.get(_itemList[i].EquipData.equip);
            List<int> attrs = config.attrs;
            foreach (var attr in attrs)
            {
                string notUse;
                GameObject temp = pref.gameObject.Clone();
                temp.SetActive(true);
                temp.setParent(pref.transform.parent, 1);
                UILabel labelAtt = temp.transform.GetChild(0).GetComponent<UILabel>();
                labelAtt.text = EquipConfig.Instance.GetBuffDesc(_itemList[i].EquipData, attr, out notUse);
                labelAtt.width = 280;
                temp.transform.localPosition = pref.transform.localPosition + new Vector3(0, -y);
                _attrs.Add(temp);
                y += labelAtt.height + 10;
            }

            // 处理限定词条属性
            EquipData equip = _itemList[i].EquipData;
            List<int> ultAttrs = new List<int>();
            List<int> achAttrs = EquipConfig.Instance.GetAllUltraBuff(_itemList[i].EquipData.equip);
            foreach (var ua in achAttrs) ultAttrs.Add(ua);

            for (var itemIndex = 0; itemIndex < ultAttrs.Count; itemIndex++)
            {
                int ultAttr = ultAttrs[itemIndex];

                GameObject temp = pref.gameObject.Clone();
                temp.name = ultAttr.ToString();
                temp.SetActive(true);
                temp.setParent(pref.transform.parent, 1);
                bool isActive = EquipConfig.Instance.IsLimitBuffActive(ultAttr, equip);
                String star = string.Empty;
                // Slots below config.ultAttrs.Count count as unlocked and get BuffDot[1]. Later
                // slots are grayed, forced inactive and suffixed with their unlock star level: two
                // stars for index 0, three stars for any later index.
                if (config.ultAttrs.Count > itemIndex)
                {
                    temp.GetComponent<UI2DSprite>().sprite2D = BuffDot[1];
                }
                else
                {
                    temp.gameObject.BeGray(false);
                    isActive = false;
                    if (itemIndex == 0)
                    {
                        star = "（二星解锁）";
                    }
                    else
                    {
                        star = "（三星解锁）";
                    }
                }


                // wjyx goes to GetLimitEqBuffDes as 1 when this limited attribute equals
                // equip.attr1 and as 2 otherwise.
                int wjyx = 2;


                if (ultAttr == equip.attr1) //说明是1号属性
                    wjyx = 1;

                UILabel labelAtt = temp.transform.GetChild(0).GetComponent<UILabel>();
                labelAtt.text = EquipConfig.Instance.GetLimitEqBuffDes(ultAttr, config, equip, isActive, wjyx) + star;
                labelAtt.width = 280;
                temp.transform.localPosition = pref.transform.localPosition + new Vector3(0, -y);
                _attrs.Add(temp);
                y += labelAtt.height + 10;
            }
        }
        // Set once, after every tile is parented, so the grid lays them all out in a single pass.
        Grid.repositionNow = true;

        // 显示箭头
        if (_itemList.Count == 2)
        {
            // The fighting values are parsed from label text, so that text must be a plain integer
            // or Convert.ToInt32 throws. The higher tile shows its arrow, and equal values show
            // neither.
            int fighting1 = Convert.ToInt32(_itemList[0].TxtFighting.text);
            int fighting2 = Convert.ToInt32(_itemList[1].TxtFighting.text);
            if (fighting1 > fighting2)
            {
                _itemList[0].ImgArrow.SetActive(true);
            }
            if (fighting1 < fighting2)
            {
                _itemList[1].ImgArrow.SetActive(true);
            }
        }
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        // Only the mask closes the menu here; other button names get just the base handling.
        if (btn.name == "mask")
        {
            unpopMe();
            return;
        }
    }

    // Action0 : 用于通常按钮
    private void OnBtn0Clicked(EquipData equipData, string action)
    {
        if (Btn0Clicked != null)
        {
            Btn0Clicked(equipData, action);
        }
        // The menu closes whether or not Btn0Clicked has a subscriber.
        unpopMe();
    }

    // Action1 : 强化按钮
    private void OnBtn1Clicked(int atkChange)
    {
        if (Btn1Clicked != null)
        {
            Btn1Clicked(atkChange);
        }
        // As with the first button, the menu closes even when Btn1Clicked is null.
        unpopMe();
    }
}
