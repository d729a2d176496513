/*
 * Adds one to the counter on each bounty PVP win event; the handler takes no event argument.
 */
using RalbeTia.Models;

// task id: 106
// 完成1次PVP比赛地方的第一名
public class DailyTask5 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_BOUNTY_WIN);
    }

    public void onPVPBountyWin()
    {
        this.increaseStatusValue ();
    }
}
