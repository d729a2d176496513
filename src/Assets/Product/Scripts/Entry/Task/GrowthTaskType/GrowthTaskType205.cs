/*
 * Adds the quantity of reward item 10004 that the local user earned in a PVP bounty match to the
 * task value. Start subscribes the task to the bounty event, and onPVPBountyFinished reads a
 * BountyPVPResult from the event argument.
 */
using Spark;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;

/// <summary>
///     AN-1004 赚积分
/// </summary>
public class GrowthTaskType205 : DailyTaskBase
{
    public GrowthTaskType205()
    {
    }

    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BOUNTY);
    }

    public void onPVPBountyFinished (SparkEvent e)
    {
        BountyPVPResult result = (BountyPVPResult)e.arg;
        // First throws when no match entry carries the local user's id.
        List<BagItem> bagItems =
            result.matchDatas.First(m => m.id == (int)UserData.Instance.id).Rewards;
        BagItem pointItem = bagItems.FirstOrDefault(s => s.id == 10004);
        if (pointItem != null)
        {
            // A negative quantity is ignored, so this handler never lowers the value.
            if(pointItem.quantity < 0)
            {
                return;
            }
            status.val += pointItem.quantity;
            isValueChanged = true;
        }
    }
}
