/*
 * Counts prop-use notifications sent by Player.Instance. Unlike the rank tasks, it checks neither
 * PVE nor rewardPVPType.
 */
using RalbeTia.Models;

// task id: 501
// 使用道具次数≥1次
public class DailyTask8 : DailyTaskBase
{
    void Start()
    {
        NotificationCenter.DefaultCenter ().AddObserver (this, "OnPlayerUsePropEvt");
    }

    void OnPlayerUsePropEvt(Notification e)
    {
        Hero mHero = (Hero)e.sender;
        if (mHero == Player.Instance) {
            this.increaseStatusValue ();
        }
    }
}
