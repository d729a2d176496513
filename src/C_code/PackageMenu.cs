/*
 * Inventory screen with three tabs. On start it sorts the user's items with a non-zero count into
 * lists by their config type: type 6 into materials, 15 or 22 into props and 14 into buffs. Other
 * types are not listed. Each tab button clears the grid and clones one item cell per entry of its
 * list; materials are shown first.
 */
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Models;
using Spark;
using RalbeTia.GameConfig;


public class PackageMenu : URMenuBase 
{


    public GameObject itemGo;
    public UIGrid itemGrid;
    private List<ItemData> matItem = new List<ItemData>();
    private List<ItemData> propItem = new List<ItemData>();
    private List<ItemData> buffItem = new List<ItemData>();

    public override void onStart()
    {
        List<ItemData> data = UserData.Instance.Items;
        int type;
        for(int i=0;i<data.Count;i++)
        {
            // Items with a count of zero are left out of every tab.
            if (data[i].count == 0) continue;
            // The item type is looked up by the item id as a string.
            type = ItemConfig.Instance.GetItemType(data[i].itemId.ToString());
            if (type == 6)
            {
                matItem.Add(data[i]);
            }
            if (type == 15 || type == 22)
            {
                propItem.Add(data[i]);
            }
            if (type == 14)
            {
                buffItem.Add(data[i]);
            }
        }
        ShowMatItem();
    }


    public override void OnClick(GameObject btn)
    {
        // Clicks are ignored while OnClickEnable is false.
        if (!OnClickEnable) return;
        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnMat":
                ShowMatItem();
                break;
            case "btnProp":
                ShowPropItem();
                break;

            case "btnBuff":
                ShowBuffItem();
                break;

        }
    }

    private void ShowMatItem()
    {
        InitlItem(matItem);
    }

    private void ShowPropItem()
    {
        InitlItem(propItem);
    }

    private void ShowBuffItem()
    {
        InitlItem(buffItem);
    }

    /// <summary>
    /// Clears the grid before building, so switching tabs replaces the cells instead of adding to
    /// them.
    /// </summary>
    private void InitlItem(List<ItemData> data)
    {
        RemoveAllChild();
        for (int i = 0; i < data.Count;i++)
        {
            GameObject obj = itemGo.Clone();
            obj.SetActive(true);
            obj.setParent(itemGrid.transform);
            obj.GetComponent<UIShowPackageItem>().ShowItem(data[i].itemId, data[i].count);
        }
        itemGrid.repositionNow = true;
    }

    void RemoveAllChild()
    {
        List<Transform>childList = itemGrid.GetChildList();
        for (int i = 0; i < childList.Count; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old cells are still
            // present while the new ones are added this frame.
            Destroy(childList[i].gameObject);
        }
    }
}
