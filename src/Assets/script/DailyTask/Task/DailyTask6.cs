/*
 * Adds one to the counter each time a mist battle finishes; the handler takes no event data.
 */
using RalbeTia.Models;

// task id: 307
// 完成一次跑毒比赛
public class DailyTask6 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, ClientBattleManager.EVENT_MIST_FINISH);
    }

    public void onMistFinished() 
    {
        this.increaseStatusValue ();
    }
}
