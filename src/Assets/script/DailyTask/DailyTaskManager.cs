/*
 * Attaches one progress component per unclaimed daily task, each holding its status object from
 * UserData.DailyTaskStatuses, and rebuilds the set on every Init. Reporting starts a request only
 * when some component has changed, but always posts EVT_DAILY_TASK_CHANGE. The query methods work
 * on the statuses themselves and judge completion against the config's param, so they also cover
 * tasks that have no component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Spark;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// 每日任务: 登录后给 UserData.DailyTaskStatuses 里每个未领奖的任务挂上它的进度组件 (DailyTaskBase.getTaskType),
/// 进度有变化的任务随 api/dailytask, api/gamelevel, api/mistgame, api/rewardlog 上报 (getChangedTaskStatus)
/// </summary>
public class DailyTaskManager : SparkSingleton<DailyTaskManager>
{
    /// <summary>
    /// 任务进度或领奖状态变化, 红点刷新
    /// </summary>
    public static string EVT_DAILY_TASK_CHANGE = "OnDailyTaskChange";

    private List<DailyTaskBase> tasks = new List<DailyTaskBase>();

    /// <summary>
    /// 最近一次上报的任务
    /// </summary>
    public List<DailyTaskStatus> ChangedTaskStatus { get; private set; }

    public void Init()
    {
        for (int i = 0; i < tasks.Count; i++)
        {
            if (tasks[i] != null)
            {
                Destroy(tasks[i]);
            }
        }
        tasks.Clear();

        List<DailyTaskStatus> statuses = UserData.Instance.DailyTaskStatuses;
        if (statuses == null)
        {
            return;
        }
        for (int i = 0; i < statuses.Count; i++)
        {
            if (statuses[i].rewardGot)
            {
                continue;
            }
            Type taskType = DailyTaskBase.getTaskType(statuses[i].task);
            OneDailyTaskConfig cfg = DailyTaskConfig.Instance.get(statuses[i].task);
            // Both a component type and a config entry are needed; a task missing either is logged
            // and left without a component.
            if (taskType == null || cfg == null)
            {
                SparkLog.LogWarning("daily task not found, task=" + statuses[i].task);
                continue;
            }
            DailyTaskBase task = cachedGameObject.AddComponent(taskType) as DailyTaskBase;
            task.status = statuses[i];
            task.InitParam(cfg.param);
            tasks.Add(task);
        }
    }

    public void ReportTaskStatus()
    {
        if (tasks.Any(t => t != null && t.isValueChanged))
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.reportTaskStatus());
        }
        // Posted even when nothing changed and no request went out.
        this.PostEvent(EVT_DAILY_TASK_CHANGE, "OnDailyTaskChange");
    }

    /// <summary>
    /// 进度有变化的任务 (JSON 列表), 取过后不再算作变化
    /// </summary>
    public string getChangedTaskStatus()
    {
        // Replaced on each call, so ChangedTaskStatus holds only the tasks gathered by the latest
        // call.
        ChangedTaskStatus = new List<DailyTaskStatus>();
        for (int i = 0; i < tasks.Count; i++)
        {
            if (tasks[i] != null && tasks[i].isValueChanged)
            {
                ChangedTaskStatus.Add((DailyTaskStatus)tasks[i].CurrentStatus);
            }
        }
        return SimpleJson.SerializeObject(ChangedTaskStatus);
    }

    /// <summary>
    /// 已完成未领奖
    /// </summary>
    public List<DailyTaskStatus> GetCompleteTask()
    {
        return Statuses().Where(s => !s.rewardGot && IsComplete(s)).ToList();
    }

    /// <summary>
    /// 已领奖
    /// </summary>
    public List<DailyTaskStatus> GetRewardedTask()
    {
        return Statuses().Where(s => s.rewardGot).ToList();
    }

    /// <summary>
    /// 显示顺序: 可领奖, 进行中, 已领奖
    /// </summary>
    public List<DailyTaskStatus> GetRankedTask()
    {
        // Key 0 is claimable, 1 in progress, 2 claimed. OrderBy is stable, so the original order
        // holds within each group. E.g. A claimed, B at 3 of 5 and C at 5 of 5 give C, B, A.
        return Statuses().OrderBy(s => s.rewardGot ? 2 : (IsComplete(s) ? 0 : 1)).ToList();
    }

    private static List<DailyTaskStatus> Statuses()
    {
        // Gives a fresh empty list when UserData has none, so the queries return empty lists
        // instead of failing.
        return UserData.Instance.DailyTaskStatuses ?? new List<DailyTaskStatus>();
    }

    private static bool IsComplete(DailyTaskStatus status)
    {
        OneDailyTaskConfig cfg = DailyTaskConfig.Instance.get(status.task);
        // A task with no config entry never counts as complete, so it sorts with the tasks in
        // progress.
        return cfg != null && status.val >= cfg.param;
    }
}
