/*
 * Runs the DailyTask35 black-man handling, then copies progress into rankTask.
 */
using UnityEngine;
using RalbeTia.Models;
public class BlackTask1 : DailyTask35
{

    public override void onPVPBlackMan(SparkEvent e)
    {
        base.onPVPBlackMan(e);
        UserData.Instance.rankTask.val = status.val;
    }
}
