/*
 * ConditionType113 variant with task id 703 and item name "Item703"; its status reports count
 * under type 703, or 0 once marked failed.
 */
using RalbeTia.Models;

public class ConditionType703 : ConditionType113
{
    public override string TaskID
    {
        get { return "703"; }
    }

    public override string ItemName
    {
        get { return "Item703"; }
    }

    public override LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            count = 0;
        }
        return new LevelConditionStatus() {Type = 703, Status = count};
    }
}
