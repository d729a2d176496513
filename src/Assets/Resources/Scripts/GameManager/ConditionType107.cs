/*
 * Counts prop uses by heroes friendly to the local player and is met once count reaches target,
 * which is 6 until initValues replaces it. Each use adds one through AddValue, then count is
 * re-read from CalcFinalValue and pushed to any OnConditionValueChange listener.
 */
using System;
using UnityEngine;
using RalbeTia.Models;

/// <summary>
/// 道具使用次数
/// </summary>
public class ConditionType107 : ConditionBase
{
    public int count;
    public int target = 6;

    public override string TaskID
    {
        get { return "107"; }
    }

    private void Awake()
    {
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerUsePropEvt");
    }

    private void OnPlayerUsePropEvt(Notification e)
    {
        Hero hero = (Hero) e.sender;
        if (hero.IsFriend(Player.Instance))
        {
            AddValue(hero, 1);
            count = (int) CalcFinalValue();
            if (null != OnConditionValueChange)
                OnConditionValueChange((float) count);
        }
    }


    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        target = val;
    }

    public override bool isConditionMeet()
    {
        return count >= target;
    }

    public override LevelConditionStatus GetStatus()
    {
        // A condition marked failed reports 0 instead of the uses counted so far.
        if (isConditionFailSet)
        {
            count = 0;
        }
        return new LevelConditionStatus() {Type = 107, Status = count};
    }
}
