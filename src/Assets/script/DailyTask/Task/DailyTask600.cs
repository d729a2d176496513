/*
 * Counts rank PVP finishes whose finishOrder is below 3, so orders 0, 1 and 2 qualify. The new
 * count is copied into UserData.Instance.rankTask.
 */
using RalbeTia.Models;

//(500) 第一名并领取奖励1次
public class DailyTask600 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this , RMDEMO_Client.EVENT_PVP_RANK);
    }

    public void onPVPRankFinished(SparkEvent e)
    {
        var matchDataExtra = (MatchDataExtra)e.arg;
        if( matchDataExtra.finishOrder < 3 )
        {
            this.increaseStatusValue();
            UserData.Instance.rankTask.val = this.status.val;
        }
    }
}
