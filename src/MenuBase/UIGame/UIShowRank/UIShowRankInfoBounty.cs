/*
 * Fills one bounty-mode result row with the finish time and up to three reward icons. For AI
 * players Init builds the rewards from local config: loot from extraReward plus a gold or diamond
 * prize that getGoldCupReward picks by finish order. For human players it takes the rewards from
 * the server match data, then clones m_rewardItem into m_rewardGrid for each reward it shows.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Models;
using System.Linq;
using RalbeTia.GameConfig;

public class UIShowRankInfoBounty : UIShowRankInfoBase {

    public UILabel m_finishTime;

    public UI2DSprite m_unFinished;

    public GameObject m_rewardItem;

    public UIGrid m_rewardGrid;
    /// <summary>
    /// Both outputs start at -1; cost 10000 pays rewardValue[finishOrder] as gold and cost 10001
    /// pays it as diamond, and any other cost leaves both at -1, which Init's &gt; 0 checks skip.
    /// </summary>
    void getGoldCupReward(OneBounty cfg, int finishOrder, out int gold, out int diamond)
    {
        gold = -1;
        diamond = -1;

        switch (cfg.cost)
        {
            case 10000:
                gold = cfg.rewardValue[finishOrder];
                diamond = 0;
                break;
            case 10001:
                diamond = cfg.rewardValue[finishOrder];
                gold = 0;
                break;
        }

    }
    public override void Init(int userId, RankPVPResult rReward, BountyPVPResult bReward)
    {
        base.Init(userId, rReward, bReward);
        PVPBattleResult result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById(userId);

        if (result == null)
            return;
        if (result.isFinished)
        {
            m_finishTime.gameObject.SetActive(true);
            m_unFinished.gameObject.SetActive(false);
            // finishTime is scaled by 1000 before formatting, so 83.25 becomes 83250.
            int time = (int)(result.finishTime*1000);
            string strTime  = MenuBase.ConvertTimeToStringHMMs(time);

            m_finishTime.text = strTime;

        }
        else
        {
            m_finishTime.gameObject.SetActive(false);
            m_unFinished.gameObject.SetActive(true);
        }

        var rewards = new List<BagItem>();
        if (result.accountInfo.isAI)
        {
            var cfg = bountyConfig.Instance.get(PVPPrepareMenu.selectedPVPType);

            var rs = LootConfig.Instance.GetLootItem(cfg.extraReward);
            if (rs != null && rs.Count>0)
            {
                rewards.AddRange(rs);
            }

            // A negative rank reads rewardValue[3] instead.
            var finishOrder = result.rank >= 0 ? result.rank : 3 ;
            int goldCup, diamondCup;
            getGoldCupReward(cfg, finishOrder, out goldCup, out diamondCup);
            if (goldCup > 0)
            {
                rewards.Add(new BagItem() { id = 10000, quantity = goldCup });
            }

            if (diamondCup > 0)
            {
                rewards.Add(new BagItem() { id = 10001, quantity = diamondCup });
            }
        }
        else
        {
            var mcd = bReward.matchDatas.FirstOrDefault(s => s.id == (long)result.accountInfo.id);

            if (mcd == null)
            {
                // With no match data the row keeps its time display but shows no rewards, and the
                // grid is not repositioned.
                return;
            }
            rewards = mcd.Rewards;
        }

        int itemCnt = 0;
        for (int i = 0; i < rewards.Count; i++)
        {
            // At most three icons are placed; later entries, zero quantities and id 10007 are
            // skipped without counting.
            if (itemCnt > 2)
            {
                continue;
            }
            if (rewards[i].quantity == 0)
            {
                continue;
            }
            var bgItem = rewards[i];
            if (bgItem.id == 10007)
            {
                continue;
            }

            var go = m_rewardItem.Clone();
            go.SetActive(true);
            bool found = false;
            go.transform.Find("icon").GetComponent<UI2DSprite>().sprite2D = ItemConfig.Instance.GetItemSprite(bgItem.id.ToString(), ref found);
            go.GetComponent<UILabel>().text = bgItem.quantity.ToString();
            go.setParent(m_rewardGrid.transform, 1f);

            itemCnt++;
        }

        // repositionNow makes the grid lay out the newly parented clones.
        m_rewardGrid.repositionNow = true;
    }
}
