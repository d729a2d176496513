/*
 * Adds one to the task value each time onPVPRankFinished is called, after Start subscribes the
 * task to the PVP rank event.
 */
using Spark;
using RalbeTia.Models;

/// <summary>
///     AN-1005 单人赛完赛
/// </summary>
public class GrowthTaskType206 : DailyTaskBase
{
    public GrowthTaskType206()
    {
    }

    public virtual void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_RANK);
    }

    public void onPVPRankFinished()
    {
        increaseStatusValue();
    }
}
