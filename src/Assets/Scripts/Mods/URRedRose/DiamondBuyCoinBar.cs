/*
 * Drives a popup that exchanges diamonds for stamina, gold, ranked-match tickets or a configured
 * item. A setup method fills the icons and labels, stores the item key in _itemId and, for the
 * three fixed offers, sets callback to Purchase. OnClick later reads that shared state: it closes
 * on cancel or mask, rejects stamina past the daily limit of 10 or a low diamond balance, and
 * otherwise passes on whether the sure button was pressed. Purchase then sends the request and
 * applies the server's totals to UserData.
 */
using System;
using URP;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class DiamondBuyCoinBar : URMenuBase
{
    public UILabel infoLabel;
    public UILabel costLabel;
    public UILabel getLabel;
    public UI2DSprite itemSprite;
    public UI2DSprite costSprite;
    /// <summary>
    /// Set to Purchase by the simpleToBuy methods. OnClick calls it with true only for the button
    /// named sure, and skips all its checks while it is null.
    /// </summary>
    public Action<bool, string> callback;

    /// <summary>
    /// Key of the current offer: "Stamia", "Gold" or "ticket" from the fixed offers, or a numeric
    /// item id from DisInfo. OnClick and Purchase both branch on it.
    /// </summary>
    string _itemId;

    /// <summary>
    /// Diamond price and amount pairs shown in the labels. The prices are also the balance
    /// thresholds in OnClick, while the amounts reported in Purchase come from the server result.
    /// </summary>
    int BUY_GOLD_COST = 50;
    int BUY_GOLD = 40000;

    int BUY_STAMINA_COST = 20;
    int BUY_STAMINA = 8;

    int BUY_TICKET_COST = 10;
    int BUY_TICKET = 1;

    /// <summary>
    /// Shifts the count to one-based and raises anything below 1 to 1, so -5 becomes 1 and 3
    /// becomes 4. Every case then returns 20, so the price is 20 for any count.
    /// </summary>
    int GetCostDiamond(int dailyCount)
    {
        dailyCount += 1;
        if (dailyCount < 1)
        {
            dailyCount = 1;
        }

        switch(dailyCount)
        {
            case 1:
            {
                return 20;
            }
            case 2:
            {
                return 20;
            }
            case 3:
            case 4:
            case 5:
            case 6:
            {
                return 20;
            }
            case 7:
            case 8:
            case 9:
            case 10:
            {
                return 20;
            }
            default:
            {
                return 20;
            }
        }
    }

    public void simpleToBuyEnergy()
    {
    }

    public void simpleToBuyStamia()
    {
        // Clears the previous sprite and child icons so only the new prefab stays under
        // itemSprite.
        itemSprite.sprite2D = null;
        itemSprite.cachedTransform.DestroyAllChildren();

        // content
        GameObject bonusIcon = ItemConfig.Instance.GetItemIconPrefab("10008");
        bonusIcon.setParent(itemSprite.cachedTransform, 1F);

        costSprite.sprite2D = ItemConfig.Instance.GetCostSprite("10001");
        costSprite.width = 50;
        costSprite.height = 50;

        getLabel.text = BUY_STAMINA+"";
        var sfData = UserData.Instance;

        // Ten exchanges per day is the cap, and OnClick enforces the same limit against dailyHp.
        if (sfData.dailyHp >= 10)
        {
            infoLabel.text = "已达到今日兑换次数上限(10/10)";
        }
        else
        {
            infoLabel.text = "是否兑换体力？今日已兑换（" + sfData.dailyHp + "/10)";
        }
        costLabel.text = BUY_STAMINA_COST + "";

        _itemId = "Stamia";
        callback = Purchase;
    }

    public void simpleToBuyTicket()
    {
        itemSprite.sprite2D = null;
        itemSprite.cachedTransform.DestroyAllChildren();

        // content
        GameObject bonusIcon = ItemConfig.Instance.GetItemIconPrefab("10030");
        bonusIcon.setParent(itemSprite.cachedTransform, 1F);

        costSprite.sprite2D = ItemConfig.Instance.GetCostSprite("10001");
        costSprite.width = 50;
        costSprite.height = 50;

        getLabel.text = BUY_TICKET + "";
        var sfData = UserData.Instance;

        infoLabel.text = "排位赛入场券数量不足。是否兑换？";
        costLabel.text = BUY_TICKET_COST + "";

        _itemId = "ticket";
        callback = Purchase;
    }

    public void simpleToBuyGlod()
    {
        itemSprite.sprite2D = null;
        itemSprite.cachedTransform.DestroyAllChildren();

        // content
        GameObject bonusIcon = ItemConfig.Instance.GetItemIconPrefab("10000");
        bonusIcon.setParent(itemSprite.cachedTransform, 1F);

        costSprite.sprite2D = ItemConfig.Instance.GetCostSprite("10001");
        costSprite.width = 50;
        costSprite.height = 50;

        getLabel.text = BUY_GOLD + "";
        var sfData = UserData.Instance;

        infoLabel.text = "是否兑换胜利币？";
        costLabel.text = BUY_GOLD_COST + "";

        _itemId = "Gold";
        callback = Purchase;
    }

    /// <summary>
    /// Shows an arbitrary item offer with a caller-supplied cost icon, counts and text. Its numeric
    /// _itemId matches none of OnClick's checks, so a click goes straight to callback.
    /// </summary>
    public void DisInfo(Sprite costIcon, int itemId, int itemCount, int costCount, string Des, int width = 0, int height = 0)
    {
        itemSprite.sprite2D = null;
        itemSprite.cachedTransform.DestroyAllChildren();

        // content
        GameObject bonusIcon = ItemConfig.Instance.GetItemIconPrefab(itemId.ToString());
        bonusIcon.setParent(itemSprite.cachedTransform, 1F);

        getLabel.text = itemCount + "";

        infoLabel.text = Des;
        costLabel.text = costCount + "";

        costSprite.sprite2D = costIcon;
        // The cost icon is resized only when width is non-zero and the sprite's current height is
        // non-zero; otherwise it keeps its size.
        if (width != 0 && costSprite.height != 0)
        {
            costSprite.width = width;
            costSprite.height = height;
        }

        _itemId = itemId.ToString();

        // Badge and Card items show no count.
        if (ItemConfig.Instance.GetItemData(itemId).type == ItemType.Badge || ItemConfig.Instance.GetItemData(itemId).type == ItemType.Card)
        {
            getLabel.text = string.Empty;
        }
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        // Cancel and the background mask close the popup without calling callback.
        if (btn.name == "cancel" || btn.name == "Mask")
        {
            // cancel
            unpopMe();
            return;
        }
        else if (callback != null)
        {
            // Stamina is checked against the daily cap before the balance, so a player at 10/10
            // sees the limit message even with too few diamonds.
            if (_itemId == "Stamia" && UserData.Instance.dailyHp >= 10)
            {
                // cancel
                SparkSingleton<UIManager>.Instance.PopFloatingBar("已达到今日兑换次数上限");
                return;
            }
            if (_itemId == "Stamia" && UserData.Instance.diamond < BUY_STAMINA_COST)
            {
                // cancel
                SparkSingleton<UIManager>.Instance.PopFloatingBar("钻石不足");
                return;
            }

            if (_itemId == "Gold" && UserData.Instance.diamond < BUY_GOLD_COST)
            {
                // cancel
                SparkSingleton<UIManager>.Instance.PopFloatingBar("钻石不足");
                return;
            }

            if (_itemId == "ticket" && UserData.Instance.diamond < BUY_TICKET_COST)
            {
                // cancel
                SparkSingleton<UIManager>.Instance.PopFloatingBar("钻石不足");
                return;
            }

            // Any other button name passes false, which Purchase ignores.
            callback(btn.name == "sure", _itemId);
        }
    }

    /// <summary>
    /// Refreshes the stamina text after a purchase has raised dailyHp, using the same wording as
    /// simpleToBuyStamia.
    /// </summary>
    void UpdateStaminaInfo()
    {
        var sfData = UserData.Instance;

        if (sfData.dailyHp >= 10)
        {
            infoLabel.text = "已达到今日兑换次数上限(10/10)";
        }
        else
        {
            infoLabel.text = "是否兑换体力？今日已兑换（" + sfData.dailyHp + "/10)";
        }
        costLabel.text = BUY_STAMINA_COST + "";
    }

    void Purchase(bool state, string itemId)
    {
        if (!state)
            return;

        // The request coroutine is hosted by the UIManager singleton, so disabling this menu's
        // object does not stop it. It sends the stored _itemId, not the itemId argument.
        SparkSingleton<UIManager>.Instance.StartCoroutine(SparkSingleton<URRestClient>.Instance.diamondPurchase(_itemId, (result) =>
        {
            if (result.Success)
            {
                // Old hp and gold are read before processUpperbarItems overwrites them, so the
                // message shows the gain. For example, hp 5 and result.Stamia 13 gives +8.
                var oldStamia = UserData.Instance.hp;
                var oldgold = UserData.Instance.gold;

                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);

                if (_itemId == "Stamia")
                {
                    // dailyHp is counted locally here, then the info label is refreshed to show
                    // the new count.
                    UserData.Instance.dailyHp += 1;
                    SparkSingleton<UIManager>.Instance.PopFloatingBar("购买成功，体力+" + (result.Stamia - oldStamia));
                    UpdateStaminaInfo();
                }
                if (_itemId == "Gold")
                {
                    SparkSingleton<UIManager>.Instance.PopFloatingBar("购买成功，胜利币+" + (result.Gold - oldgold));
                }
                if (_itemId == "ticket")
                {
                    // Ticket rewards are applied from result.Rewards, separately from the
                    // upper-bar totals, and the message always states +1.
                    UserData.Instance.processSpecialItems(result.Rewards, null);
                    SparkSingleton<UIManager>.Instance.PopFloatingBar("购买成功，排位赛入场券+1");
                }

                SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.diamond1);
            }
            else
            {
                // On failure the server's message is shown and UserData is left unchanged.
                SparkSingleton<UIManager>.Instance.PopFloatingBar(result.Message);
            }

        }));
    }
}
