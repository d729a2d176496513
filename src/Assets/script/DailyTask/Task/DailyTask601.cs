/*
 * Counts rank PVP wins and copies each new count into UserData.Instance.rankTask, so both hold the
 * same value.
 */
using RalbeTia.Models;

//(501) 第一名并领取奖励1次
public class DailyTask601 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this , RMDEMO_Client.EVENT_PVP_RANK_WIN);
    }

    public void onPVPRankWin()
    {
        this.increaseStatusValue ();
        UserData.Instance.rankTask.val = this.status.val;
    }
}
