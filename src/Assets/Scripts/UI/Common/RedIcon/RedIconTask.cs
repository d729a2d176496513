/*
 * Combines three task sources into one Tip, shown when the daily or growth manager returns
 * completed tasks or the black-task manager reports completion. The check runs half a second after
 * Start on a coroutine owned by the UIManager, and again on any of the three change notifications.
 */
using UnityEngine;
using System.Collections;
using Spark;
using System.Collections.Generic;
using RalbeTia.Models;

public class RedIconTask : MonoBehaviour
{
    public GameObject Tip;

    // Use this for initialization
    void Start()
    {
        SparkSingleton<UIManager>.Instance.StartCoroutine(delayShow());
        SparkNotification.Instance.AddListener(this, DailyTaskManager.EVT_DAILY_TASK_CHANGE);
        SparkNotification.Instance.AddListener(this, BlackTaskManager.EVT_BLACK_TASK_CHANGE);
        SparkNotification.Instance.AddListener(this, GrowthTaskManager2.EVT_GROWTH_TASK_CHANGE);

    }

    IEnumerator delayShow()
    {
        yield return new WaitForSeconds(0.5f);
        ShowIcon();
    }

    void ShowIcon()
    {
        bool isComplete = false;
        // Sources are checked in the order daily, growth, black. The first positive one activates
        // Tip and returns, so later managers are not queried.
        List<DailyTaskStatus> ret = SparkSingleton<DailyTaskManager>.Instance.GetCompleteTask();
        if (ret != null && ret.Count > 0)
        {
            isComplete = true;
        }

        if (isComplete)
        {
            Tip.SetActive(true);
            return;
        }

        ret = SparkSingleton<GrowthTaskManager2>.Instance.GetCompleteTask();
        if (ret != null && ret.Count > 0)
        {
            isComplete = true;
        }

        if (isComplete)
        {
            Tip.SetActive(true);
            return;
        }

        // Only reached when neither list had entries, so the black-task flag alone decides whether
        // Tip shows or hides.
        isComplete = SparkSingleton<BlackTaskManager>.Instance.IsTaskComplete;

        if (Tip != null)
        {
            Tip.SetActive(isComplete);
        }
    }

    public void OnDailyTaskChange(SparkEvent e)
    {
        ShowIcon();
    }

    public void OnBlackTaskChange(SparkEvent e)
    {
        ShowIcon();
    }

    public void OnGrowthTaskChange(SparkEvent e)
    {
        ShowIcon();
    }
}
