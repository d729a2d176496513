/*
 * Counts shield blocks on friendly heroes and is met once the aggregated count reaches target.
 */
using UnityEngine;

/// <summary>
/// 护盾抵消n次伤害
/// </summary>
public class ConditionType109 : ConditionBase {
    public int count = 0;
    public int target = 0;
    public override string TaskID {
        get {
            return "109";
        }
    }
    private void Awake() {
        SparkNotification.Instance.AddListener(this, ShieldEffect1.EVENT_SHIELD_PROTECTED);
    }

    public void onShieldProtected(SparkEvent e) {
        ShieldEffect1 sef = e.sender as ShieldEffect1;
        // The sender is the shield component, and the protected hero is found on the same
        // GameObject with GetComponent.
        Hero hero = sef.GetComponent<Hero>();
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
        q.Type = 109;
        q.Status = count;
        return q;
    }
}
