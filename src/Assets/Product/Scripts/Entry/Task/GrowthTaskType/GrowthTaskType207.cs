/*
 * Adds one to the task value only when the MatchDataExtra in the event argument has finishOrder 0,
 * after Start subscribes to the PVP rank event.
 */
using Spark;
using RalbeTia.Models;


/// <summary>
///     AN-1006 取得冠军
/// </summary>
public class GrowthTaskType207 : DailyTaskBase
{
    public GrowthTaskType207()
    {
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_RANK);
    }

    public void onPVPRankFinished(SparkEvent e)
    {
        MatchDataExtra resultData = (MatchDataExtra)e.arg;
        if (resultData.finishOrder == 0)
        {
            increaseStatusValue();
        }
    }
}
