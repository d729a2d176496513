/*
 * Fills a tooltip bar for an item id, showing either a plain bar or an equipment bar depending on
 * the item's config type. Plain items get an icon prefab, description, name and type text.
 * Equipment gets its name, level, type, stars, icon prefab and a pooled, vertically stacked list
 * of base attributes and ultimate buffs. Both paths run DeteminItem, which writes the owned count
 * into hasCount or hides it.
 */
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;
using System.Collections.Generic;


public class InfoTipsBar : SparkBehaviour
{
    public UI2DSprite img;
    public UILabel quatily;
    public UILabel hasCount;

    public UILabel itemNamer;
    public UILabel itemType;
    public GameObject itemGo;
    public UI2DSprite itemBg;

    public GameObject normalBar;
    public GameObject equipBar;

    public UI2DSprite equipIcon;
    public UI2DSprite equipIconBg;
    public UILabel equipLabel;
	public UILabel equipAddAttackVal;
    public UILabel equipType;
    public GameObject equipDesPerfarb;
    public UILabel equipLevel;
	public UILabel equipHasCount;

    public GameObject[] starList;

    public UI2DSprite normalBarBg;
    public UI2DSprite equipBarBg;

    public Transform desGrid;

    OneItem _itemData;
    List<GameObject> desList = new List<GameObject>();
    /// <summary>
    /// Pooled description rows under desGrid. setEquipInfo and RewardListAutoScaling both hide all
    /// of them first, then reuse or extend them.
    /// </summary>
    List<GameObject> _items = new List<GameObject>();

    public void setValue(int itemId)
    {
        _itemData = ItemConfig.Instance[itemId.ToString()];

        // Exactly one of the two bars is active, depending on whether the type is Equip.
        normalBar.SetActive(!(_itemData.type == (int)ItemConfig.ItemType.Equip));
        equipBar.SetActive(_itemData.type == (int)ItemConfig.ItemType.Equip);

        if (_itemData.type == (int)ItemConfig.ItemType.Equip)
        {
            setEquipInfo(_itemData);
            DeteminItem(_itemData);
        }
        else
        {
            DeteminItem(_itemData);
            set(_itemData);
            quatily.text = _itemData.description;
            itemNamer.text = _itemData.name;//设置背包的名称文本
            itemType.text = ItemConfig.Instance.GetItemTypeChinese((ItemConfig.ItemType)_itemData.type);
        }
    }

    void DeteminItem(OneItem itemData)
    {
        int iCount = 0;

        // Currency types read UserData fields, equipment uses EquipConfig by detail id, and
        // anything else uses the item count in UserData.
        switch (itemData.type)
        {
            case (int)ItemConfig.ItemType.Gold:
                iCount = UserData.Instance.gold;
                break;
            case (int)ItemConfig.ItemType.Diamond:
                iCount = UserData.Instance.diamond;
                break;
            case (int)ItemConfig.ItemType.Power:
                iCount = UserData.Instance.energy;
                break;
            case (int)ItemConfig.ItemType.Equip:
                iCount = EquipConfig.Instance.GetEquipCount(itemData.detail);
                break;
            default:
                iCount = UserData.Instance.GetItemNum(itemData.itemId);
                break;
        }

        // Compose items never show a count, and neither does any item whose count is zero.
        if (iCount == 0 || itemData.type == (int)ItemConfig.ItemType.Compose)
        {
            hasCount.gameObject.SetActive(false);
        }
        else
        {
            hasCount.gameObject.SetActive(true);
            hasCount.text = iCount.ToString();
        }
    }

    /// <summary>
    /// Clears the sprite and any earlier icon children, then attaches the item's icon prefab under
    /// img.
    /// </summary>
    void set(OneItem ot)
    {
        img.GetComponent<UI2DSprite>().sprite2D = null;
        img.transform.DestroyAllChildren();

        GameObject itemicon = ItemConfig.Instance.GetItemIconPrefab(ot.itemId.ToString());
        itemicon.setParent(img.transform);
    }

    void setEquipInfo(OneItem itemData)
    {
        OneEquipConfig equip = EquipConfig.Instance.get(itemData.detail);
        // The name and icon come from the item that the equipment config points back to through
        // equip.itemId, not directly from itemData.
        OneItem thisItem = ItemConfig.Instance.GetItemData(equip.itemId);
        GameObject iconprefab = ItemConfig.Instance.GetItemIconPrefab(equip.itemId.ToString());
        string eqname = thisItem.name;  //设置装备的名称文本
        int level = equip.lv;
        var baseAttrList = equip.attrs;
        var ultimateAttr = EquipConfig.Instance.GetAllUltraBuff(itemData.detail);


        // Shows the first equip.star entries of starList and hides the rest.
        for (int i = 0; i < starList.Length; i++)
        {
            if (i < equip.star)
                starList[i].SetActive(true);
            else
                starList[i].SetActive(false);
        }


        // Hide All
        foreach (var item in _items)
        {
            item.SetActive(false);
        }

        int totalHeight = 0;

        // Base attribute rows take pool slots 0 to n-1, and a new row is cloned only when the pool
        // is shorter than the index. Each row is placed at minus the running height, which grows
        // by the label height after ProcessText.
        for (int i = 0; i < baseAttrList.Count; i++)
        {
            GameObject attrObj = null;
            if (_items.Count - 1 < i)
            {
                //generated item
                attrObj = equipDesPerfarb.Clone();
                attrObj.setParent(desGrid);

                _items.Add(attrObj);
            }
            else
            {
                attrObj = _items[i];
            }

            attrObj.SetActive(true);

            attrObj.BeColours();

			var bp = BuffPropertyConfig.Instance.get(baseAttrList[i]);
			string desc = string.Format(bp.desc, bp.val);
			UILabel label = attrObj.transform.GetChild(0).GetComponent<UILabel>();
			label.text = desc;
			label.ProcessText();
			// UI position
			attrObj.transform.localPosition = new Vector3(0f, - totalHeight, 0f);

			totalHeight += label.height;
        }



        List<int> buffKeys = new List<int>();
        // SortedDictionary<int, int>是根据Key排序的，则不同次登陆服务器返回的data数组中
        // 内容顺序不同，导致List与ID错位。采用List
        foreach (var key in ultimateAttr)
        {
            buffKeys.Add(key);
        }
        // Ultimate buffs continue after the base rows at slot i plus the base count, so two base
        // rows and three buffs fill slots 0 to 4.
        for (int i = 0; i < buffKeys.Count; i++)
        {
            int id = buffKeys[i];
            var bp = BuffPropertyConfig.Instance.get(id);
            string desc = string.Format(bp.desc, bp.val);
            GameObject attrObj = null;
            if (_items.Count - 1 < i + baseAttrList.Count)
            {
                //generated item
                attrObj = equipDesPerfarb.Clone();
                attrObj.setParent(desGrid);

                _items.Add(attrObj);
            }
            else
            {
                attrObj = _items[i + baseAttrList.Count];
            }

            string format = "{0}";
            // Buffs past the count in equip.ultAttrs are treated as locked. They are passed
            // through BeGray and given a grey tag with an unlock hint: two-star for the first and
            // three-star for the rest.
            if (equip.ultAttrs.Count <= i)
            {
                
                attrObj.BeGray(false);
                if (i == 0)
                {
                    format = "[A4A4A4]{0}（二星解锁）";
                }
                else
                {
                    format = "[A4A4A4]{0}（三星解锁）";
                }
            }


            attrObj.SetActive(true);

            UILabel label = attrObj.transform.GetChild(0).GetComponent<UILabel>();
            label.text = string.Format(format, desc);
            label.ProcessText();
            // UI position
            attrObj.transform.localPosition = new Vector3(0f, - totalHeight, 0f);

            totalHeight += label.height;
        }



        // Icon children are replaced only after the rows are laid out. The name comes from the
        // linked item, and the level label shows equip.lv.
        equipIcon.cachedTransform.DestroyAllChildren();
        iconprefab.setParent(equipIcon.transform);
        equipLabel.text = eqname;
        equipLevel.text = "装备等级:" + level;
        equipType.text = EquipConfig.Instance.GetEquipType(itemData.detail);
    }

    /// <summary>
    /// Hides every pooled row, then clones enough new rows for desGrid to reach count children.
    /// With 3 children and count 5, two rows are added; a count at or below the child count adds
    /// none.
    /// </summary>
    void RewardListAutoScaling(int count)
    {
        foreach (var item in _items)
        {
            item.SetActive(false);
        }

        if (count > desGrid.childCount)
        {
            for (int i = count - desGrid.childCount; i > 0; i--)
            {
                GameObject go = equipDesPerfarb.Clone();
                go.setParent(desGrid);
                _items.Add(go);
            }
        }
    }
}
