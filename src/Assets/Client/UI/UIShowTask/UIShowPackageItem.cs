/*
 * Package grid cell built on the reward item display. It remembers its item id, shows a "new" tag
 * the first time an item is seen, and opens the item info menu when clicked.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using System.Collections.Generic;

public class UIShowPackageItem : UIShowRewardItem
{
    public UIButton button;
    public GameObject NewTag;
    public int itemId { get; set; }
    /// <summary>
    /// The icon and count come from the inherited display. The stored itemId is what OnItemClick
    /// reads at click time.
    /// </summary>
    public void ShowItem(int itemid, int num)
    {
        ShowRewardItem(itemid, num);
        itemId = itemid;
        EventDelegate.Add(button.onClick, OnItemClick);
        ShowNewTag(itemid);
    }

    /// <summary>
    /// The first time an id is seen, the tag is shown, the id is added to the showed list and the
    /// list is saved locally, so later displays hide the tag.
    /// </summary>
    void ShowNewTag(int itemId)
    {
        if (NewTag == null) return;

        List<int> list = NewItemConfig.Instance.GetShowedItems();
        if (list.Contains(itemId))
        {
            NewTag.SetActive(false);
        }
        else
        {
            NewTag.SetActive(true);
            list.Add(itemId);
            NewItemConfig.Instance.LocalSave();
        }
    }

    /// <summary>
    /// Opens ItemInfoMenu for the id stored by the most recent ShowItem call.
    /// </summary>
    void OnItemClick()
    {
        SparkSingleton<UIManager>.Instance.popMenu<ItemInfoMenu>("ItemInfoMenu").ShowItem(itemId);
    }
}
