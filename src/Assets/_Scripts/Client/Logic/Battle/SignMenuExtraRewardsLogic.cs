/*
 * A popup listing the extra items of one sign-in bonus box. Init clones the hidden row template
 * for each item ID in that box's config and fills in its name, count and icon. onStart hides the
 * template so only the clones show, and the confirm button closes the popup.
 */
using UnityEngine;
using RalbeTia.GameConfig;

public class SignMenuExtraRewardsLogic : URMenuBase
{
    public GameObject ItemPref;
    public UIGrid Grid;

    public override void onStart ()
    {
        base.onStart();
        ItemPref.SetActive(false);
    }

    public void Init(int boxIndex)
    {
        var reward = DailySignConfig.Instance.extraReward[boxIndex];

        for (var i = 0; i < reward.extraItem.Count; i++)
        {
            var itemID = reward.extraItem[i];
            var itemData = ItemConfig.Instance.GetItemData(itemID);
            var newItem = ItemPref.Clone();
            newItem.SetActive(true);
            var txtName = newItem.transform.FindChild("txtName").GetComponent<UILabel>();
            var txtCount = newItem.transform.FindChild("txtCount").GetComponent<UILabel>();
            txtName.text = itemData.name;
            // For these item types the quantity is a number of days, so it is appended to the name
            // and the count label is left empty.
            if (itemData.type == ITEMSTYPES.VIP_CARD || itemData.type == ITEMSTYPES.POWERUP_VIP_CARD || itemData.type == ITEMSTYPES.Energy_Plates || itemData.type == ITEMSTYPES.DungeonVIP_CARD || itemData.type == ITEMSTYPES.Plates)
            {
                txtName.text += "（" + reward.extraQuantity[i] + "天）";
                txtCount.text = string.Empty;
            }
            else
            {
                txtCount.text = reward.extraQuantity[i].ToString();
            }
            var iconPref = ItemConfig.Instance.GetItemIconPrefab(itemID.ToString());
            iconPref.setParent(newItem.transform.FindChild("icon"));
            newItem.setParent(Grid.transform);
        }
        // The grid lays out the new rows once all of them are parented.
        Grid.repositionNow = true;
    }

    public override void OnClick (GameObject btn)
    {
        base.OnClick (btn);
        switch(btn.name)
        {
            case "btnConfirm":
                unpopMe();
                break;
        }
    }
}
