/*
 * Adds the int carried in the sent-HP event arg to the counter and reports status right away. A
 * negative arg lowers the counter.
 */
using RalbeTia.Models;

// task id: 603
// 随机赠送活力
public class DailyTask33 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, FriendRankItem.EVENT_SENT_HP);
    }

    public void onSentHp(SparkEvent e)
    {
        var num = (int)e.arg;

        status.val += num;
        isValueChanged = true;
        
        SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus ();
    }
}
