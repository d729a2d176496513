/*
 * Tracks one current task per growth series in UserData.GrowthTaskStatuses, attaching a progress
 * component for each unclaimed status whose config entry maps to a component type.
 * GetGrowthTaskInfos joins statuses with GrowthTaskConfig into display rows. Claiming a reward
 * moves the same status object on to the next task of its series, or removes it when the series is
 * finished. The next task's component is attached through AddTask. Changed progress is collected
 * by getChangedTaskStatus for reporting, and EVT_GROWTH_TASK_CHANGE is posted after each report or
 * successful claim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Spark;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// 成长任务: 每个系列(series)一个当前任务, UserData.GrowthTaskStatuses (task 为 GrowthTaskConfig 的键),
/// 按配置的 type 挂上进度组件 (DailyTaskBase.getGrowthTaskType), 进度随 api/growthtask 上报;
/// 领奖后该系列进入下一个任务
/// </summary>
public class GrowthTaskManager2 : SparkSingleton<GrowthTaskManager2>
{
    /// <summary>
    /// 任务进度或领奖状态变化, 红点刷新
    /// </summary>
    public static string EVT_GROWTH_TASK_CHANGE = "OnGrowthTaskChange";

    /// <summary>
    /// 界面显示用的一个成长任务
    /// </summary>
    public class GrowthTaskInfo
    {
        /// <summary>
        /// 任务类型 (配置的 type), "去完成"按它跳转
        /// </summary>
        public int id;
        /// <summary>
        /// 任务 (配置的键, DailyTaskStatus.task)
        /// </summary>
        public int task;
        public int series;
        public int param;
        /// <summary>
        /// 1 显示进度条
        /// </summary>
        public int progress;
        public int currentVal;
        public int targetVal;
        public int reward;
        /// <summary>
        /// 1 有"去完成"
        /// </summary>
        public int teleport;
        public string title;
        public string desc;
        public string icon;
    }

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
                // Old components are destroyed first, so repeated Init calls leave only the
                // components for the current statuses.
                Destroy(tasks[i]);
            }
        }
        tasks.Clear();

        List<DailyTaskStatus> statuses = UserData.Instance.GrowthTaskStatuses;
        if (statuses == null)
        {
            return;
        }
        for (int i = 0; i < statuses.Count; i++)
        {
            AddTask(statuses[i]);
        }
    }

    private void AddTask(DailyTaskStatus status)
    {
        if (status.rewardGot)
        {
            return;
        }
        GrowthTaskConfig.OneGrowthTaskConfig cfg = GetConfig(status.task);
        // A task needs a config entry for its key and a component type for that entry's type;
        // otherwise it is logged and gets no component.
        Type taskType = cfg == null ? null : DailyTaskBase.getGrowthTaskType(cfg.type);
        if (taskType == null)
        {
            SparkLog.LogWarning("growth task not found, task=" + status.task);
            return;
        }
        DailyTaskBase task = cachedGameObject.AddComponent(taskType) as DailyTaskBase;
        task.status = status;
        task.InitParam(cfg.param);
        tasks.Add(task);
    }

    private static GrowthTaskConfig.OneGrowthTaskConfig GetConfig(int task)
    {
        GrowthTaskConfig.OneGrowthTaskConfig cfg;
        // TryGetValue leaves cfg null when the key is missing, which callers treat as an unknown
        // task.
        GrowthTaskConfig.Instance.TryGetValue(task, out cfg);
        return cfg;
    }

    public static GrowthTaskInfo GetGrowthTaskInfo(DailyTaskStatus status)
    {
        GrowthTaskConfig.OneGrowthTaskConfig cfg = GetConfig(status.task);
        if (cfg == null)
        {
            return null;
        }
        GrowthTaskInfo info = new GrowthTaskInfo();
        info.id = cfg.type;
        info.task = status.task;
        info.series = cfg.series;
        info.param = cfg.param;
        info.progress = cfg.progress;
        info.currentVal = status.val;
        // targetVal is the config's param, the value status.val has to reach, as GetCompleteTask
        // also checks.
        info.targetVal = cfg.param;
        info.reward = cfg.reward;
        info.teleport = cfg.teleport;
        info.title = cfg.title;
        info.desc = cfg.desc;
        info.icon = cfg.icon;
        return info;
    }

    /// <summary>
    /// 未领奖的任务 (statuses 为空取当前的全部), series 小于0为所有系列
    /// </summary>
    public List<GrowthTaskInfo> GetGrowthTaskInfos(List<DailyTaskStatus> statuses, int series)
    {
        List<GrowthTaskInfo> infos = new List<GrowthTaskInfo>();
        // A null statuses argument means the current UserData list.
        foreach (DailyTaskStatus status in statuses ?? Statuses())
        {
            if (status.rewardGot)
            {
                continue;
            }
            GrowthTaskInfo info = GetGrowthTaskInfo(status);
            if (info == null || (series >= 0 && info.series != series))
            {
                continue;
            }
            infos.Add(info);
        }
        // OrderBy is stable, so tasks of the same series keep their order from the status list.
        return infos.OrderBy(i => i.series).ToList();
    }

    public DailyTaskStatus GetDailyTaskStatus(int task)
    {
        // Null when no status has that task key.
        return Statuses().FirstOrDefault(s => s.task == task);
    }

    /// <summary>
    /// 已完成未领奖
    /// </summary>
    public List<DailyTaskStatus> GetCompleteTask()
    {
        return Statuses().Where(s =>
        {
            GrowthTaskConfig.OneGrowthTaskConfig cfg = GetConfig(s.task);
            return !s.rewardGot && cfg != null && s.val >= cfg.param;
        }).ToList();
    }

    public void ReportTaskStatus()
    {
        if (tasks.Any(t => t != null && t.isValueChanged))
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.reportGrowthTaskStatus());
        }
        this.PostEvent(EVT_GROWTH_TASK_CHANGE, "OnGrowthTaskChange");
    }

    /// <summary>
    /// 进度有变化的任务 (JSON 列表), 取过后不再算作变化
    /// </summary>
    public string getChangedTaskStatus()
    {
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
    /// 领奖 (失败时提示, 不回调); 成功后该系列换成下一个任务, 进度保留
    /// </summary>
    public void ReportTaskComplete(DailyTaskStatus status, Action<GrowthTaskCompleteResult> callback)
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.completeGrowthTask(status.id, result =>
        {
            if (!result.Success)
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                return;
            }
            UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
            UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
            // UserData.growthTask is raised by one for each successful claim.
            UserData.Instance.growthTask++;

            // The claimed task's component is found by its status object and destroyed before the
            // status is reused.
            DailyTaskBase task = tasks.FirstOrDefault(t => t != null && t.status == status);
            if (task != null)
            {
                tasks.Remove(task);
                Destroy(task);
            }
            GrowthTaskConfig.OneGrowthTaskConfig next = NextTaskOfSeries(status.task);
            if (next == null)
            {
                status.rewardGot = true;
                // Statuses() returns the UserData list itself when it exists, so the finished
                // series drops out of it.
                Statuses().Remove(status);
            }
            else
            {
                // The status object is reused: only its task key changes and val and rewardGot are
                // left as they were, so AddTask attaches the next task's component to it.
                status.task = next.taskIndex;
                AddTask(status);
            }
            this.PostEvent(EVT_GROWTH_TASK_CHANGE, "OnGrowthTaskChange");
            // Runs only after success, once listeners have been notified.
            callback(result);
        }));
    }

    private static GrowthTaskConfig.OneGrowthTaskConfig NextTaskOfSeries(int task)
    {
        GrowthTaskConfig.OneGrowthTaskConfig cfg = GetConfig(task);
        if (cfg == null)
        {
            return null;
        }
        // The next task is the entry of the same series with the smallest taskIndex above the
        // current key. E.g. series entries 201, 202 and 205 with current 202 give 205, and current
        // 205 gives none.
        return GrowthTaskConfig.Instance.Values
            .Where(c => c.series == cfg.series && c.taskIndex > task)
            .OrderBy(c => c.taskIndex)
            .FirstOrDefault();
    }

    private static List<DailyTaskStatus> Statuses()
    {
        // A fresh empty list when UserData has none; removals from it do not reach UserData.
        return UserData.Instance.GrowthTaskStatuses ?? new List<DailyTaskStatus>();
    }
}
