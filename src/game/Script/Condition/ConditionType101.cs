/*
 * Counts speed-up terrain uses by friendly heroes and is met once the aggregated count reaches
 * target.
 */
using UnityEngine;

/// <summary>
/// 使用滑索装置n次
/// </summary>
public class ConditionType101 : ConditionBase {
    public int target = 10;//要求
    public int count;
    public override string TaskID {
        get {
            return "101";
        }
    }
    private void Start() {
        SparkNotification.Instance.AddListener(this, SpecialTerr.EVENT_USE_SPEEDUP);
    }
    public override void initValues(int compareType, int val) {
        base.initValues(compareType, val);
        target = val;
    }
    public void onUseSpeedUp(SparkEvent e) {
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance)) {
            AddValue(hero, 1);
            // count is the aggregated value from CalcFinalValue, which with quest type 1 includes
            // allies as well as this hero.
            count = (int)CalcFinalValue();
            if (OnConditionValueChange != null)
                OnConditionValueChange(count);
        }
    }
    public override bool isConditionMeet() {
        return count >= target;
    }
    public override RalbeTia.Models.LevelConditionStatus GetStatus() {
        if (isConditionFailSet) {
            // A failed condition reports zero uses.
            count = 0;
        }
        var q = new RalbeTia.Models.LevelConditionStatus();
        q.Type = 101;
        q.Status = count;
        return q;
    }
}
