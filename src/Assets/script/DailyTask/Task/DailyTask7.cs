/*
 * Adds one to the counter when a mist battle ends with MistReward.rank of 2 or more; ranks 0 and 1
 * add nothing.
 */
using RalbeTia.Models;

// task id: 405
// 在跑毒活动中排名≥3名一次
public class DailyTask7 : DailyTaskBase
{
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, ClientBattleManager.EVENT_MIST_FINISH);
    }

    public void onMistFinished(SparkEvent e) 
    {
        MistReward mistRewardData = (MistReward)e.arg;
        if(mistRewardData.rank >= 2)
        {
            this.increaseStatusValue ();
        }
    }
}
