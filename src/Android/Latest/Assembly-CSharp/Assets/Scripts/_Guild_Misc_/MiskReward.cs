/*
 * Lists reward items in a grid. setRewardList clones one cell per BagItem, with its icon and name
 * taken from ItemConfig, then repositions the grid once; any click closes the board.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiskRewardListBoard : URMenuBase
{
    public GameObject rewardPrefarb;
    public UIGrid uiGrid;


    public override void OnClick(GameObject btn)
    {
        unpopMe();
    }

    public void setRewardList(List<RalbeTia.Models.BagItem> riftLoodId)
    {
        for(int i  =0;i< riftLoodId.Count;i++)
        {
            GameObject rewardclone = rewardPrefarb.Clone();
            GameObject img = rewardclone.FindChild("img");
            GameObject nam = rewardclone.FindChild("name");

            bool finish = false;
            string strFinish = string.Empty;
            // The name comes back through the out parameter strFinish.
            img.GetComponent<UI2DSprite>().sprite2D = RalbeTia.GameConfig.ItemConfig.Instance.GetItemSpriteAndName(riftLoodId[i].id.ToString(), out finish, out strFinish);
            nam.GetComponent<UILabel>().text = strFinish;
            rewardclone.setParent(uiGrid.transform);
        }
        uiGrid.repositionNow = true;
    }
}
