/*
 * ConditionType113 variant with task id 702 and item name "Item702"; its status reports count
 * under type 702, or 0 once marked failed.
 */
using RalbeTia.Models;

public class ConditionType702 : ConditionType113
{
    public override string TaskID
    {
        get { return "702"; }
    }

    public override string ItemName
    {
        get { return "Item702"; }
    }

    public override LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }
        return new LevelConditionStatus() {Type = 702, Status = count};
    }
}
