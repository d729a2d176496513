/*
 * Counts treasure box pickups by friendly heroes and is met once the aggregated count reaches
 * target.
 */
using UnityEngine;

/// <summary>
/// 已死宝箱触发n次道具   ==“拾取宝箱后死掉”的次数，如果没有拾取宝箱则死亡，不算分   
/// </summary>
public class ConditionType110 : ConditionBase {
    public int count = 0;
    public int target = 0;
    public override string TaskID {
        get {
            return "110";
        }
    }
    public void Start() {
        SparkNotification.Instance.AddListener(this, CrashBoxItem.EVENT_GET_TREASUREBOX);
    }

    public void onPlayerGetTreasureBox(SparkEvent e) {
        Hero hero = (Hero)e.arg;
        if (hero.IsFriend(Player.Instance)) {
            AddValue(hero, 1);
            count = (int)CalcFinalValue();
            if (OnConditionValueChange != null)
                OnConditionValueChange(count);
        }
    }
    /// <summary>
    /// Reports the raw count. The fail flag is only applied in isConditionMeet, so a failed
    /// condition shows zero here only after isConditionMeet has run.
    /// </summary>
    public override RalbeTia.Models.LevelConditionStatus GetStatus() {
        var q = new RalbeTia.Models.LevelConditionStatus();
        q.Type = 110;
        q.Status = count;
        return q;
    }
    public override void initValues(int compareType, int val) {
        base.initValues(compareType, val);
        target = val;
    }
    public override bool isConditionMeet() {
        if (isConditionFailSet) {
            count = 0;
        }
        return count >= target;
    }
}
