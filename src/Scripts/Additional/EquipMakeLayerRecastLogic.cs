/*
 * Drives the recast page for one equipment's bonus attributes. Init shows the name and enchant,
 * sets the upgrade button from evoCount, copies the item into _tempEquip and starts UpdateAttrs.
 * That coroutine clears old rows, waits a frame, fills Grid with basic attribute rows and lays out
 * one row per filled bonus slot. Each bonus row has a slider for its enchant level out of 10 and a
 * select button named by its index. BtnSelectClicked keeps the chosen index in _recastType,
 * reports it through ItemSelectChanged and resets the button state; an upgrade click passes that
 * index to BtnUpgradeClicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using Spark;

/// <summary>
/// 装备制造界面重铸页面逻辑
/// </summary>
public class EquipMakeLayerRecastLogic : MonoBehaviour
{
    // 装备属性的容器
    public UIGrid Grid;
    /// <summary>
    /// Second container whose children are destroyed along with Grid's on each refresh.
    /// </summary>
    public UIGrid Grid2;
    // 装备名称
    public UILabel TxtEquipName;
    // 装备的强化
    public UILabel TxtEquipEnchant;
    // 装备属性的预置
    public Transform BasicAttr;
    // 装备额外属性的预置
    public Transform BonusAttr;
    // 无任何额外属性时，显示的提示
    public Transform ExtraAttrTip;
    // 说明按钮
    public BoxCollider BtnRule;
    // 升级按钮
    public BoxCollider BtnUpgrade;

    // 升级按钮的事件
    public System.Action<int> BtnUpgradeClicked;
    // 属性的选择改变时触发
    public System.Action<int> ItemSelectChanged;

    /// <summary>
    /// Selected bonus slot, 0 or 1; it is -1 until a selection is made.
    /// </summary>
    private int _recastType = -1;
    private EquipData _equipData;
    private EquipData _tempEquip;               // 传入equipData不变，刷新时，tempEquip变化，产生变化后的BasicAttr
    private OneEquipConfig _oneEquipConfig;
    private List<GameObject> _bonusAttrs = new List<GameObject>();         // 装备额外属性
    /// <summary>
    /// Highlight objects, one per bonus row, in row order.
    /// </summary>
    private List<GameObject> _imgSelect = new List<GameObject>();                  // 选择按钮的上标志
    /// <summary>
    /// Select buttons in row order; an index here matches the button's name and the value of
    /// _recastType.
    /// </summary>
    private List<GameObject> _btnSelects = new List<GameObject>();                  // 选择按钮
    private List<ItemData> _selectedMaterials;                 // 当前选择的材料
    private int _initEnchant;
    private int _maxEnchant;

    private void Start()
    {
        // Both buttons share BtnClicked, which tells them apart by GameObject name.
        UIEventListener.Get(BtnRule.gameObject).onClick += BtnClicked;
        UIEventListener.Get(BtnUpgrade.gameObject).onClick += BtnClicked;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="equipData">装备数据</param>
    public void Init(EquipData equipData, int attrIndex = 0)
    {
        _equipData = equipData;
        // Reset so the selection made at the end of UpdateAttrs is not skipped by
        // BtnSelectClicked's same-index check.
        _recastType = -1;
        _oneEquipConfig = EquipConfig.Instance.get(equipData.equip);
        var quality = _oneEquipConfig.quality;
        int currentEnchant = EquipConfig.Instance.GetEquipCurrentEnchant(equipData, equipData.enchant);
        TxtEquipName.text = EquipConfig.Instance.SetEquipNameColor(_oneEquipConfig.name, quality);
        if (currentEnchant > 0)
        {
            TxtEquipEnchant.text = EquipConfig.Instance.SetEquipNameColor("+" + currentEnchant, quality);
            TxtEquipEnchant.transform.localPosition = TxtEquipName.transform.localPosition + new Vector3(TxtEquipName.width + 10, 0, 0);
        }
        else
        {
            TxtEquipEnchant.text = string.Empty;
        }
        
        // An evoCount of 0 blocks recasting outright; once a row is chosen, BtnSelectClicked
        // applies the same rule plus the per-slot cap.
        if (equipData.evoCount == 0)
        {
            BtnUpgrade.gameObject.BeGray(false);
            BtnUpgrade.transform.GetChild(0).GetComponent<UILabel>().text = "无法重铸";
        }
        else
        {
            BtnUpgrade.gameObject.BeColours();
            BtnUpgrade.transform.GetChild(0).GetComponent<UILabel>().text = "属性升级";
        }

        // Field-by-field copy; fields not listed here (id, hero, locked) keep their defaults.
        _tempEquip = new EquipData
        {
            equip = equipData.equip,
            enchant = equipData.enchant,
            exp = equipData.exp,
            attr1 = equipData.attr1,
            attr2 = equipData.attr2,
            enchantAttr1 = equipData.enchantAttr1,
            enchantAttr2 = equipData.enchantAttr2,
            evoCount = equipData.evoCount
        };
        
        // attrIndex picks the row selected at first and must be smaller than the number of bonus
        // rows whenever any exist.
        StartCoroutine(UpdateAttrs(attrIndex));
    }

    /// <summary>
    /// 更新基础属性/已强化的属性
    /// </summary>
    private IEnumerator UpdateAttrs(int recastType = 0)
    {
        var childList = Grid.GetChildList();

        foreach (var item in childList)
        {
            Grid.RemoveChild(item);
            Destroy(item.gameObject);
        }

        var childList2 = Grid2.GetChildList();
        foreach (var item in childList2)
        {
            Grid.RemoveChild(item);
            Destroy(item.gameObject);
        }

        // Destroy is deferred to the end of the frame, so rebuilding waits one frame.
        yield return null;

        // 基础属性
        List<int> oneBasicAttrs = new List<int>(_oneEquipConfig.attrs);

        List<BuffData> oneBasicBuffData = new List<BuffData>();

        for (int i = 0; i < oneBasicAttrs.Count; i++)
        {
            GameObject go = BasicAttr.gameObject.Clone();
            go.SetActive(true);
            float tempBuffValue = EquipConfig.Instance.GetBuffValue(_equipData, oneBasicAttrs[i]);
            string originTip = string.Empty;
            go.transform.GetChild(0).GetComponent<UILabel>().text = EquipConfig.Instance.GetBuffDesc(_equipData, oneBasicAttrs[i], out originTip, tempBuffValue);

            // An upgraded value is shown in child 2 only when _tempEquip has a higher enchant and
            // the value grows in magnitude.
            if (_tempEquip.enchant > _equipData.enchant)
            {
                float tempBuffValue2 = EquipConfig.Instance.GetBuffValue(_tempEquip, oneBasicAttrs[i]);
                if (Mathf.Abs(tempBuffValue2) > Mathf.Abs(tempBuffValue))
                {
                    go.transform.GetChild(2).gameObject.SetActive(true);
                    go.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = EquipConfig.Instance.GetBuffValueText(tempBuffValue2);
                }
            }
            Grid.AddChild(go.transform);
            // Scale is reset to one after the row is added to the grid.
            go.transform.localScale = Vector3.one;
        }

        // 额外属性
        foreach (GameObject go in _bonusAttrs)
        {
            Destroy(go.gameObject);
        }
        _bonusAttrs.Clear();
        _imgSelect.Clear();
        _btnSelects.Clear();

        float maxHeight = 0;
        List<int> tempBonusAttrs = new List<int>();
        List<int> bonusEnchantAttr = new List<int>();
        // Only non-zero slots get rows, so there may be 0, 1 or 2 of them; enchant levels are
        // collected in the same order.
        if (_equipData != null && _equipData.attr1 > 0)
        {
            tempBonusAttrs.Add(_equipData.attr1);
            bonusEnchantAttr.Add(_equipData.enchantAttr1);
        }
        if (_equipData != null && _equipData.attr2 > 0)
        {
            tempBonusAttrs.Add(_equipData.attr2);
            bonusEnchantAttr.Add(_equipData.enchantAttr2);
        }

        for (int i = 0; i < tempBonusAttrs.Count; i++)
        {
            GameObject go = BonusAttr.gameObject.Clone();
            go.name = tempBonusAttrs[i].ToString();
            go.SetActive(true);
            go.setParent(BonusAttr.transform.parent);
            bool isHide = EquipConfig.Instance.IsLimitBuffActive(tempBonusAttrs[i], _equipData);
            // 1 for the first slot's attribute, else 2, for the description builder.
            int attrType = (tempBonusAttrs[i] == _equipData.attr1 ? 1 : 2);
            UILabel tempLabel = go.transform.GetChild(1).GetComponent<UILabel>();
            tempLabel.text = EquipConfig.Instance.GetLimitEqBuffDes(tempBonusAttrs[i], _oneEquipConfig, _equipData, isHide, attrType);
            UISlider slider = go.transform.GetChild(0).GetComponent<UISlider>();
            // Slider sits under the label at y = 35 - height - 4; for example, a label height of
            // 40 gives -9.
            slider.transform.localPosition = new Vector3(slider.transform.localPosition.x, 35 - tempLabel.height - 4);
            if (i == 0)
            {
                // Spacing for all rows uses the first row's label height.
                maxHeight = tempLabel.height;
            }
            BuffProperty buffProperty = BuffPropertyConfig.Instance.get(tempBonusAttrs[i]);
            // The level maps to fill on a 10-step scale: 4 gives 0.4 and 10 fills it; 10 is also
            // the cap checked in BtnSelectClicked.
            slider.value = bonusEnchantAttr[i] / 10.0f;
            var btn = slider.transform.GetChild(1).GetComponent<BoxCollider>();
            // The index is stored as the name, and BtnSelectClicked parses it back.
            btn.gameObject.name = i.ToString();
            UIEventListener.Get(btn.gameObject).onClick = (GameObject oriBtn) =>
            {
                BtnSelectClicked(btn.gameObject);
            };
            _btnSelects.Add(btn.gameObject);
            var imgSelect = btn.transform.GetChild(0);
            _imgSelect.Add(imgSelect.gameObject);

            // Rows step down by 60 + maxHeight - 18; for example, a first label height of 24
            // places row 1 at y -66.
            go.transform.localPosition = new Vector3(go.transform.localPosition.x, -(60 + maxHeight - 18) * i, 0); ;
            _bonusAttrs.Add(go);
        }

        Grid.repositionNow = true;

        // With rows, the requested row is selected, which also sets the button state; without
        // rows, the button is grayed and the tip is shown.
        if (_btnSelects.Count > 0)
        {
            BtnSelectClicked(_btnSelects[recastType]);
            ExtraAttrTip.gameObject.SetActive(false);
        }
        else
        {
            BtnUpgrade.gameObject.BeGray(false);
            ExtraAttrTip.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 计算本次强化后,总共拥有的经验值
    /// </summary>
    /// <returns></returns>
    int GetTotalExp()
    {
        // Sums count times per-item experience and returns 0 when nothing is selected. Example: 3
        // of an item worth 50 each give 150. An item id missing from ExpMaterialDic makes the
        // dictionary throw KeyNotFoundException.
        int expV = 0;
        if (_selectedMaterials == null || _selectedMaterials.Count == 0)
            return expV;
        foreach (ItemData id in _selectedMaterials)
        {
            expV += id.count * EquipUpConfig.ExpMaterialDic[id.itemId];
        }
        return expV;
    }

    /// <summary>
    /// 摁钮事件
    /// </summary>
    private void BtnClicked(GameObject btn)
    {
        // "btnRule" has no action here; "btnUpgrade" reports the current slot, which stays -1 when
        // no bonus row exists.
        switch (btn.name)
        {
            case "btnRule":
                break;
            case "btnUpgrade":
                if (BtnUpgradeClicked != null)
                {
                    BtnUpgradeClicked(_recastType);
                }
                break;
        }
    }

    /// <summary>
    /// 某个额外属性被选中
    /// </summary>
    private void BtnSelectClicked(GameObject btn)
    {
        int buffIndex = System.Convert.ToInt32(btn.name);
        // Reselecting the same slot does nothing, and no event is raised.
        if (_recastType == buffIndex)
            return;

        _recastType = buffIndex;

        if (ItemSelectChanged != null)
        {
            ItemSelectChanged(buffIndex);
        }

        // && binds tighter than ||, so the button is grayed when evoCount is 0 or when the chosen
        // slot's enchant has reached 10.
        if (_equipData.evoCount == 0 || buffIndex == 0 && _equipData.enchantAttr1 >= 10 || buffIndex == 1 && _equipData.enchantAttr2 >= 10)
        {
            BtnUpgrade.gameObject.BeGray(false);
            BtnUpgrade.transform.GetChild(0).GetComponent<UILabel>().text = "无法重铸";
        }
        else
        {
            BtnUpgrade.gameObject.BeColours();
            BtnUpgrade.transform.GetChild(0).GetComponent<UILabel>().text = "属性升级";
        }

        // Only the chosen row's highlight stays on.
        for (int i = 0; i < _imgSelect.Count; i++)
        {
            if (i == buffIndex)
            {
                _imgSelect[i].SetActive(true);
            }
            else
            {
                _imgSelect[i].SetActive(false);
            }
        }

    }
}
