using System;
using RalbeTia.GameConfig;

/// <summary>
/// 登录时算出的活动状态: 注册后第几天 (8日登录礼包), 今天是否要弹出登录礼包/每日签到, 首周签到数据.
/// RMDEMO_Manager 在登录时设置, 活动界面读取和更新.
/// </summary>
public class ActivityManager : SparkSingleton<ActivityManager>
{
    /// <summary>
    /// 注册后的第几天 (注册当天为 1)
    /// </summary>
    public static int daysDruing;

    /// <summary>
    /// 今天的登录礼包还没领, 登录时要弹出
    /// </summary>
    public static bool isNeeedPopup;

    /// <summary>
    /// 今天的登录礼包可以领
    /// </summary>
    public static bool isAllowToDayActivtiy;

    /// <summary>
    /// 今天还没签到
    /// </summary>
    public bool IsNeedDailySign;

    /// <summary>
    /// 首周签到数据 (api/loginpackage/weeklogin), 第一次打开登录礼包时取得
    /// </summary>
    public FirstWeekSignData FirstWeekSignData;

    /// <summary>
    /// 两个时间之间隔了几天 (按日期算, 不看钟点)
    /// </summary>
    public static double GetDuringDays(DateTime start, DateTime end)
    {
        return (end.Date - start.Date).TotalDays;
    }
}
