/*
 * ConditionType113 variant with task id 700 and item name "Item700"; its status reports count
 * under type 700, or 0 once marked failed.
 */
using RalbeTia.Models;

public class ConditionType700 : ConditionType113
{
    public override string TaskID
    {
        get { return "700"; }
    }

    public override string ItemName
    {
        get { return "Item700"; }
    }

    public override LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }
        return new LevelConditionStatus() {Type = 700, Status = count};
    }
}
