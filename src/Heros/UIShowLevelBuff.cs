/*
 * Fills one level row in the upgrade screen: it either shows only the max-level marker, or sets
 * the level label and adds a cloned row per buff with its description and signed value to a grid.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 强化界面里面，显示等级的buff
/// </summary>
public class UIShowLevelBuff : SparkBehaviour {

    public UILabel mLevel;
    public GameObject mItem;
    public UIGrid mItemGrid;

    public Transform maxLevel;

    //需要给出要显示的等级 和 这个等级对应的buff
    public void ShowItem(int dspLevel, bool isMax, List<AddtionBuffData> data)
    {
        // On max, every other child of this object is hidden, and the level and buffs are not
        // filled.
        if (isMax && maxLevel != null)
        {
            maxLevel.gameObject.SetActive(true);
            for (int i = 0; i < this.cachedTransform.childCount; ++i)
            {
                Transform item = this.cachedTransform.GetChild(i);
                if (item != maxLevel)
                {
                    item.gameObject.SetActive(false);
                }
            }
            return;
        }
        else if (maxLevel != null)
        {
            maxLevel.gameObject.SetActive(false);
        }
        mLevel.text = dspLevel.ToString();
        if (null == data)
        {
            return;
        }

        for (int i = 0; i < data.Count; ++i)
        {
            GameObject item = mItem.Clone();
            item.SetActive(true);
            item.transform.Find("des").GetComponent<UILabel>().text = data[i].des;
            string value = string.Empty;
            if (data[i].valueType == AddtionBuffData.ValueType.PercentValue)
            {
                // Percent values get an explicit sign before their absolute value, so -5 shows as
                // -5% and 5 as +5%; other value types leave the label empty.
                if (data[i].value >= 0)
                    value = "+" + Mathf.Abs(data[i].value).ToString() + "%";
                else
                    value = "-" + Mathf.Abs(data[i].value).ToString() + "%";
            }
            else if (data[i].valueType == AddtionBuffData.ValueType.AbsoluteValue)
            {
                value = "+" + data[i].value;
            }
            item.transform.Find("value").GetComponent<UILabel>().text = value;
            mItemGrid.AddChild(item.transform);
            item.transform.localScale = Vector3.one;
        }
        // Asks the grid to lay out the new rows on its next update.
        mItemGrid.repositionNow = true;
    }
}
