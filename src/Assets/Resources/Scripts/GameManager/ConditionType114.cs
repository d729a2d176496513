/*
 * Keeps ConditionType104's counting but is met only while count stays below target, and once
 * marked failed it reports int.MaxValue as its status.
 */
using UnityEngine;
using RalbeTia.Models;

public class ConditionType114 : ConditionType104
{
    public override string TaskID
    {
        get { return "114"; }
    }

    public override bool isConditionMeet()
    {
        return count < target;
    }

    public override LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = int.MaxValue;
        }
        return new LevelConditionStatus() {Type = 114, Status = count};
    }
}
