/*
 * Activates Tip while the growth-task manager returns any completed task, checked immediately in
 * Start and on every growth-task change notification.
 */
using UnityEngine;
using Spark;
using System.Collections.Generic;
using RalbeTia.Models;

public class RedIconGrowthTask : MonoBehaviour
{
    public GameObject Tip;

    public float delayTime;

    // Use this for initialization
    void Start()
    {
        ShowIcon();
        
        SparkNotification.Instance.AddListener(this, GrowthTaskManager2.EVT_GROWTH_TASK_CHANGE);
    }

    void ShowIcon()
    {
        List<DailyTaskStatus> ret = SparkSingleton<GrowthTaskManager2>.Instance.GetCompleteTask();
        // Null and empty results both hide the tip.
        if (ret == null || ret.Count == 0)
        {
            Tip.SetActive(false);
        }
        else
        {
            Tip.SetActive(true);
        }
    }

    public void OnGrowthTaskChange(SparkEvent e)
    {
        ShowIcon();
    }
}
