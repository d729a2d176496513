/*
 * Fills a simple item popup with name, description, icon and a how-to-obtain line, and closes it
 * on the confirm button.
 */
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class ItemInfoMenu : URMenuBase
{
    public UILabel mItemName;
    public UILabel mItemDes;
    public UI2DSprite mItemIcon;
    public GameObject spark;
    public UILabel getWay; 

    public void ShowItem(int itemId)
    {
        bool isequip = false;
        string nameStr = string.Empty;
        // One call returns the sprite and fills the equipment flag and the display name through
        // out parameters; the flag decides whether spark is shown.
        Sprite it = ItemConfig.Instance.GetItemSpriteAndName(itemId.ToString(), out isequip, out nameStr);
        string desStr = ItemConfig.Instance[itemId.ToString()].description;

        mItemName.text = nameStr;
        mItemDes.text = desStr;
        mItemIcon.sprite2D = it;

        if (isequip)
        {
            spark.SetActive(true);
        }
        else
        {
            spark.SetActive(false);
        }

        getWay.text = getItemWay(ItemConfig.Instance.GetItemType(itemId.ToString()));
    }

    /// <summary>
    /// Only Chest and the two hero fragment types have a fixed source text; any other type returns
    /// an empty string.
    /// </summary>
    private string getItemWay(int type)
    {
        string des = string.Empty;
        switch (type)
        {
            case (int)ItemConfig.ItemType.Chest:
                return des = "成长任务奖励,徽章商店兑换";

            case (int)ItemConfig.ItemType.HeroFragment:
            case (int)ItemConfig.ItemType.HeroShieldFragment:
                return des = "赛前购买，锦标赛奖励，徽章抽奖，签到奖励";
        }
        return des;
    }

    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable) return;
        base.OnClick(btn);

        switch (btn.name)
        {
            case "btnConfirm":
                unpopMe();
                break;
        }
    }

    /// <summary>
    /// Shows fixed chest texts without touching the icon or the source line. isequip is fixed to
    /// false, so spark is always hidden here.
    /// </summary>
    public void ShowBoxItem()
    {
        bool isequip = false;
        string nameStr = "宝箱";
        string desStr = "随机获得多个装备";

        mItemName.text = nameStr;
        mItemDes.text = desStr;

        if (isequip)
        {
            spark.SetActive(true);
        }
        else
        {
            spark.SetActive(false);
        }
    }
}
