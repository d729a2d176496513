/*
 * Adds one to the counter per PVE-finish event, and does not report status from this class.
 */
using RalbeTia.Models;

// task id: 604
// 挑战关卡
public class DailyTask34 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, ClientBattleManager.EVENT_PVE_FINISH);
    }

    public void onPVEFinished(SparkEvent e)
    {  
        this.increaseStatusValue ();
    }
}
