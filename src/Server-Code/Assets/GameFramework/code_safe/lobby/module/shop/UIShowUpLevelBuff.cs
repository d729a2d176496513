/*
 * Builds a list of stat change rows, one clone of a template for each entry, each showing a new
 * marker, a description and the old and new values.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpLevelBuffData
{
    /// <summary>
    /// 是否是新增的属性
    /// </summary>
    public bool isNew;
    public string buffDes;
    public string oldValue;
    public string newValue;
}
public class UIShowUpLevelBuff :SparkBehaviour
{
    public GameObject mItem;
    public UIGrid mItemGrid;

   
    /// <summary>
    /// Null input does nothing. Rows are only added, never cleared, so each call appends to the
    /// grid. The template must have children named new, des, oldValue and newValue. The grid is
    /// repositioned once, after all rows are added.
    /// </summary>
    public void ShowItem(List<UpLevelBuffData> data)
    {
        if (data == null)
        {
            return;
        }

        for (int i = 0; i < data.Count; i++)
        {
            var go = mItem.Clone();
            go.SetActive(true);
            if (data[i].isNew)
            {
                go.transform.Find("new").gameObject.SetActive(true);
            }
            else
            {
                go.transform.Find("new").gameObject.SetActive(false);
            }
            go.transform.Find("des").GetComponent<UILabel>().text = data[i].buffDes;
            go.transform.Find("oldValue").GetComponent<UILabel>().text = data[i].oldValue;
            go.transform.Find("newValue").GetComponent<UILabel>().text = data[i].newValue;
            mItemGrid.AddChild(go.transform);
            go.transform.localScale = Vector3.one;
        }
        mItemGrid.repositionNow = true;

    }
}
