/*
 * Fills one bounty-arena entry card from bountyConfig for a given arena type and passes clicks on
 * it back to the owning menu. ShowItem must run first: it stores the type and click callback, sets
 * the title, reward and entry-cost visuals, and then calls UpdateTicket. The owner can call
 * UpdateTicket again later to refresh whether the player enters free with a ticket or pays the
 * cost. Types up to 2 use the gold icons and one title, and higher types use the diamond ones.
 */
using System;
using System.Linq;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class UIShowBountyItem : SparkBehaviour
{
  

    public UILabel m_Tile;
    public UI2DSprite m_Reward;
    public UILabel m_RewardCount;
    public UILabel m_Exreward;
    public UILabel m_ticketCount;
    public UILabel m_enterCost;
    public UI2DSprite m_enterItem;
    public GameObject m_costInfo;
    public GameObject m_freeInfo;

    Action<int> OnEnterClick;
    private int pvpType;

    /// <summary>
    /// The ticket label starts hidden. Only types 3 and 4 look up a ticket item (10031 and 10032
    /// respectively). When that item is held they show the free panel and the remaining count;
    /// otherwise they show the cost panel. Other types leave both panels as they were.
    /// SingleOrDefault expects at most one inventory entry per item id.
    /// </summary>
    public void UpdateTicket()
    {
        m_ticketCount.cachedGameObject.SetActive(false);

        if (pvpType == 3)
        {
            var item = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10031);
            if (item != null && item.count > 0)
            {
                this.m_costInfo.SetActive(false);
                this.m_freeInfo.SetActive(true);
                m_ticketCount.cachedGameObject.SetActive(true);
                m_ticketCount.text = "剩余[21fe40]" + item.count + "[-]张入场券";
            }
            else
            {
                this.m_costInfo.SetActive(true);
                this.m_freeInfo.SetActive(false);
            }
        }

        if (pvpType == 4)
        {
            var item = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10032);
            if (item != null && item.count > 0)
            {
                this.m_costInfo.SetActive(false);
                this.m_freeInfo.SetActive(true);
                m_ticketCount.cachedGameObject.SetActive(true);
                m_ticketCount.text = "剩余[21fe40]" + item.count + "[-]张入场券";
            }
            else
            {
                this.m_costInfo.SetActive(true);
                this.m_freeInfo.SetActive(false);
            }
        }
    }

    public void ShowItem(int pvpType, Action<int> onEnterClick)
    {
        OnEnterClick = onEnterClick;
        this.pvpType = pvpType;

        var bountyCfg = bountyConfig.Instance.get(pvpType);

        m_Tile.text = pvpType <= 2? "胜利币赛场":"钻石赛场";
        m_Reward.sprite2D =pvpType <= 2? SparkSingleton<PreLoadManager>.Instance.GetItemIcon("golds")
            :SparkSingleton<PreLoadManager>.Instance.GetItemIcon("diamonds");

        m_RewardCount.text = bountyCfg.rewardValue[0].ToString();

        var extraRewards = LootConfig.Instance.GetLootItem(bountyCfg.extraReward);
        m_Exreward.text = extraRewards[0].quantity.ToString();

        m_enterItem.sprite2D = pvpType <= 2?SparkSingleton<PreLoadManager>.Instance.GetItemIcon("gold")
            :SparkSingleton<PreLoadManager>.Instance.GetItemIcon("diamond");
        m_enterCost.text = bountyCfg.costValue.ToString();

        UpdateTicket();
    }

    /// <summary>
    /// Sends the type stored by ShowItem, and does nothing until a callback has been set.
    /// </summary>
    public void OnClickEnter()
    {
        if(OnEnterClick != null)OnEnterClick(pvpType);
    }

}
