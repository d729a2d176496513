/*
 * Adds one to the counter for every PVP-finished event received through SparkNotification.
 */
using RalbeTia.Models;

// task id: 1
// 参与比赛
public class DailyTask36 : DailyTaskBase
{
    public int num = 0;

    public void Start()
    {
        SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_FINISHED);
    }

    public void onPVPFinished(SparkEvent e)
    {
        this.increaseStatusValue ();
    }
}
