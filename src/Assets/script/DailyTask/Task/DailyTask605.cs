/*
 * Tracks a streak of first places in rank PVP. finishOrder 0 extends the streak and any other
 * order resets it to zero. The result is copied to UserData.Instance.rankTask either way.
 */
using RalbeTia.Models;

//(505) 排行赛连续5次第一
public class DailyTask605 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this , RMDEMO_Client.EVENT_PVP_RANK);
    }

    public void onPVPRankFinished(SparkEvent e)
    {
        MatchDataExtra matchDataExtra = (MatchDataExtra)e.arg;
        if (matchDataExtra.finishOrder == 0) {
            this.increaseStatusValue ();
        } else {
            this.ResetStatusValue ();
        }
        UserData.Instance.rankTask.val = this.status.val;
    }
}
