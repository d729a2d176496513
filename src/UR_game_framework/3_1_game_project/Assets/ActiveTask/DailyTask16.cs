/*
 * After a mist round, adds one for each reward whose id lies in [31000, 40000).
 */
using UnityEngine;
using RalbeTia.Models;

public class DailyTask16 : DailyTaskBase
{

	// Use this for initialization
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, ClientBattleManager.EVENT_MIST_FINISH);
    }

    public void onMistFinished(SparkEvent e)
    {
        MistReward result = (MistReward)e.arg;
        for (var i = 0; i < result.Rewards.Count; i++)
        {
            // Example: rewards 31000, 39999 and 40000 add 2.
            if (result.Rewards[i].id >= 31000 && result.Rewards[i].id < 40000)
            {
                increaseStatusValue();
            }
        }
    } 

    
}
