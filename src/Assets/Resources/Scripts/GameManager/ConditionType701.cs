/*
 * ConditionType113 variant with task id 701 and item name "Item701"; its status reports count
 * under type 701, or 0 once marked failed.
 */
using RalbeTia.Models;

public class ConditionType701 : ConditionType113
{
    public override string TaskID
    {
        get { return "701"; }
    }

    public override string ItemName
    {
        get { return "Item701"; }
    }

    public override LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }
        return new LevelConditionStatus() {Type = 701, Status = count};
    }
}
