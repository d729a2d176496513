/*
 * Counts effect events from friendly heroes whose debuff type is PropTypeDamage, and is met once
 * the aggregated count reaches target.
 */
using UnityEngine;
using com.lanrivel.ur.protos;

/// <summary>
/// 拾取n个宝箱
/// </summary>
public class ConditionType112 : ConditionBase {
    public int count = 0;
    public int target = 10;
    public override string TaskID {
        get {
            return "112";
        }
    }
    private void Awake() {
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }
    public void onEffectAdd(SparkEvent e) {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // Other debuff types and effects from opponents are ignored; each matching event adds one
        // to the owner's total.
        if (data.owner.IsFriend(Player.Instance) && data.debuffType == (int)PropType.PropTypeDamage) {
            AddValue(data.owner, 1);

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
        q.Type = 112;
        q.Status = count;
        return q;
    }
}
