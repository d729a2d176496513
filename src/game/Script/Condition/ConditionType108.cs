/*
 * Counts uses of the reset prop by friendly heroes, read from the NotificationCenter event
 * OnPlayerUsePropEvt. It is met once the aggregated count reaches ConfigCount.
 */
using UnityEngine;
using com.lanrivel.ur.protos;

/// <summary>
/// 被重置n次数
/// </summary>
public class ConditionType108 : ConditionBase {

    public int count = 0;
    public int ConfigCount = 0;
    public override string TaskID {
        get {
            return "108";
        }
    }
    void Awake() {
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerUsePropEvt");
    }

    void OnPlayerUsePropEvt(Notification e) {
        Hero hero = e.sender as Hero;
        if (hero.IsFriend(Player.Instance)) {
            // e.data is the slot index into the hero's CurrentProp list, and only a PropTypeReset
            // prop in that slot counts.
            int index = (int)e.data;
            PropBase obj = hero.CurrentProp[index];
            if (obj.propType == PropType.PropTypeReset) {
                AddValue(hero, 1);
                count = (int)CalcFinalValue();
                if (OnConditionValueChange != null)
                    OnConditionValueChange(count);
            }
        }
    }
    public override bool isConditionMeet() {
        return count >= ConfigCount;
    }

    public override void initValues(int compareType, int val) {
        base.initValues(compareType, val);
        ConfigCount = val;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus() {
        if (isConditionFailSet) {
            // A failed condition reports zero.
            count = 0;
        }
        var q = new RalbeTia.Models.LevelConditionStatus();
        q.Status = count;
        q.Type = 108;
        return q;
    }
}
