using System.Linq;
using RalbeTia.Models;

// task id: 307
// 黑猫奖励活动
public class DailyTask35 : DailyTaskBase
{
    public int num = 0;
    public void Start()
    {
        SparkNotification.Instance.AddListener (this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
    }

    public virtual void onPVPBlackMan(SparkEvent e)
    {
        var bountyResult = (BountyPVPResult)e.arg;

        var id = (int)UserData.Instance.id;
        // First throws when no entry matches the local player or reward 10006. Negative quantities
        // add to neither total. The local num hides the field, hence this.num.
        var myMatchData = bountyResult.matchDatas.First (m => m.id == id);
        var reward = myMatchData.Rewards.First (s => s.id == 10006);
            
        var num = reward.quantity;
        if (num < 0) {
            return;
        }
        this.num += num;
        status.val += num;
        this.isValueChanged = true;
    }
}
