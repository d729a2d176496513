/*
 * Warns before decomposing equipment by listing the high-level pieces in a grid, then reports the
 * player's choice. Decomposing invokes BtnConfirmClicked and closes the menu; cancelling just
 * closes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Manager;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using RalbeTia.Responses;


public class DecomposeHintMenuLogic : URMenuBase
{

    public EquipMenuItemLogic ItemPref;

    public UIGrid Grid;
    public Action callback;
    public Action CancelBreak;

    public Action BtnConfirmClicked;

    private List<EquipData> _equipDataList = new List<EquipData>();

    public void Init(List<EquipData> allEquipData, List<EquipData> hightLevelEquipDataList)
    {
        // The full selection is only stored; the grid shows just the high-level subset.
        this._equipDataList = allEquipData;
        foreach (EquipData equipData in hightLevelEquipDataList)
        {
            EquipMenuItemLogic item = SparkExtensions.Clone(this.ItemPref.gameObject).GetComponent<EquipMenuItemLogic>();
            item.Init(equipData);
            item.gameObject.SetActive(true);
            this.Grid.AddChild(item.transform);
            item.transform.localScale = Vector3.one;
        }
        Grid.repositionNow = true;
    }


    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        switch (btn.name)
        {
            case "btnDecompose":
                WillBreak();
                break;
            case "btnCancel":
                unpopMe();
                break;
            default:
                break;
        }
    }

    private void WillBreak()
    {
        // BtnConfirmClicked is optional; the menu closes whether or not it is set.
        if (this.BtnConfirmClicked != null)
            this.BtnConfirmClicked();

        unpopMe();//关掉窗口


    }

    private IEnumerator breakSccuss(List<BagItem> matList)
    {
        // Shows the returned materials and waits until that bar finishes before closing this menu
        // and calling callback, which must be set by then.
        GetDecomposMatBarLogic gd = SparkSingleton<UIManager>.Instance.popMenu<GetDecomposMatBarLogic>("GetDecomposMatBar", true);
        gd.DisMat(matList);
        yield return StartCoroutine(EventWaiter.Wait(gd));
        unpopMe();//关掉窗口
        callback();//分解后刷新列表重新选择需要分解的装备
    }
}
