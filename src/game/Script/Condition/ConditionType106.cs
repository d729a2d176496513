/*
 * Measures how far ahead along the x axis the leading friendly hero is compared with the leading
 * opponent. The lead is reported every physics step until the friendly side finishes, and the
 * condition is met when the lead is at least target. HeroDistanceCompare orders heroes by the same
 * x coordinate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 领先对手 n 米!
/// </summary>
public class ConditionType106 : ConditionBase {

    public float target = 10;//要求
    public float distance;
    public bool isFinished = false;
    public override string TaskID {
        get {
            return "106";
        }
    }
    void Start() {
        SparkNotification.Instance.AddListener(this, EvtType.OnPlayerFinishGame);
        NotificationCenter.DefaultCenter().AddObserver(this, EvtType.OnPlayerFinishGame.ToString());
    }
    public void onPlayerFinishGame(SparkEvent e) {
        EndPointCheck.EndPointColInfo result = (EndPointCheck.EndPointColInfo)e.arg;
        if (result.hero.IsFriend(Player.Instance)) {
            isFinished = true;
        }
    }
    /// <summary>
    /// Any notification of this kind stops tracking; it does not check who finished.
    /// </summary>
    void OnPlayerFinishGame(Notification e) {
        isFinished = true;
    }

    WaitForEndOfFrame wfef = new WaitForEndOfFrame();
    void FixedUpdate() {
        // A new coroutine starts on every physics step. Each one waits for end of frame before
        // reading positions, and exits at once after finishing.
        StartCoroutine(updateDistance());
    }
    IEnumerator updateDistance() {
        if (isFinished)
            yield break;
        yield return wfef;
        var arr = ClientBattleManager.Instance.GetRankedHeros();
        // int.MinValue marks a side as not yet found, so only the first friendly hero and the
        // first opponent in the ranked list are used. If the list holds no opponent, the lead
        // becomes the friendly x minus this marker, a very large number.
        float myBestPos = int.MinValue;
        float enemyBestPos = int.MinValue;
        for (int i = 0; i < arr.Count; i++) {
            if (arr[i].IsFriend(Player.Instance)) {
                if (myBestPos != int.MinValue) {
                    continue;
                }
                myBestPos = arr[i].cachedTransform.position.x;
            }
            else {
                if (enemyBestPos != int.MinValue) {
                    continue;
                }
                enemyBestPos = arr[i].cachedTransform.position.x;
            }
        }

        // Example: a friendly hero at x 120 and an opponent at 105 give a lead of 15.
        distance = myBestPos - enemyBestPos;
        if (OnConditionValueChange != null) {
            OnConditionValueChange(distance);
        }
    }

    public override void initValues(int compareType, int val) {
        base.initValues(compareType, val);
        target = val;
    }

    public override bool isConditionMeet() {
        return distance >= target;
    }

    public override RalbeTia.Models.LevelConditionStatus GetStatus() {
        if (isConditionFailSet) {
            distance = 0;
        }
        var q = new RalbeTia.Models.LevelConditionStatus();
        q.Type = 106;
        // Truncated toward zero, so 12.7 reports as 12.
        q.Status = (int)distance;
        return q;
    }
}
public class HeroDistanceCompare : IComparer<Hero> {
    /// <summary>
    /// Returns 1 when x is further along the x axis, so sorting with this comparer puts heroes in
    /// ascending x order.
    /// </summary>
    public int Compare(Hero x, Hero y) {
        float f1 = x.cachedTransform.position.x;
        float f2 = y.cachedTransform.position.x;
        if (f1 > f2) {
            return 1;
        } else if (f1 < f2) {
            return -1;
        } else {
            return 0;
        }
    }
}
