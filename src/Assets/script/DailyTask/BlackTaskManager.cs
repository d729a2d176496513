/*
 * Keeps one progress component for the current season task, UserData.rankTask, whose order indexes
 * BlackTaskConfig. Init replaces that component. ReportTask sends its progress, adopts the
 * server's val and order, and rebuilds when the order moves. CompleteTask claims the reward and
 * advances to the next order. Once order reaches the config's Count, no component exists and
 * IsTaskComplete is false.
 */
using System;
using Spark;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// 赛季(黑猫)任务: 按顺序一个一个完成, 当前任务是 UserData.rankTask (order 为 BlackTaskConfig 的序号, val 为进度),
/// 它的进度组件按序号取 (DailyTaskBase.getBlackTaskType), 比赛后上报 api/ranktask, 完成后领奖进入下一个
/// </summary>
public class BlackTaskManager : SparkSingleton<BlackTaskManager>
{
    /// <summary>
    /// 任务进度或序号变化, 红点刷新
    /// </summary>
    public static string EVT_BLACK_TASK_CHANGE = "OnBlackTaskChange";

    private DailyTaskBase currentTask;

    public void Init()
    {
        if (currentTask != null)
        {
            Destroy(currentTask);
        }
        currentTask = null;

        RankTaskStatus status = UserData.Instance.rankTask;
        // An order at or past Count means every task in the config is done, so no component is
        // attached.
        if (status == null || status.order >= BlackTaskConfig.Instance.Count)
        {
            return;
        }
        Type taskType = DailyTaskBase.getBlackTaskType(status.order);
        if (taskType == null)
        {
            SparkLog.LogWarning("black task not found, order=" + status.order);
            return;
        }
        currentTask = cachedGameObject.AddComponent(taskType) as DailyTaskBase;
        currentTask.status = status;
        currentTask.InitParam(BlackTaskConfig.Instance.getConfig(status.order).param);
    }

    /// <summary>
    /// 当前任务已完成, 可以领奖
    /// </summary>
    public bool IsTaskComplete
    {
        get
        {
            RankTaskStatus status = UserData.Instance.rankTask;
            if (status == null || status.order >= BlackTaskConfig.Instance.Count)
            {
                return false;
            }
            // Done when progress meets the config's keyValue. E.g. val 5 against keyValue 5 is
            // complete, 4 is not.
            return status.val >= BlackTaskConfig.Instance.getConfig(status.order).keyValue;
        }
    }

    /// <summary>
    /// 比赛后上报当前任务的进度
    /// </summary>
    public void ReportTask()
    {
        RankTaskStatus status = UserData.Instance.rankTask;
        if (currentTask == null || status == null)
        {
            return;
        }
        // The order is captured before the request, so the reply can be compared with the order
        // that was reported.
        int order = status.order;
        StartCoroutine(SparkSingleton<URRestClient>.Instance.reportPVPSeasonTask(order, currentTask.CurrentStatus.val, result =>
        {
            if (result != null)
            {
                status.val = result.val;
                if (result.order != order)
                {
                    status.order = result.order;
                    Init();
                }
            }
            // Posted even when the reply is null, so listeners refresh either way.
            this.PostEvent(EVT_BLACK_TASK_CHANGE, "OnBlackTaskChange");
        }));
    }

    /// <summary>
    /// 领取当前任务的奖励, 成功后进入下一个任务
    /// </summary>
    public void CompleteTask(Action<RewardResult> callback)
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.getPVPSeasonTaskRewards(result =>
        {
            if (result.Success)
            {
                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
                UserData.Instance.rankTask.order++;
                // Progress restarts at zero for the next task before Init attaches its component.
                UserData.Instance.rankTask.val = 0;
                Init();
                this.PostEvent(EVT_BLACK_TASK_CHANGE, "OnBlackTaskChange");
            }
            // Called whether or not the claim succeeded.
            callback(result);
        }));
    }
}
