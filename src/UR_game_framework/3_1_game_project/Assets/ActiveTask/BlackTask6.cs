/*
 * Counts black-man PVP rounds the battle manager marks as finished with a pet, skipping rounds
 * where the player's result says caught. A null result skips only the caught check.
 */
using UnityEngine;

public class BlackTask6 : DailyTaskBase
{

	// Use this for initialization
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
    }

    public void onPVPBlackMan(SparkEvent e)
    {
        PVPBattleResult result = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)RalbeTia.Models.UserData.Instance.id);
        if (result != null && result.isCatched == true)
            return;

        if (SparkSingleton<ClientBattleManager>.Instance.IsFinishWithPet)
        {
            increaseStatusValue();
            RalbeTia.Models.UserData.Instance.rankTask.val = status.val;
        }

    }
}
