/*
 * Builds one progress component per unclaimed activity task on the singleton's GameObject. Each
 * component holds the same DailyTaskStatus object as UserData.ActiveTaskStatuses. Init chooses the
 * event config by the task's activity type, then the component type from the task's entry in that
 * config. It tears down the previous set first, so it can be called again after statuses change.
 * ReportTaskStatus sends progress only when some component reports a change, and claiming a reward
 * updates UserData and drops that task's component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Spark;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// 活动任务: UserData.ActiveTaskStatuses (TaskStatus.type 为 ActiveType 2..4, 任务配置在 Event1..Event3),
/// 每个未领奖的任务按配置的 type 挂上进度组件 (DailyTaskBase.getActiveTaskType), 进度随 api/activetask 上报
/// </summary>
public class ActiveTaskManager : SparkSingleton<ActiveTaskManager>
{
    private List<DailyTaskBase> tasks = new List<DailyTaskBase>();

    public void Init()
    {
        for (int i = 0; i < tasks.Count; i++)
        {
            if (tasks[i] != null)
            {
                // Components from the last build are destroyed before rebuilding, so they are not
                // left attached alongside the new ones.
                Destroy(tasks[i]);
            }
        }
        tasks.Clear();

        List<DailyTaskStatus> statuses = UserData.Instance.ActiveTaskStatuses;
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
            EventConfig1.OneTask cfg = GetTaskConfig(statuses[i]);
            // A status is logged and skipped if its activity type has no config, its id is not in
            // that config's task list, or its config type maps to no component.
            Type taskType = cfg == null ? null : DailyTaskBase.getActiveTaskType(cfg.type);
            if (taskType == null)
            {
                SparkLog.LogWarning("active task not found, type=" + statuses[i].type + ", task=" + statuses[i].task);
                continue;
            }
            DailyTaskBase task = cachedGameObject.AddComponent(taskType) as DailyTaskBase;
            task.status = statuses[i];
            task.InitParam(cfg.value);
            tasks.Add(task);
        }
    }

    /// <summary>
    /// 活动的配置: 2 Event1, 3 Event2, 4 Event3 (充值)
    /// </summary>
    private static EventConfig1.OneTask GetTaskConfig(DailyTaskStatus status)
    {
        EventConfig1 cfg = null;
        switch ((ActiveType)status.type)
        {
            case ActiveType.LoginedCollect:
                cfg = EventConfig1.Instance;
                break;
            case ActiveType.SerialLogined:
                cfg = EventConfig2.Instance;
                break;
            case ActiveType.Charge:
                cfg = EventConfig3.Instance;
                break;
        }
        if (cfg == null || cfg.task == null)
        {
            return null;
        }
        // Matches the config entry whose id equals the status's task; if there is none, the result
        // is null.
        return cfg.task.FirstOrDefault(t => t.id == status.task);
    }

    public void ReportTaskStatus()
    {
        if (tasks.Any(t => t != null && t.isValueChanged))
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.reportActiveTaskStatus());
        }
    }

    /// <summary>
    /// 进度有变化的任务 (JSON 列表), 取过后不再算作变化
    /// </summary>
    public string getChangedTaskStatus()
    {
        List<DailyTaskStatus> changed = new List<DailyTaskStatus>();
        for (int i = 0; i < tasks.Count; i++)
        {
            if (tasks[i] != null && tasks[i].isValueChanged)
            {
                // CurrentStatus is cast to DailyTaskStatus; the list is serialised as JSON, "[]"
                // when nothing changed.
                changed.Add((DailyTaskStatus)tasks[i].CurrentStatus);
            }
        }
        return SimpleJson.SerializeObject(changed);
    }

    /// <summary>
    /// 某类活动的任务 (ActiveType)
    /// </summary>
    public List<DailyTaskStatus> CurrentActiveByType(int type)
    {
        if (UserData.Instance.ActiveTaskStatuses == null)
        {
            // Returns a fresh empty list when UserData has no activity tasks, so callers never get
            // null.
            return new List<DailyTaskStatus>();
        }
        return UserData.Instance.ActiveTaskStatuses.Where(s => s.type == type).ToList();
    }

    /// <summary>
    /// 领取活动任务奖励
    /// </summary>
    public void ReportTaskComplete(DailyTaskStatus status, Action<RewardResult> callback)
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.completeActiveTask(status.id, result =>
        {
            if (result.Success)
            {
                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
                status.rewardGot = true;
                // The claimed task's component is removed and destroyed, so it is no longer
                // checked for changes when progress is reported.
                DailyTaskBase task = tasks.FirstOrDefault(t => t != null && t.status == status);
                if (task != null)
                {
                    tasks.Remove(task);
                    Destroy(task);
                }
            }
            // The callback also runs on failure, with the unsuccessful result.
            callback(result);
        }));
    }
}
