/*
 * Counts mount events from friendly heroes and is met once the aggregated count reaches target.
 */
using UnityEngine;

/// <summary>
/// 召唤精灵大于 n 次
/// </summary>
public class ConditionType104 : ConditionBase {

    public int target = 9;//要求
    public int count;
    public override string TaskID {
        get {
            return "104";
        }
    }
    private void Awake() {
        SparkNotification.Instance.AddListener(this, Hero.EVENT_PLAYER_MOUNT);
    }
    public void onPlayerMount(SparkEvent e) {
        // Here the hero comes from e.sender, whereas most handlers in these conditions read it
        // from e.arg.
        Hero hero = (Hero)e.sender;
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
        q.Type = 104;
        q.Status = count;
        return q;
    }
}
