/*
 * Counts hearts picked up by friendly heroes and is met once the aggregated count reaches target.
 */
using UnityEngine;

/// <summary>
/// 吃到心数量超过 n 个的角色
/// </summary>
public class ConditionType115 : ConditionBase {
    public int count = 0;
    public int target = 5;
    public override string TaskID {
        get {
            return "115";
        }
    }

    public void Start() {
        SparkNotification.Instance.AddListener(this, PickupSta.EVENT_PICKUP_HEART);
    }
    public void onPlayerPickHeart(SparkEvent e) {
        // The hero arrives as e.arg, and each pickup adds one to that hero's total before
        // CalcFinalValue aggregates.
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance)) {
            AddValue(hero, 1);
            count = (int)CalcFinalValue();
            if (OnConditionValueChange != null)
                OnConditionValueChange(count);
        }
    }
    public override void initValues(int compareType, int val) {
        base.initValues(compareType, val);
        target = val;
    }
    public override bool isConditionMeet() {
        return count >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus() {
        if (isConditionFailSet) {
            // A failed condition reports zero.
            count = 0;
        }
        var q = new RalbeTia.Models.LevelConditionStatus();
        q.Type = 115;
        q.Status = count;
        return q;
    }
}
