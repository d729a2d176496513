/*
 * Shows a list of reward items with a take button. setValue clones the ItemPrefarb child once per
 * BagItem into itemGrid, and grays the take button when canTake is false. Clicking take calls
 * callBackTakeReward and then closes the menu; cancel just closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class CommonTakeRewardLoigc : URMenuBase {

  private GameObject rewardPrefarb;

  public Action callBackTakeReward;

  public UIButton takeRewardBtn;

  public UIGrid itemGrid;


  private int mapIndex;

  public override void onStart() {
    // Adds the SetPanel prefab loaded from Resources as a child before the base start logic runs.
    GameObject item = SparkExtensions.Clone(Resources.Load<GameObject>("Client/UI720/SetPanel"));
    item.setParent(transform);
    base.onStart();
  }

  public override void OnClick(GameObject btn) {

    base.OnClick(btn);
    switch (btn.name) {
      case "takeReward":
        if (callBackTakeReward != null)
          callBackTakeReward();
        unpopMe();
        break;
      case "cancel":
        unpopMe();
        break;
    }
  }

  public void setValue(List<BagItem> _bagItem, bool canTake) {
    rewardPrefarb = cachedGameObject.FindChild("ItemPrefarb");
    foreach (BagItem item in _bagItem) {
      GameObject itemObj = SparkExtensions.Clone(rewardPrefarb);
      itemObj.setParent(itemGrid.transform);
      // The label named quality shows the item count.
      itemObj.FindChild("quality").GetComponent<UILabel>().text = item.quantity.ToString();

      GameObject im = itemObj.FindChild("img");
      GameObject itemIcon = ItemConfig.Instance.GetItemIconPrefab(item.id.ToString());
      bool isCore = ItemConfig.Instance.determinIsCoreItem(item.id.ToString());
      itemIcon.setParent(im.transform);
      // The spark child is shown only for items that ItemConfig marks as core.
      itemObj.FindDescendant("spark").gameObject.SetActive(isCore);

      itemObj.GetComponent<UIShowItemInfo>().itemID = item.id;
      itemObj.GetComponent<UIButton>().tweenTarget = itemObj;
    }
    itemGrid.repositionNow = true;
    if (!canTake) {
      takeRewardBtn.gameObject.BeGray();
    }

  }


}
