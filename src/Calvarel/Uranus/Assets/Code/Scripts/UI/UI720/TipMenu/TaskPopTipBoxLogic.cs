/*
 * Pops up a series of task-progress tips. After a one-second delay it clones TaskTipParent for
 * each of up to three changed daily tasks, then for growth tasks only if fewer than three daily
 * tips were shown. Each tip pairs the new status with a snapshot taken earlier by InitGrowthTask
 * or InitDailyhTask, and tips appear two seconds apart. After the growth tips the box fades
 * through TweenAlpha and closes itself, and a mask tap closes it early unless under two seconds
 * have passed since time was stamped.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using URProtoData;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class TaskPopTipBoxLogic : URMenuBase
{
    public GameObject TaskTipParent;
    public GameObject MaskClose;
    public Transform point;
    /// <summary>
    /// Static, so the change lists and snapshots outlive any popup instance; the old lists must be
    /// filled before the coroutine reads them.
    /// </summary>
    static List<DailyTaskStatus> GrowthTaskList;
    static List<DailyTaskStatus> dailyTaskList;
    static List<DailyTaskStatus> oldGrowthTaskList;
    static List<DailyTaskStatus> oldDailyTaskList;
    const float passPercent = 0.6f;
    private float time;
    float CloseTime = 2.0f;
    public static void OpenEnter()
    {
    }

   /// <summary>
   /// Builds new status values from the fields, so the snapshot keeps the values from call time as
   /// the "before" state.
   /// </summary>
   public static void InitGrowthTask(List<DailyTaskStatus> tasks)
    {
        oldGrowthTaskList = new List<DailyTaskStatus>();
        for (int i = 0; i < tasks.Count; i++)
        {
            oldGrowthTaskList.Add(new DailyTaskStatus{ id= tasks[i].id, rewardGot=tasks[i].rewardGot, task= tasks[i].task, type= tasks[i].type, val=tasks[i].val });
        }

    }

    public static void InitDailyhTask(List<DailyTaskStatus> tasks)
    {
        oldDailyTaskList = new List<DailyTaskStatus>();
        for (int i = 0; i < tasks.Count; i++)
        {
           
                oldDailyTaskList.Add(new DailyTaskStatus { id = tasks[i].id, rewardGot = tasks[i].rewardGot, task = tasks[i].task, type = tasks[i].type, val = tasks[i].val});
            
        }
    }

    public override void onStart()
    {
        base.onStart();
        StartInit();
    }

    void StartInit()
    {
        UIEventListener.Get(MaskClose).onClick += OnClickMask;
        StartCoroutine(InstantiateTipsBar());
    }

    void OnClickMask(GameObject btn)
    {
        // time stays 0 until the tip sequence ends, so until then this check only compares against
        // game time since start.
        if (Time.time - time < 2.0f) return;
        unpopMe();
    }

    private IEnumerator InstantiateTipsBar()
    {
        yield return new WaitForSeconds(1.0f);

        int MaxShowCount = 3;
        int showCount = 0;

        for (int i = 0; i < dailyTaskList.Count; i++)
        {
            var tipsItem = TaskTipParent.Clone();
            TaskTipPanelLogic showTask = tipsItem.GetComponent<TaskTipPanelLogic>();
            // Each changed task must have exactly one snapshot entry with the same id;
            // SingleOrDefault throws when there is more than one.
            var old = oldDailyTaskList.SingleOrDefault(s => s.id == dailyTaskList[i].id);
            showTask.Init(dailyTaskList[i], old, i);
            // Writing the new val back into the snapshot makes it the baseline for the next popup.
            old.val = dailyTaskList[i].val;
            tipsItem.setParent(point.transform, 1f);
            yield return new WaitForSeconds(2.0f);
            showCount++;
            // Caps daily tips at three; reaching the cap also skips every growth tip and the
            // auto-close below.
            if (showCount >= MaxShowCount) break;
        }

        if (showCount >= MaxShowCount)
            yield break;

        for (int i = 0; i < GrowthTaskList.Count; i++)
        {
            var tipsItem = TaskTipParent.Clone();
            TaskTipPanelLogic showTask = tipsItem.GetComponent<TaskTipPanelLogic>();
            var old = oldGrowthTaskList.SingleOrDefault(s => s.id == GrowthTaskList[i].id);
            // The index continues after the daily tips, so the slot position in TaskTipPanelLogic
            // follows on.
            showTask.InitGrowthTask(GrowthTaskList[i],old, i + showCount);
            old.val = GrowthTaskList[i].val;
            tipsItem.setParent(point.transform, 1f);
            yield return new WaitForSeconds(2.0f);
        }

        time = Time.time;
        yield return null;
        StartCoroutine(AutoDestroyMe());
    }

    private IEnumerator AutoDestroyMe()
    {
        yield return new WaitForSeconds(3.0f);
        transform.GetComponent<TweenAlpha>().enabled = true;
        yield return new WaitForSeconds(1.0f);
        unpopMe();
    }

    /// <summary>
    /// Keeps changed daily tasks whose progress val/param is from 60% to 100%; for example, 3 of 5
    /// (0.6) is kept, while 2 of 5 (0.4) and 6 of 5 (1.2) are dropped.
    /// </summary>
    private static List<DailyTaskStatus> GetDailyTask()
    {
        var tasks = SparkSingleton<DailyTaskManager>.Instance.ChangedTaskStatus;
        List<DailyTaskStatus> results = new List<DailyTaskStatus>();
        if (tasks == null) return results;
        for (int i = 0; i < tasks.Count; i++)
        {
            var item = tasks[i];
            var taskConfig = DailyTaskConfig.Instance.get(item.task);
            var progress = (float)item.val / taskConfig.param;
            if (progress >= passPercent && progress <= 1.0f)
            {
                results.Add(tasks[i]);
            }
        }
        return results;
    }

    /// <summary>
    /// Same 60% to 100% filter as GetDailyTask, checked against the growth task config.
    /// </summary>
    private static List<DailyTaskStatus> GetGrowThTask()
    {
        List<DailyTaskStatus> results = new List<DailyTaskStatus>();
        var tasks = SparkSingleton<GrowthTaskManager2>.Instance.ChangedTaskStatus;
        if (tasks == null) return results;

        for (int i = 0; i < tasks.Count; i++)
        {
            var item = tasks[i];
            var taskConfig = GrowthTaskConfig.Instance.getConfig(tasks[i].task);
            var progress = (float)item.val / taskConfig.param;
            if (progress >= passPercent && progress <= 1.0f)
            {
                results.Add(tasks[i]);
            }
        }
        return results;
    }


}
