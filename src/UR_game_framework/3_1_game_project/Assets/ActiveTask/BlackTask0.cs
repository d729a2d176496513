/*
 * Runs the base black-man PVP handling, then copies progress into rankTask.
 */
using UnityEngine;
using RalbeTia.Models;

public class BlackTask0 : GrowthTaskType200
{

    public override void onPVPBlackMan(SparkEvent e)
    {
        base.onPVPBlackMan(e);
        UserData.Instance.rankTask.val = status.val;
    }
}
