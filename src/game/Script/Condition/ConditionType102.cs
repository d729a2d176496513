/*
 * Counts effects from a friendly hero that land on an AI with isDie set, and is met once the
 * aggregated count reaches target.
 */
using UnityEngine;

/// <summary>
/// 击中AI宠物n次
/// </summary>
public class ConditionType102 : ConditionBase {

    public int target = 3;//要求
    public int count = 0;
    public override string TaskID {
        get {
            return "102";
        }
    }
    private void Awake() {
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }
    public void onEffectAdd(SparkEvent e) {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // All three checks must pass. Effects on AIs without isDie, or effects from opponents, are
        // ignored.
        if ((data.target is AI) && data.owner.IsFriend(Player.Instance) && data.isDie)
        {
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
        q.Type = 102;
        q.Status = count;
        return q;
    }
}
