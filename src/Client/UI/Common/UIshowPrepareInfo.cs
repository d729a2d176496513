/*
 * A selectable item tile: setValue draws the item, and SelectBuff toggles its selection and
 * reports each change through callBackUpdateSelect.
 */
using System;
using RalbeTia.GameConfig;
using UnityEngine;

public class UIshowPrepareInfo : SparkBehaviour
{
    public UI2DSprite itemIcon;
    public UILabel itemDes;
    public UILabel itemCount;

    public GameObject hasSelect;

    /// <summary>
    /// Receives the sprite, the item id, the new selected state and this tile. On deselect the
    /// sprite passed is null.
    /// </summary>
    public Action<Sprite, int, bool,UIshowPrepareInfo> callBackUpdateSelect;
    private Sprite currentSprite;
    public int currentItemId;
    public GameObject mask;
    private bool isSelected = false;

    public void setValue(int _itemId,
                         Sprite _itemIcon,
                         string _itemDes,
                         int _itemCount)
    {
        currentSprite = _itemIcon;
        currentItemId = _itemId;
        itemIcon.sprite2D = null;
        this.itemIcon.cachedTransform.DestroyAllChildren();
        var icon = ItemConfig.Instance.GetItemIconPrefab(_itemId.ToString());
        icon.setParent(itemIcon.cachedTransform);
        // The icon prefab replaces any earlier one and is shown at 0.6 scale.
        icon.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        itemDes.text = _itemDes;
        itemCount.text = _itemCount.ToString();
    }

    // 设置灰色遮罩
    public void EnableMask(bool enable)
    {
        mask.SetActive(enable);
    }

    public void EnableClick(bool enable)
    {
        GetComponent<UIButton>().enabled = enable;
    }

    /// <summary>
    /// Sets the selected state and marker without calling callBackUpdateSelect, unlike SelectBuff.
    /// </summary>
    public void EnableSelect(bool enable)
    {
        isSelected = enable;
        hasSelect.SetActive(enable);
    }

    /// <summary>
    /// The callback runs before isSelected flips, so during the call the tile still reports its old
    /// state.
    /// </summary>
    public void SelectBuff()
    {
        if (isSelected)
        {
            if (callBackUpdateSelect != null)
                callBackUpdateSelect(null,currentItemId,false,this);
            isSelected = false;
            hasSelect.SetActive(false);
        }
        else
        {
            if (callBackUpdateSelect != null)
                callBackUpdateSelect(currentSprite, currentItemId, true,this);
            isSelected = true;
            hasSelect.SetActive(true);
        }
    }
}
