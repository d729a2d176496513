/*
 * BuffItemData describes one purchasable buff item, and UIShowBuffItem renders it as a selectable
 * card whose clicks are forwarded to the owner together with the card's toggle. ShowItem replaces
 * the icon with a fresh prefab, sets the cost, description and gold or silver border, and flashes
 * the refresh effect for half a second. EnableToggle and EnableEffect let the owner lock the card
 * or highlight it.
 */
using System;
using UnityEngine;
using RalbeTia.GameConfig;

public class BuffItemData
{
    public int itemId;
    public int rewardToken;
    public Sprite icon;
    public int cost;
    public string des;
    public bool isDiamond = false;
    public int numInPack = 0;
}

public class UIShowBuffItem : SparkBehaviour
{


    public UI2DSprite mItemIcon;
    public UILabel mCost;
    public UILabel mDes;
    public UILabel mNumInPack;

    public GameObject mTypeDiamond;
    public GameObject mTypeGold;

    public GameObject mGoldBorder;
    public GameObject mSilverBorder;
    public UIToggle toggle;
    public Animator anim;
    public GameObject mask;
    public GameObject mEffect;

    public GameObject reFreshEffect;

    BuffItemData itemData;
    Action<BuffItemData, UIToggle> OnToggleValueChanged;


    /// <summary>
    /// Valid only after ShowItem has stored the data.
    /// </summary>
    public int ItemId
    {
        get { return itemData.itemId; }
    }

    public void ShowItem(BuffItemData data, Action<BuffItemData, UIToggle> onToggleValueChanged)
    {
        reFreshEffect.SetActive(false);
        itemData = data;
        mItemIcon.sprite2D = null;
        // Old icon children are cleared so that repeated ShowItem calls do not stack prefabs.
        mItemIcon.cachedTransform.DestroyAllChildren();
        var iconPrefab = ItemConfig.Instance.GetItemIconPrefab("" + data.itemId);
        iconPrefab.setParent(mItemIcon.cachedTransform);
        iconPrefab.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        mCost.text = "" + data.cost;
        mDes.text = data.des;

        if (data.isDiamond)
        {
            mGoldBorder.SetActive(true);
            mSilverBorder.SetActive(false);
        }
        else
        {
            mGoldBorder.SetActive(false);
            mSilverBorder.SetActive(true);
        }

        mask.SetActive(false);

        UIEventListener.Get(this.cachedGameObject).onClick = ItemClick;

        this.OnToggleValueChanged = onToggleValueChanged;
        reFreshEffect.SetActive(true);

        // Invoke finds the method by name, so renaming hideRefreshEffect silently breaks this
        // call.
        Invoke("hideRefreshEffect", 0.5f);
    }

    private void hideRefreshEffect()
    {
        reFreshEffect.SetActive(false);
    }

    public void EnableToggle(bool enable)
    {
        // The mask covers a locked card, and disabling the collider stops the card from receiving
        // clicks.
        mask.SetActive(!enable);
        GetComponent<BoxCollider>().enabled = enable;
    }

    public void EnableEffect(bool enable)
    {
        mEffect.SetActive(enable);
    }

    void ItemClick(GameObject obj)
    {
        if (OnToggleValueChanged != null)
        {
            OnToggleValueChanged(itemData, toggle);
        }
    }

    public void FadeOut()
    {
        reFreshEffect.SetActive(false);
    }

    public void FadeIn()
    {
        reFreshEffect.SetActive(true);
    }
}
