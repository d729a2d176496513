/*
 * After a black-man PVP round, adds one to progress when the player's reward of item 10006 reaches
 * param, and mirrors the total into rankTask.
 */
using UnityEngine;
using System.Linq;
using RalbeTia.Models;
public class BlackTask5 : DailyTaskBase
{

    int param = 0;
    public override void InitParam(int param)
    {
        base.InitParam(param);
        this.param = param;
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
    }

    public void onPVPBlackMan(SparkEvent e)
    {
        BountyPVPResult result = (BountyPVPResult)e.arg;
        MatchDataExtra matchData = result.matchDatas.SingleOrDefault(s => s.id == (int)RalbeTia.Models.UserData.Instance.id);
        if (matchData != null)
        {
            BagItem bi = matchData.Rewards.SingleOrDefault(s => s.id == 10006);
            if (bi != null)
            {
                // This adds one, not the quantity: with param 5, a quantity of 7 still adds 1.
                if (bi.quantity >= param)
                {
                    increaseStatusValue();
                    RalbeTia.Models.UserData.Instance.rankTask.val = status.val;
                }
            }
        }
    }
}
