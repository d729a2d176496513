/*
 * Counts black-man PVP rounds in which the player's result shows exactly three caught heroes. Each
 * such round adds one and copies progress into rankTask.
 */
using UnityEngine;
using RalbeTia.Models;

public class BlackTask10 : DailyTaskBase
{

	// Use this for initialization
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
    }

    public void onPVPBlackMan(SparkEvent e)
    {
        PVPBattleResult result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)UserData.Instance.id);
        if (result.catchedHeroCount == 3)
        {
            increaseStatusValue();
            UserData.Instance.rankTask.val = status.val;
        }
    }
}
