/*
 * Previews what decomposing the selected equipment gives back. For each piece, Init totals the exp
 * spent on enchant levels and turns it into several entries: item 10000, one item from _guarantee
 * picked by quality, exp materials, and evolution materials. AddItem merges these entries by id,
 * and Init then clones one grid cell per merged item. Confirming closes the menu and then calls
 * BtnConfirmClicked.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Manager;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using RalbeTia.Responses;

public class DecomposeResultMenuLogic : URMenuBase
{

    public UIGrid Grid;
    public UI2DSprite ItemPref;

    public Action BtnConfirmClicked;

    private List<EquipData> _equipData;
    private List<BagItem> _bagItems;
    private List<int> _evoEnchant = new List<int> { 6, 12, 23 };
    /// <summary>
    /// Indexed by the equipment's quality, so quality must be 0 to 3.
    /// </summary>
    private List<int> _guarantee = new List<int> { 10012, 10016, 10017, 10018 };


    public void Init(List<EquipData> selectedItems)
    {
        this._equipData = selectedItems;
        this._bagItems = new List<BagItem>();

        for (int i = 0; i < selectedItems.Count; i++)
        {
            #region 炼化消耗物品展示

            EquipData item = selectedItems[i];
            if (item == null)
            {
                continue;
            }
            OneEquipConfig _oneEquipData = EquipConfig.Instance.get((int)item.equip);

            byte enchant = item.enchant;
            int initEnchant = EquipConfig.Instance.GetInitEnchant((int)item.equip);

            int expSum = (int)item.exp;
            // Adds the exp cost of every enchant level above the initial one. With initEnchant 2
            // and enchant 3, it sums the table entries for levels 5, 4 and 3.
            while (enchant > 0)
            {
                expSum += EquipUpConfig.Instance.Get(_oneEquipData.quality, initEnchant + enchant);
                enchant--;
            }


            // Uses the full exp sum, before the material loop below reduces it.
            AddItem(10000, expSum * 10);
            AddItem(_guarantee[_oneEquipData.quality], 1);

            int[] mats = EquipUpConfig.ExpMaterail.ToArray();
            // Walks the exp materials from the last entry to the first and takes as many of each
            // as the remaining exp covers. With the last priced 100, the first priced 10 and 250
            // exp, that gives two of the last and five of the first. Any remainder that no price
            // fits is dropped.
            for (int idx = mats.Length - 1; idx >= 0; idx--)
            {
                int price = EquipUpConfig.ExpMaterialDic[mats[idx]];

                while (expSum - price >= 0)
                {
                    AddItem(mats[idx], 1);
                    expSum -= price;
                }
            }



            Dictionary<int, int> evos = EquipEvoConfig.Instance.GetTotalEvoMat(item.equip);
            foreach (KeyValuePair<int, int> evo in evos)
            {
                AddItem(evo.Key, evo.Value);
            }

            #endregion
        }

        // Items appear in the order they were first added, one cell each, showing merged
        // quantities.
        foreach (BagItem bagItem in this._bagItems)
        {
            GameObject go = ItemPref.gameObject.Clone();
            go.SetActive(true);

            bool outSourceSpriteName = false;
            Sprite sp = ItemConfig.Instance.GetItemSprite(bagItem.id.ToString(), ref outSourceSpriteName);
            go.FindChild("img").GetComponent<UI2DSprite>().sprite2D = sp;
            go.FindChild("txt").GetComponent<UILabel>().text = bagItem.quantity.ToString();

            this.Grid.AddChild(go.transform);
            go.transform.localScale = Vector3.one;
        }
    }

    private void AddItem(List<int> itemIds, List<int> itemCount)
    {
        // Pairs ids and counts by index, so itemCount needs at least as many entries as itemIds.
        for (int i = 0; i < itemIds.Count; i++)
            AddItem(itemIds[i], itemCount[i]);
    }

    private void AddItem(int itemId, int itemCount)
    {
        // Zero counts are ignored, so no empty cell appears. Other counts add to an existing entry
        // with the same id or start a new one.
        if (itemCount == 0)
            return;
        BagItem orgBagItem = this._bagItems.FirstOrDefault(item => item.id == itemId);
        if (orgBagItem == null)
            this._bagItems.Add(new BagItem
            {
                id = itemId,
                quantity = itemCount
            });
        else
            orgBagItem.quantity += itemCount;
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        switch (btn.name)
        {
            case "btnCancel":
                unpopMe();
                break;
            case "btnConfirm":
                unpopMe();
                if (this.BtnConfirmClicked != null)
                    this.BtnConfirmClicked();
                break;
            default:
                break;
        }
    }
}
