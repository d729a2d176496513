/*
 * Adds one per PVE finish whose boolean argument is true. Any other argument type throws on the
 * cast.
 */
using UnityEngine;

public class DailyTask27 : DailyTaskBase
{

	// Use this for initialization
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, ClientBattleManager.EVENT_PVE_FINISH);
    }

    public void onPVEFinished(SparkEvent e)
    {
		bool result = (bool)e.arg;
		if(result)
        {
            increaseStatusValue();
        }
    }
}
