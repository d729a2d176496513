/*
 * Counts effects that friendly heroes apply to AIs and is met once the aggregated count reaches
 * target. Unlike ConditionType102 it does not check isDie, so every effect that lands counts.
 */
using UnityEngine;

/// <summary>
/// 击败对手n次
/// [c] para4: 1技能1玩家,2技能2玩家,3技能3玩家,4技能4玩家,5技能5玩家
/// </summary>
public class ConditionType105 : ConditionBase {
    public int target = 10;//要求
    public int count;

    /// <summary>
    /// Bundles an effect's owner, its target and the prop level.
    /// </summary>
    public struct PropInfo {
        public Hero owner;
        public Hero target;
        public int propLevel;
        public PropInfo(Hero _owner, Hero _target, int _level) {
            owner = _owner;
            target = _target;
            propLevel = _level;
        }
    }
    public override string TaskID {
        get {
            return "105";
        }
    }
    private void Awake() {

        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }


    public void onEffectAdd(SparkEvent e) {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        // Credits the owner of the effect, so each hit on an AI adds one to the attacker's total.
        if ((data.target is AI) && data.owner.IsFriend(Player.Instance)) {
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
        q.Type = 105;
        q.Status = count;
        return q;
    }
}
