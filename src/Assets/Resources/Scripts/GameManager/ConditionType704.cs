/*
 * Counts EFFECT_ADD events where a hero friendly to the local player applies an effect whose isDie
 * flag is true to a target with IsBlackMan set. It is met once count reaches target, which is 10
 * until initValues replaces it. Each match adds one through AddValue, refreshes count from
 * CalcFinalValue and notifies OnConditionValueChange. A failed condition reports 0 as type 704.
 */
using System;
using UnityEngine;
using RalbeTia.Models;

public class ConditionType704 : ConditionBase
{
    public int count;
    public int target = 10;

    public override string TaskID
    {
        get { return "704"; }
    }

    private void Awake()
    {
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }

    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData) e.arg;
        if (data.target.IsBlackMan && data.owner.IsFriend(Player.Instance) && data.isDie == true)
        {
            AddValue(data.owner, 1);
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
        if (isConditionFailSet)
        {
            count = 0;
        }
        return new LevelConditionStatus() { Type = 704, Status = count };
    }
}
