/*
 * Tracks the best zero-based finishing place reached by heroes friendly to the local player,
 * subscribing in Start. It is met once one of them finishes at a place no greater than needOrder,
 * which initValues sets. GetStatus reports that place, or 3 once marked failed.
 */
using UnityEngine;
using RalbeTia.Models;

public class FirstFinishCondition : ConditionBase
{
    public bool isMeet;
    public int needOrder;
    protected int status = 3;      //0成功 3失败

    public override string TaskID
    {
        get { return "0"; }
    }

    void Start()
    {
        SparkNotification.Instance.AddListener(this, EvtType.OnPlayerFinishGame);
    }

    public void onPlayerFinishGame(SparkEvent evt)
    {
        EndPointCheck.EndPointColInfo info = (EndPointCheck.EndPointColInfo)evt.arg;
        if (info.hero.IsFriend(Player.Instance))
        {
            // For example, order 2 gives place 1, which lowers status from 3 to 1 and meets a
            // needOrder of 1.
            int missile = info.order - 1;
            if (missile < status)
            {
                status = missile;
            }
            if (missile <= needOrder)
            {
                isMeet = true;
            }
        }
    }

    public override bool isConditionMeet()
    {
        return isMeet;
    }

    public override void initValues(int compareType, int val)
    {
        base.initValues(compareType, val);
        needOrder = val;
    }

    public override LevelConditionStatus GetStatus()
    {
        if (isConditionFailSet)
        {
            status = 3;
        }
        return new LevelConditionStatus() {Status = status, Type = 0};
    }
}
