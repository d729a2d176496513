/*
 * Shows one token shop entry and exchanges tokens for it. ShowItem stores the entry and builds the
 * row through ShowMat, which also wires the buy button to onClickBtn. That handler opens a
 * confirmation menu whose callback is OnClickBtnBuy. OnClickBtnBuy checks the discounted price
 * against the token balance and sends the purchase by entry id. On success it updates user data,
 * shows the rewards, posts a token-used event, reports task progress and refreshes the token count
 * in the shop menu.
 */
using UnityEngine;
using System.Collections;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Collections.Generic;


public class UIShowTokenCostItem : SparkBehaviour {

    /// <summary>
    /// The item id whose owned count is the token balance and whose cost sprite is shown in the
    /// confirmation menu.
    /// </summary>
    const int ITEM_TOKEN_ID = 10004;

    //道具名字+数量
    public UILabel itemName;
    public UILabel itemNumInBg;
    //图片
    public UI2DSprite icon;
    public Transform hasGot;

    //购买按钮
    public Transform btnBuy;
    //标价
    public UILabel cost;
    //特价
    public UILabel discount;


    private TokenItemData tokenData;

    public Transform sprak;

    private OneEquipConfig oneEquipCfg;

    string currentitemName;
    public void ShowItem(TokenItemData data)
    {
        tokenData = data;

        currentitemName = ItemConfig.Instance.GetItemData(data.item).ani;    
        ShowMat(data);
    }

    void ShowMat(TokenItemData data)
    {
        sprak.gameObject.SetActive(false);
        var item = ItemConfig.Instance[data.item.ToString()];
        itemName.text = item.name + "x" + data.quantity.ToString();
        int itemNum = UserDataExt.GetItemNum(UserData.Instance, data.item);
        // The icon opens item info for this item, and the button tweens the icon itself.
        icon.GetComponent<UIShowItemInfo>().itemID = data.item;
        icon.GetComponent<UIButton>().tweenTarget = icon.gameObject;

        icon.sprite2D = null;
        // Clears any earlier icon children before adding the prefab icon, so reusing the row does
        // not stack icons.
        icon.cachedTransform.DestroyAllChildren();
        var go = ItemConfig.Instance.GetItemIconPrefab(data.item.ToString());
        go.setParent(icon.cachedTransform,1f);
        SetBtnBuy(data);
        icon.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
    }

    /// <summary>
    /// Same as ShowMat, except that it does not wire item info or the button tween target.
    /// </summary>
    void ShowPetEvoMat(TokenItemData data)
    {
        sprak.gameObject.SetActive(false);
        var item = ItemConfig.Instance[data.item.ToString()];
        itemName.text = item.name + "x" + data.quantity.ToString();
        int itemNum = UserDataExt.GetItemNum(UserData.Instance,data.item);

        icon.sprite2D = null;
        icon.cachedTransform.DestroyAllChildren();
        var go = ItemConfig.Instance.GetItemIconPrefab(data.item.ToString());
        go.setParent(icon.cachedTransform, 1f);
        SetBtnBuy(data);
        icon.transform.localScale = new Vector3(0.8f,0.8f,0.8f);

    }
    void SetBtnBuy(TokenItemData data)
    {
        hasGot.gameObject.SetActive(false);
        btnBuy.gameObject.SetActive(true);
        // The label always shows the full price; the discount is applied only in the balance check
        // in OnClickBtnBuy.
        if (data.discount == 100)
        {
            cost.text = data.price.ToString();
        }
        else
        {
            cost.text = data.price.ToString();
        }
        // Adds onClickBtn to the button's onClick list on every call.
        EventDelegate.Add(btnBuy.GetComponent<UIButton>().onClick, onClickBtn);
    }

    /// <summary>
    /// Counts as unlocked if the core item is in the bag, or if the prop that PropEvo maps to that
    /// core item exists and is unlocked.
    /// </summary>
    bool IsEvoPropUnlock(int itemId)
    {
        //如果背包中有核心道具，则该时装已经解锁
        if (UserDataExt.GetItemNum(UserData.Instance,itemId) > 0)
        {
            return true;
        }

        int propCfgId = PropEvo.Instance.GetPropIdByCoreItem(itemId);
        PropData prop = UserDataExt.GetPropData(UserData.Instance,propCfgId);
        if (prop != null && prop.unlocked)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Follows the evolution chain through next until the user owns a pet with that config id or no
    /// evolution data remains. It then returns that pet's unlocked flag, or false if none was
    /// found.
    /// </summary>
    bool IsEvoPetUnlock(int cfgId)
    {
        PetData oldPet = UserDataExt.GetPetDataByCfgId(UserData.Instance, cfgId);
        while (oldPet == null)
        {
            OnePetEvoData evoInfo = PetEvo.Instance.GetOnePetEvoData(cfgId);
            if (evoInfo == null)
            {
                break;
            }
            cfgId = evoInfo.next;
            oldPet = UserDataExt.GetPetDataByCfgId(UserData.Instance, cfgId);
        }

        if (oldPet != null)
    	{
	    	return oldPet.unlocked;
    	}
        return false;
    }

    void onClickBtn()
    {
        DiamondBuyCoinBar menu = SparkSingleton<UIManager>.Instance.popMenu<DiamondBuyCoinBar>("ConversionMenu");
        string itemName = string.Empty;
        bool isSprite = false;
        Sprite icon = ItemConfig.Instance.GetItemSpriteAndName(tokenData.item.ToString(), out isSprite, out itemName);
        // itemName comes from GetItemSpriteAndName and is used to build the confirmation question.
        string info = "是否兑换" + itemName +"?";
        // The menu gets the token cost sprite, the item id, the quantity and the full price.
        menu.DisInfo(ItemConfig.Instance.GetCostSprite(ITEM_TOKEN_ID.ToString()),tokenData.item,tokenData.quantity, tokenData.price, info,0,0);    
        menu.callback = OnClickBtnBuy;
    }

    /// <summary>
    /// 兑换牌子的购买按钮
    /// </summary>
    public void OnClickBtnBuy(bool state, string itemId)
    {
        // A false state sends nothing.
        if (!state)
        {
            return;
        }


        // Multiplies before dividing, so integer division truncates only once: price 300 with
        // discount 80 needs 240 tokens, and price 5 with discount 50 needs 2.
        if (tokenData.price * tokenData.discount / 100 > UserDataExt.GetItemNum(UserData.Instance, ITEM_TOKEN_ID))
        {
            SparkSingleton<UIManager>.Instance.PopCommonMenu("徽章不足");
            return;
        }
        StartCoroutine(SparkSingleton<URRestClient>.Instance.doTokenPurchase(tokenData.id, (result) =>
        {
            if (result.Success)
            {
                //更新玩家数据
                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);

                // The rewards shown come from the server result, not from the local entry.
                StartCoroutine(showRewards(result.Rewards));

                //发送一个事件，用来更新记录牌子条数
                SparkNotificationExtension.PostEvent(this,TokenShopMenuLogic.EVENT_USE_TOKEN,TokenShopMenuLogic.EVENT_USE_TOKEN,null);

                //每日，成长任务
                SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus();
                SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();

                //重新更新徽章数量
                SparkSingleton<UIManager>.Instance.getMenu<TokenShopMenuLogic>().UpdateUITokenNum();

            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
            }
        }));
    }

    private System.Collections.IEnumerator showRewards(List<BagItem> rewards)
    {
        //排除数量为零的道具
        var all = rewards.FindAll(s => s.quantity > 0);

        // toSelectLevel is cleared before setTrophies, and the coroutine then waits on the menu
        // through EventWaiter.
        TrophiesMenuLogic trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu");
        trophicsMenu.toSelectLevel = false;
        
        trophicsMenu.setTrophies(all);


        
        yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));
    }
}
