/*
 * Times how long the friendly side takes to finish. Trigger start stores Time.time and starts a
 * per-frame coroutine that reports elapsed time; a finish event stops the coroutine and stores the
 * finish time. The condition is met when finish minus start is at most targetTime.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 用时n秒内完成 
/// </summary>
public class ConditionType100 : ConditionBase {
    public float targetTime;

    float startTime;
    float endTime;

    public bool finished = false;
    private void Awake() {
        SparkNotification.Instance.AddListener(this, EvtType.OnPlayerFinishGame);
        NotificationCenter.DefaultCenter().AddObserver(this, EvtType.OnPlayerFinishGame.ToString());
    }

    public override void onPlayerTriggerStart() {
        base.onPlayerTriggerStart();
        startTime = Time.time;
        StartCoroutine("tick");
    }
    float useTime;
    IEnumerator tick() {
        while (!finished) {
            useTime += Time.deltaTime;
            if (OnConditionValueChange != null) {
                OnConditionValueChange(useTime);
            }
            yield return null;
        }
    }
    void OnPlayerFinishGame(Notification e) {
        // Only a notification whose data is -1 counts. The finish timestamp passes through
        // CalcFinalValue, so with quest type 0 endTime is the player's Time.time at finish.
        if ((int)e.data == -1) {
            finished = true;
            AddValue(Player.Instance, Time.time);
            endTime = CalcFinalValue();
        }
    }
    public void onPlayerFinishGame(SparkEvent e) {
        EndPointCheck.EndPointColInfo result = (EndPointCheck.EndPointColInfo)e.arg;
        if (result.hero.IsFriend(Player.Instance)) {
            finished = true;
            AddValue(result.hero, Time.time);
            endTime = CalcFinalValue();
        }
    }

    public override string TaskID {
        get {
            return "100";
        }
    }
    public override void initValues(int compareType, int val) {
        base.initValues(compareType, val);
        targetTime = val;

    }
    public override bool isConditionMeet() {
        // Example: a start at 5 s, a finish at 50 s and a target of 60 give 45 ≤ 60, so the
        // condition is met.
        return ((endTime - startTime) <= targetTime);
    }
    public override RalbeTia.Models.LevelConditionStatus GetStatus() {
        if (isConditionFailSet) {
            // A failed condition reports a huge duration. Status is the elapsed seconds rounded
            // up, so 45.2 becomes 46.
            endTime = 999999;
        }
        var q = new RalbeTia.Models.LevelConditionStatus();
        q.Type = 100;
        q.Status = Mathf.Abs(Mathf.CeilToInt(endTime - startTime));
        return q;
    }
}
