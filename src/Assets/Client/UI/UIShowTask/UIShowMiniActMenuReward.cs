/*
 * Shows one BagItem as a reward entry: an item icon prefab placed inside the icon sprite, a
 * quantity label and an optional "new" tag. ShowItem is the entry point. It hands the id and
 * quantity to the icon and label step, then the id to the tag step.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System.Collections.Generic;

public class UIShowMiniActMenuReward : SparkBehaviour
{
    public UI2DSprite itemIcon;
    public UILabel rewardNum;
    public GameObject NewTag;
    public void ShowItem(BagItem item)
    {
        ShowRewardItem(item.id, item.quantity);
        ShowNewTag(item.id);
    }

    /// <summary>
    /// Clears the sprite and removes any children left from a previous item before parenting the
    /// new icon prefab at half scale, so reusing the entry does not stack icons.
    /// </summary>
    void ShowRewardItem(int itemid, int num)
    {
        itemIcon.sprite2D = null;
        itemIcon.cachedTransform.DestroyAllChildren();
        GameObject icon = ItemConfig.Instance.GetItemIconPrefab(itemid.ToString());
        icon.setParent(itemIcon.cachedTransform);
        icon.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        Debug.Log("itemid"+itemid);
        // The label is optional; when it is null, only the icon is shown.
        if (rewardNum != null)
        {
            int itemType = ItemConfig.Instance.GetItemType(itemid.ToString());
            if (itemType == 35)
            {
                rewardNum.text = "LV.1/"+GetPetMaxLev(itemid);
            }
            else if (itemType == 18 || itemType == 17)
            {
                rewardNum.text = "时限为(" + GetTailDays(itemid) + ")天";
            }
            else
            {
                rewardNum.text = num.ToString();
            }
            rewardNum.text = num.ToString();
        }
    }

    /// <summary>
    /// The tag is shown only for ids not yet in NewItemConfig's showed list. This method only reads
    /// that list and never adds the id, so the tag stays visible on later displays.
    /// </summary>
    void ShowNewTag(int itemid)
    {
        if (NewTag == null) return;
        List<int> list = NewItemConfig.Instance.GetShowedItems();
        if (list.Contains(itemid))
        {
            NewTag.SetActive(false);
        }
        else
        {
            NewTag.SetActive(true);
        }
    }

    void CheckNewProp(int itemid)
    {
        int itemType = ItemConfig.Instance.GetItemType(itemid.ToString());
        if (itemType == 18 || itemType == 17)
        {
            SparkSingleton<NewFunctionManager>.Instance.ActiveNewTail(itemid);
        }
        else if (itemType == 16||itemType == 11)
        {
            SparkSingleton<NewFunctionManager>.Instance.ActiveNewHero(itemid);
        }
        else if (itemType == 35)
        {
            SparkSingleton<NewFunctionManager>.Instance.ActiveNewPet(itemid);
        }
    }

    int GetPetMaxLev(int itemid)
    {
        return 5;
    }

    int GetTailDays(int itemid)
    {
        return 3;
    }
}
