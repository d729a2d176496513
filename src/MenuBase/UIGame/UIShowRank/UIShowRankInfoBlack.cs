/*
 * Fills one result row for the mode where some players are flagged isBalckMan and catch the
 * others. Init runs the base row setup, then writes a kill note for players who are not black men,
 * a status line chosen from this player's and the local user's catch state, and a coin figure.
 * When kills earned 80 coins each, the label first shows the total without that bonus and
 * ShowKillAddCoin counts it up. ShowRank replaces the base rank display.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using RalbeTia.Models;

public class UIShowRankInfoBlack : UIShowRankInfoBase
{
    public UI2DSprite m_BlackManTag;
    public UI2DSprite ImgCatched;
    public UILabel  m_SpwanPos;
    public UILabel  m_battleDes;
    public UILabel TxtKillBlackMan;

    public UI2DSprite m_box;
    public UILabel  m_victoryCoin;
    public override void Init(int userId, RankPVPResult rReward, BountyPVPResult bReward)
    {
        base.Init(userId, rReward, bReward);
        PVPBattleResult result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById(userId);

        if (result == null) {
            return;
        }

        m_SpwanPos.gameObject.SetActive(false);
        // The spawn index minus two is written, but the label stays hidden; a spawn index of 5
        // would read "3".
        m_SpwanPos.text = (result.accountInfo.SpwanIndex - 2).ToString();

        //猎人
        if (!result.accountInfo.isBalckMan && result.killOtherCount > 0)
        {
            Debug.Log("KillBlackMan:" + result.killOtherCount);
            TxtKillBlackMan.text = (string.Format("  [00FF00]击杀猎人{0}次", result.killOtherCount));
            TxtKillBlackMan.gameObject.SetActive(true);
        }


        // Status text priority: the black man's catch count, then caught, then finished, and
        // otherwise a line that depends on whether the local user has been caught.
        if (result.accountInfo.isBalckMan)
        {
            m_battleDes.text = "[ff0000]" + "捕获" + result.catchedHeroCount.ToString() + "人";
        }else if (result.isCatched)
        {
            m_battleDes.text = "[ff0000]" + "被捕" + "[-]";
        }
        else if (result.isFinished)
        {
            m_battleDes.text = "[ffff00]" + "到达终点" + "[-]";
        }
        else
        {
            PVPBattleResult me = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)UserData.Instance.id);
            if(me.isCatched) {
                m_battleDes.text = "[ffff00]" + "比赛中..." + "[-]";
            }else {
                m_battleDes.text = "[ffff00]" + "未完成" + "[-]";
            } 
        }

        // AI coins are built locally: victoryCount plus Rank_Reward[rank] when the player
        // finished, is not a black man and placed 0 to 2, e.g. victoryCount 100 in place 1 gives
        // 100 + Rank_Reward[1]; the kill count-up only runs inside this placing case.
        if (result.accountInfo.isAI)
        {
            m_box.gameObject.SetActive(false);
            m_victoryCoin.gameObject.SetActive(true);
            int coin = result.victoryCount;

            //排名奖励和击杀奖励
            if (result.isFinished && !result.accountInfo.isBalckMan && result.rank >= 0 && result.rank < 3)
            {
                coin += EscapeRunner.Rank_Reward[result.rank];
                if (result.killOtherCount>0)
                {
                    StartCoroutine(ShowKillAddCoin(coin, result.killOtherCount * 80));
                }
            }

            m_victoryCoin.text = coin.ToString();
        }
        else
        {
            MatchDataExtra mcdEx = bReward.matchDatas.SingleOrDefault(s => s.id == (long)result.accountInfo.id);
            int coin= 0;
            if (mcdEx == null)
            {
                m_box.gameObject.SetActive(false);
                m_victoryCoin.gameObject.SetActive(true);
                m_victoryCoin.text = result.victoryCount.ToString();
                coin = result.victoryCount;
            }
            else
            {
                m_box.gameObject.SetActive(false);

                int goldCoin = 0;
                // The coin figure is the quantity of the reward with id 10006, or 0 when there is
                // none.
                BagItem rewardCoin = mcdEx.Rewards.SingleOrDefault(r => r.id == 10006);
                goldCoin = rewardCoin == null ? 0 : rewardCoin.quantity;

                m_victoryCoin.text = goldCoin.ToString();
                coin = goldCoin;
            }

            // The bonus of 80 per kill is taken off the shown total and animated back, so 500
            // coins with 2 kills shows 340 and then counts up to 500.
            if (result.killOtherCount > 0 && !result.accountInfo.isBalckMan) {
                coin -= result.killOtherCount * 80;
                m_victoryCoin.text = coin.ToString();
                StartCoroutine(ShowKillAddCoin(coin, result.killOtherCount * 80));
            }

        }

    }


    /// <summary>
    /// Waits half a second, starts the label's TweenScale, then lerps from oriCoin to oriCoin +
    /// addCoin over about half a second; Lerp clamps t at 1, so the last frame lands on the end
    /// value, e.g. 340 to 500 shows 420 at t = 0.5.
    /// </summary>
    IEnumerator ShowKillAddCoin(int oriCoin,int addCoin)
    {
        yield return new WaitForSeconds(0.5f);

        m_victoryCoin.GetComponent<TweenScale>().enabled = true;

        var t = 0f;
        var showCoin = 0;
        var endCoin = oriCoin + addCoin;
        while (t < 1)
        {
            t += Time.deltaTime / 0.5f;

            showCoin = (int)Mathf.Lerp(oriCoin, endCoin, t);
            m_victoryCoin.text = showCoin.ToString();
            yield return null;
        }

    }



    /// <summary>
    /// Black men get their tag; caught players, and unfinished ones while the local user is still
    /// free, get the caught image; if the local user was caught, an unfinished row hides that
    /// image; finished rows show place 0 as a medal and the others as rank + 1.
    /// </summary>
    protected override void ShowRank(PVPBattleResult result)
    {
        var me = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)UserData.Instance.id);
        if (result.accountInfo.isBalckMan)
        {
            m_BlackManTag.gameObject.SetActive(true);
        }
        else if(result.isCatched || (!result.isFinished && !me.isCatched))
        {
            ImgCatched.gameObject.SetActive(true);
        }else if(me.isCatched && !result.isFinished)
        {
            ImgCatched.gameObject.SetActive(false);
        }
        else
        {
            var rank = result.rank;
            if (rank == 0)
            {
                m_RankIcon.gameObject.SetActive(true);
                m_RankTxt.gameObject.SetActive(false);
                m_RankIcon.sprite2D = m_RankImg[result.rank];
            }
            else
            {
                m_RankIcon.gameObject.SetActive(false);
                m_RankTxt.gameObject.SetActive(true);
                m_RankTxt.text = (rank + 1).ToString();
            }
        }
    }

    private BagItem GetBoxItem(MatchDataExtra mcd)
    {
        for (int i = 0; i < mcd.Rewards.Count; i++)
        {
            if(mcd.Rewards[i].id == 10000)
            {
                continue;
            }else if (mcd.Rewards[i].id == 10007)
            {
                continue;
            }
            else if (mcd.Rewards[i].id == 10006)
            {
                continue;
            }
            else if (mcd.Rewards[i].id == 10005)
            {
                continue;
            }
            else
            {
                return mcd.Rewards[i];
            }
        }

        return null;
    }
}
