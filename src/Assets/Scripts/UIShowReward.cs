/*
 * Renders one reward slot from an item id: ItemConfig supplies the item data and an icon prefab
 * that replaces whatever was under itemSprite, and the labels show the count and the name.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class UIShowRewardItem : SparkBehaviour
{
    public UI2DSprite itemSprite;
    public UI2DSprite itemIcon;
    public Transform spark;
    public UILabel rewardNum;
    public UILabel itemName;

    public void ShowRewardItem(int itemid, int num)
    {
        OneItem item = ItemConfig.Instance.GetItemData(itemid);
        // Items of type 6 light the spark highlight and every other type hides it, so a reused
        // slot does not keep an earlier highlight.
        bool isSkill = (item.type == 6) ? true : false;

        if (isSkill && spark != null)
        {
            spark.gameObject.SetActive(true);
        }
        else if(spark != null)
        {
            spark.gameObject.SetActive(false);
        }
        // Clearing the sprite and destroying the old children first leaves only the newly spawned
        // icon in the slot.
        itemSprite.sprite2D = null;
        itemSprite.cachedTransform.DestroyAllChildren();

        GameObject icon =ItemConfig.Instance.GetItemIconPrefab(itemid.ToString());
        icon.setParent(itemSprite.transform, 1f);
        icon.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

        if (itemIcon.GetComponent<UIShowItemInfo>() != null)
        {
            itemIcon.GetComponent<UIShowItemInfo>().itemID = itemid;
        }
        if (rewardNum != null)
        {
            rewardNum.text = num.ToString();
        }
        if(itemName!= null)
        {
            itemName.text = item.name;
        }

    }

    public void ShowHeroRewardItem(int heroId, int num)
    {
    }

    public void ShowPetRewardItem(int petId, int num)
    {
    }

    /// <summary>
    /// Same icon setup as ShowRewardItem, but the count shows as num/baseNum, e.g. 3 and 10 give
    /// "3/10"; spark and rewardNum are used here without null checks, so both must be assigned.
    /// </summary>
    public void ShowRewardItemByBase(int itemid, int num, int baseNum)
    {
        OneItem item = ItemConfig.Instance.GetItemData(itemid);
        bool isSkill = (item.type == 6) ? true : false;

        if (isSkill)
        {
            spark.gameObject.SetActive(true);
        }
        else
        {
            spark.gameObject.SetActive(false);
        }

        itemSprite.sprite2D = null;
        itemSprite.cachedTransform.DestroyAllChildren();
        GameObject icon = ItemConfig.Instance.GetItemIconPrefab(itemid.ToString());
        icon.setParent(itemSprite.cachedTransform, 1f);
        icon.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

        rewardNum.text = num.ToString() + "/" + baseNum.ToString();
    }
}
