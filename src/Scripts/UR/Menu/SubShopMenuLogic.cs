/*
 * Fills a grid with one cloned row per entry in a shop sub-item list and closes on btnClose.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class SubShopMenuLogic : URMenuBase
{
    public GameObject mSubTailItem;
    public UIGrid mItemGrid;

    public override void onStart()
    {
        base.onStart();
    }


    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch(btn.name)
        {
            case "btnClose":
                this.unpopMe();
                break;
        }
    }

    public void ShowSubItem(List<UIShowSubTailItem.SubTailData> data,System.Action OnTailGot)
    {
        for (int i = 0; i < data.Count; i++)
        {
            // Rows are appended to the grid, and earlier rows are never removed.
            var obj = mSubTailItem.Clone();
            obj.SetActive(true);
            mItemGrid.AddChild(obj.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;     
            UIShowSubTailItem sst = obj.GetComponent<UIShowSubTailItem>();
            sst.ShowItem(data[i],OnTailGot);
        }
        // Asks the grid to lay out the newly added rows.
        mItemGrid.repositionNow = true;
    }
}
