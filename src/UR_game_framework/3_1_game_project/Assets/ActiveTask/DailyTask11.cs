/*
 * After a bounty PVP round, adds the player's reward quantity of item 10000 to progress. A
 * negative quantity is ignored.
 */
using System.Linq;
using UnityEngine;
using RalbeTia.Models;

public class DailyTask11 : DailyTaskBase
{

	// Use this for initialization
	public void Start()
	{
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BOUNTY);
	}

	public void onPVPBountyFinished(SparkEvent e)
	{
        BountyPVPResult result = (BountyPVPResult)e.arg;
        // First throws if the player's entry or the reward item is absent, so the handler stops
        // before touching progress.
        MatchDataExtra matchData = result.matchDatas.First(m => m.id == (int)RalbeTia.Models.UserData.Instance.id);
        BagItem awardItem = matchData.Rewards.First(s => s.id == 10000);   
        int value = awardItem.quantity;

        if (value < 0)
            return;
        status.val += value;
        isValueChanged = true;
	}

}
