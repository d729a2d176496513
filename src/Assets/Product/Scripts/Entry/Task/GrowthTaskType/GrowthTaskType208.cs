/*
 * Keeps the task value at the highest ladder level reached, a level being points divided by 500
 * with integer division. Start raises it from the stored points, and the rank handler raises it
 * from the match result's points.
 */
using Spark;
using RalbeTia.Models;

/// <summary>
///     AN-2008 天梯达到
/// </summary>
public class GrowthTaskType208 : DailyTaskBase
{
    public GrowthTaskType208()
    {
    }

    public void Start()
    {
        // Example: 1499 points gives level 2, and 1500 gives level 3.
        int level = UserData.Instance.pvpPoint / 500;

        if (status.val < level)
        {
            status.val = level;
            isValueChanged = true;
            // Start may raise the value without any match event, so it reports the change right
            // away.
            SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
        }
  
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_RANK);
    }

    public void onPVPRankFinished(SparkEvent e)
    {
        MatchDataExtra resultData = (MatchDataExtra)e.arg;

        int curLevel = UserData.Instance.pvpPoint / 500;
        int newLevel = resultData.point / 500;
        // Raises the value only when the result's points reach a higher level than the stored
        // points give; the value is never lowered.
        if (newLevel > curLevel && newLevel > status.val)
        {
            status.val = newLevel;
            isValueChanged = true;
        }
    }
}
