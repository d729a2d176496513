/*
 * Counts trap hits taken by friendly heroes, reusing count, target and IsTrapProp from
 * ConditionType119. Unlike the other counters, it is met while the count stays at or below target.
 */
using UnityEngine;
using com.lanrivel.ur.protos;

/// <summary>
/// 被陷阱击中不超过n次
///     不被正常陷阱击中不超过n次,激活导弹和航海钉(陷阱)为被击中状态
/// </summary>
public class ConditionType103 : ConditionType119 {


    public override string TaskID {
        get {
            return "103";
        }
    }

    public override void onEffectAdd(SparkEvent e) {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // Credits the hero that was hit (data.target), not the owner of the effect.
        if (data.target.IsFriend(Player.Instance) && IsTrapProp(data)) {
            AddValue(data.target, 1);
            count = (int)CalcFinalValue();
            if (OnConditionValueChange != null)
                OnConditionValueChange(count);

        }
    }
    public override bool isConditionMeet() {
        return count <= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus() {
        if (isConditionFailSet) {
            // int.MaxValue makes a failed condition report the worst possible count.
            count = int.MaxValue;
        }
        var q = new RalbeTia.Models.LevelConditionStatus();
        q.Status = count;
        q.Type = 103;
        return q;
    }
}
