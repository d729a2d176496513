/*
 * Counts prop boxes broken by friendly heroes, crediting the owner in each EvtCrashData, and is
 * met once the aggregated count reaches target. The count is a running total and is never reset
 * between boxes.
 */
using UnityEngine;

/// <summary>
/// 连续破坏n个道具箱
/// 破坏道具箱n个
/// </summary>
public class ConditionType111 : ConditionBase {
    public int count = 0;
    public int target = 10;
    public override string TaskID {
        get {
            return "111";
        }
    }
    private void Awake() {
        SparkNotification.Instance.AddListener(this, CrashBox.BOX_CRASH);
    }
    public void onBoxCrashed(SparkEvent e) {
        EvtCrashData result = (EvtCrashData)e.arg;
        if (result.owner.IsFriend(Player.Instance)) {
            AddValue(result.owner, 1);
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
        q.Type = 111;
        q.Status = count;
        return q;
    }
}
