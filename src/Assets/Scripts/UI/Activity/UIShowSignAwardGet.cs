/*
 * Fills a reward slot with an item's icon, name and amount, then shows a "new" marker for items
 * that are not yet in the shown-items list. ShowItem calls ShowRewardItem and then ShowNewTag. The
 * amount and name labels and the marker are optional, and their steps are skipped when they are
 * unset.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.GameConfig;

public class UIShowSignAwardGet : SparkBehaviour
{
    public UI2DSprite itemIcon;
    public UILabel rewardNum;
    public UILabel itemName;

    public GameObject NewTag;

    public void ShowItem(int itemid, int num)
    {
        ShowRewardItem(itemid, num);       

        ShowNewTag(itemid);
    }

    public void ShowRewardItem(int itemid, int num)
    {
        bool isCompose = false;
        string itemName = string.Empty;
        // The item name comes back through the out parameter. This local shadows the label field,
        // which is why the label is written as this.itemName below.
        Sprite itemSprite = ItemConfig.Instance.GetItemSpriteAndName(itemid.ToString(), out isCompose, out itemName);
        itemIcon.sprite2D = itemSprite;
        // Passes the id on to an attached UIShowItemInfo when there is one.
        if (itemIcon.GetComponent<UIShowItemInfo>() != null)
        {
            itemIcon.GetComponent<UIShowItemInfo>().itemID = itemid;
        }
        if (rewardNum != null)
        {
            var itemType = ItemConfig.Instance.GetItemType(itemid.ToString());
            if (itemType == 35)
            {
                rewardNum.text = "LV.1/" + GetPetMaxLev(itemid).ToString() ;
            }
            else if (itemType == 18 || itemType == 17)
            {
                rewardNum.text = "时限为(" + GetTailDays(itemid).ToString() + ")天";
            }
            else
            {
                rewardNum.text = num.ToString();
            }
            rewardNum.text = num.ToString();
        }
        if (this.itemName != null)
        {
            this.itemName.text = itemName;
        }
    }


    private void ShowNewTag(int itemid)
    {
        if (NewTag == null)
        {
            return;
        }
        // The marker is hidden once the id is in NewItemConfig's shown items, and shown otherwise.
        List<int> itemids = NewItemConfig.Instance.GetShowedItems();
        if (itemids.Contains(itemid))
        {
            NewTag.SetActive(false);
        }
        else 
        {
            NewTag.SetActive(true);
        }
    }

    private void CheckNewProp(int itemid)
    {
        int itemType = ItemConfig.Instance.GetItemType(itemid.ToString());

        if (itemType == 18 || itemType == 17)
        {
            NewFunctionManager.Instance.ActiveNewTail(itemid);
        }
        else if (itemType == 16 || itemType == 11)
        {
            NewFunctionManager.Instance.ActiveNewHero(itemid);
        }
        else if (itemType == 35)
        {
            NewFunctionManager.Instance.ActiveNewPet(itemid);
        }
    }

    private int GetPetMaxLev(int itemid)
    {
        return 3 ;
    }

    private int GetTailDays(int itemid)
    {
        return 3 ; 
    }    
}
