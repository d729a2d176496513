/*
 * Counts rewards with id 10004 that the local player gets from bounty PVP results. Each quantity
 * is added to status.val, and the change is flagged in isValueChanged.
 */
using System.Linq;
using RalbeTia.Models;

// task id: 600
// 第一名并领奖
public class DailyTask30 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_BOUNTY);
    }

    public void onPVPBountyFinished(SparkEvent e)
    {
        var bountyResult = (BountyPVPResult)e.arg;

        var id = (int)UserData.Instance.id;
        // First throws if the player has no match entry or no reward 10004.
        var myMatchData = bountyResult.matchDatas.First (m => m.id == id);
        var reward = myMatchData.Rewards.First (s => s.id == 10004);
    
            
        var num = reward.quantity;
        if (num < 0) {
            return;
        }
        status.val += num;
        this.isValueChanged = true;
    }
}
