/*
 * Activates Tip while the daily-task manager reports any completed task, first after delayTime and
 * then on each daily-task change notification.
 */
using UnityEngine;
using System.Collections;
using Spark;
using System.Collections.Generic;
using RalbeTia.Models;

public class RedIconDailyTask : MonoBehaviour
{
    public GameObject Tip;

    public float delayTime;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(DelayShowIcon());
        SparkNotification.Instance.AddListener(this, DailyTaskManager.EVT_DAILY_TASK_CHANGE);
    }

    IEnumerator DelayShowIcon()
    {
        yield return new WaitForSeconds(delayTime);
        ShowIcon();
    }

    void ShowIcon()
    {
        List<DailyTaskStatus> ret = SparkSingleton<DailyTaskManager>.Instance.GetCompleteTask();
        // A null list and an empty list both hide the tip; any entry at all shows it.
        if (ret == null || ret.Count == 0)
        {
            Tip.SetActive(false);
        }
        else
        {
            Tip.SetActive(true);
        }
    }

    public void OnDailyTaskChange(SparkEvent e)
    {
        ShowIcon();
    }
}
