/*
 * Counts collectable items picked up by friendly heroes whose name equals ItemName, and is met
 * once the aggregated count reaches target.
 */
using UnityEngine;

/// <summary>
/// 在规定时间内捡到n个飙车加速道具
/// 飙车大师
/// </summary>
public class ConditionType113 : ConditionBase {
    public int count = 0;
    public int target = 10;

    public override string TaskID {
        get {
            return "113";
        }
    }

    /// <summary>
    /// A subclass can override this to count a different item. TaskID and the Type written by
    /// GetStatus still say 113 unless those are overridden too.
    /// </summary>
    public virtual string ItemName {
        get {
            return "Time";
        }
    }

    private void Awake() {
        SparkNotification.Instance.AddListener(this, CollectableItem.EVENT_COLLECT_ITEM);
    }
    public void onCollectItem(SparkEvent e) {
        CollectableItem.ItemCollectInfo info = (CollectableItem.ItemCollectInfo)e.arg;
        // Items collected by opponents, and items with any other name, are ignored.
        if (info.Collector.IsFriend(Player.Instance) && info.ItemName == ItemName) {
            AddValue(info.Collector, 1);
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
        q.Type = 113;
        q.Status = count;
        return q;
    }
}
