/*
 * FirstFinishCondition reported as type 3, whose status is not reset when the condition is marked
 * failed.
 */
using RalbeTia.Models;

public class PropBattleCondition : FirstFinishCondition
{
    public override string TaskID
    {
        get { return "3"; }
    }

    public override LevelConditionStatus GetStatus()
    {
        return new LevelConditionStatus() { Status = status, Type = 3 };
    }
}
