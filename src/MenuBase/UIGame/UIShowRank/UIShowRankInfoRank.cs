/*
 * Fills one ranked-mode result row with the finish time or an unfinished marker, and for human
 * players with the rank badge, rank name, points and point change taken from the server match
 * data.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System.Linq;

public class UIShowRankInfoRank : UIShowRankInfoBase {

    public UILabel m_finishTime;

    public UI2DSprite m_unFinished;

    public UI2DSprite m_gradeIcon;
    public UILabel m_gradeTxt;

    public UILabel m_pointBefore;
    public UILabel m_pointAdd;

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
            int time = (int)(result.finishTime * 1000);
            string strTime = MenuBase.ConvertTimeToStringHMMs(time);

            m_finishTime.text = strTime;
        }
        else
        {
            m_finishTime.gameObject.SetActive(false);
            m_unFinished.gameObject.SetActive(true);
        }

        if (!result.accountInfo.isAI)
        {
            //排位分数提升
            var mcd = rReward.matchDatas.FirstOrDefault(s => s.id == (long)result.accountInfo.id);
            // When no entry matches, only the badge icon is hidden; the other labels keep their
            // contents.
            if (mcd == null)
            {
                m_gradeIcon.gameObject.SetActive(false);
            }
            else
            {
                // Every 500 points is one tier index, so 1730 points gives index 3 for both the
                // badge and the name.
                m_gradeIcon.sprite2D = RankGroupConfig.Instance.rankBadge(mcd.point / 500);
                m_gradeTxt.text = PlayerRankManager.Instance.GetRankName(mcd.point / 500);

                m_pointBefore.text = mcd.point.ToString();
                // Gains get an explicit plus sign; losses already carry their minus, and zero
                // shows as 0.
                m_pointAdd.text = mcd.pointAdd > 0 ? "+" + mcd.pointAdd.ToString() : mcd.pointAdd.ToString();
            }
        }
        else
        {
            // AI players have no grade data.
            m_gradeIcon.gameObject.SetActive(false);
        }
    }
}
