/*
 * Counts lottery box purchases. When the event arg is true the counter gains 10, otherwise it
 * gains 1. Both paths then report status through DailyTaskManager.
 */
using RalbeTia.Models;

// task id: 602
// 购买彩蛋
public class DailyTask32 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, LotteryBoxLogic.EVENT_BUY_BOX);
    }

    public void onBuyLotteryBox(SparkEvent e)
    {
        var bSuccess = (bool)e.arg;
        if (bSuccess == true) {
            status.val += 10;
            this.isValueChanged = true;
        } else {
            this.increaseStatusValue ();
        }
        SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus ();
    }
}
