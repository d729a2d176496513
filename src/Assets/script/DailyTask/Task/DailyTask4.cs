/*
 * Adds one to the counter on each PVP rank-win event; the handler takes no event argument.
 */
using RalbeTia.Models;

// task id: 23
// 在指定时间内进行主线关卡第一章任意关卡竞速
public class DailyTask4 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_RANK_WIN);
    }

    public void onPVPRankWin()
    {
        this.increaseStatusValue ();
    }
}
