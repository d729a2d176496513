/*
 * FirstFinishCondition reported as type 4; unlike the base, being marked failed does not reset its
 * status.
 */
using UnityEngine;
using RalbeTia.Models;

public class TimeLimitCondition : FirstFinishCondition
{
    public override string TaskID
    {
        get { return "4"; }
    }

    public override LevelConditionStatus GetStatus()
    {
        return new LevelConditionStatus() {Status = status, Type = 4};
    }
}
