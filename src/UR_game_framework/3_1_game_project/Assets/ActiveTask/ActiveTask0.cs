/*
 * Keeps task progress equal to whole recharged RMB units. Start resyncs it from costRMB / 100 and
 * reports only on a change, and each charge with a positive price adds price / 100 and reports.
 */
using UnityEngine;
using RalbeTia.Models;

public class ActiveTask0 : DailyTaskBase
{

	// Use this for initialization
	public void Start () 
	{
        SparkNotification.Instance.AddListener(this, URTCPClient.EVENT_ON_CHARGE_RESULT);
        if (status.val != UserData.Instance.costRMB / 100)
        {
            status.val = UserData.Instance.costRMB / 100;
            isValueChanged = true;
            SparkSingleton<ActiveTaskManager>.Instance.ReportTaskStatus();
        }
	}

    public void onChargeResult(SparkEvent e)
    {
        ChargeResult cr = (ChargeResult)e.arg;
        if (cr.price <= 0) return;
        // Integer division drops the remainder, so a price of 650 adds 6.
        status.val += cr.price / 100;
        isValueChanged = true;
        SparkSingleton<ActiveTaskManager>.Instance.ReportTaskStatus();
    }


}
