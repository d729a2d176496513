using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Models;

/// <summary>
/// 排行与天梯段位: 好友排行 (好友与自己, 按天梯积分), 天梯组排行, 好友组 (黑衣人金币排行), 段位图标/名字/星数,
/// 以及天梯结算时段位和星星的升降.
/// 段位: 每 500 分一段, 每 100 分一星 (RankGroupConfig).
/// </summary>
public class PlayerRankManager : SparkSingleton<PlayerRankManager>
{
    static readonly string[] _groupNames = new[] { "新手", "青铜", "白银", "黄金", "白金", "钻石", "王者" };

    /// <summary>
    /// 天梯组的排行 (api/pvprankgroup/simple, 天梯)
    /// </summary>
    public static PVPGroupInfo rankGroupList;

    /// <summary>
    /// 好友所在组的排行, 含黑衣人金币 (api/pvprankgroup/simple, 黑衣人)
    /// </summary>
    public static PVPGroupInfo FriendGroupList;

    /// <summary>
    /// 世界排行
    /// </summary>
    public static PVPGroupInfo rankWorldList;

    /// <summary>
    /// 好友排行: 好友和自己, 天梯积分从高到低
    /// </summary>
    public List<FriendData> friendList;

    /// <summary>
    /// 保级赛中为 1 (段位图标按保级显示)
    /// </summary>
    public int isProtectPoint;

    /// <summary>
    /// 本次天梯结算加减的积分
    /// </summary>
    public int addPoint;

    // 上次显示过的天梯积分, 用来判断段位和星星的升降
    private int lastPoint;

    public void Init()
    {
        lastPoint = UserData.Instance.pvpPoint;
        StartCoroutine(GetFriendRankingList());
    }

    public IEnumerator GetFriendRankingList()
    {
        List<FriendData> list = UserDataExt.OnlyFriendData();
        list.Add(UserDataExt.myData());
        list.Sort((a, b) => b.pvpPoint.CompareTo(a.pvpPoint));
        friendList = list;

        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.getPvPGroupList(PVPType.BlackManFind, result =>
        {
            FriendGroupList = result;
        }));
    }

    public IEnumerator GetGroupRankingList()
    {
        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.getPvPGroupList(0, result =>
        {
            rankGroupList = result;
        }));
    }

    /// <summary>
    /// 查看过详情的玩家, 排行里换成详细信息
    /// </summary>
    public void SetDetailPlayerInfo(PVPGroupPlayerInfo info)
    {
        foreach (PVPGroupInfo group in new[] { rankGroupList, FriendGroupList, rankWorldList })
        {
            if (group == null || group.members == null)
            {
                continue;
            }
            int index = group.members.FindIndex(m => m.id == info.id);
            if (index != -1)
            {
                group.members[index] = info;
            }
        }
    }

    /// <summary>
    /// 天梯积分对应的段位图标
    /// </summary>
    public Sprite GetRankBadg(int point)
    {
        return RankGroupConfig.Instance.rankBadge(RankGroupConfig.Instance.GetGroup(point));
    }

    /// <summary>
    /// 段位的名字
    /// </summary>
    public string GetRankName(int group)
    {
        group = Mathf.Clamp(group, 0, _groupNames.Length - 1);
        return _groupNames[group];
    }

    /// <summary>
    /// 天梯积分在本段位的星数
    /// </summary>
    public int getStarCount(int point)
    {
        return RankGroupConfig.Instance.GetStarCount(point);
    }

    /// <summary>
    /// 天梯场次, percent 为胜率 (百分数)
    /// </summary>
    public int pvpMatchCount(out float percent)
    {
        List<PvPRecord> records = UserData.Instance.PvPRecords;
        int count = records.GetPVPLadderCount(false);
        int win = records.GetPVPLadderCount(true);
        percent = count == 0 ? 0 : Mathf.Round(win * 100f / count);
        return count;
    }

    /// <summary>
    /// 和上次显示的积分相比, 段位变了没有
    /// </summary>
    public bool CheckPVPRankUpOrDown()
    {
        return RankGroupConfig.Instance.GetGroup(lastPoint) != RankGroupConfig.Instance.GetGroup(UserData.Instance.pvpPoint);
    }

    /// <summary>
    /// 和上次显示的积分相比, 星星: 1 升, 2 降, 0 不变
    /// </summary>
    public int CheckStarUpOrDown(int point)
    {
        int before = Mathf.Max(lastPoint, 0) / 100;
        int after = Mathf.Max(point, 0) / 100;
        if (after > before)
        {
            return 1;
        }
        if (after < before)
        {
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// 结算显示完后, 当前积分成为下次比较的积分
    /// </summary>
    public IEnumerator CheckIsUp()
    {
        yield return null;
        lastPoint = UserData.Instance.pvpPoint;
    }
}
