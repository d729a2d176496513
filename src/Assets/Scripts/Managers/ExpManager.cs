/*
 * Experience is banked in addedExp and moves into UserData only through CheckAndPopLevelUpMenu,
 * which callers run as a coroutine; the level-up event and the menu both happen inside that call.
 */
using System;
using System.Collections;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

/// <summary>
/// 账号经验: 奖励里的经验 (10007) 先记下 (ExpAdd), 到界面合适的时候 (CheckAndPopLevelUpMenu) 才加到 UserData 上;
/// 升级时发出 EVENT_ON_LEVEL_UP (参数: 升了几级), 弹出升级界面 UpgradeMenu 并等它关闭.
/// </summary>
public class ExpManager : SparkSingleton<ExpManager>
{
    public static object EVENT_ON_LEVEL_UP = new object();

    private int addedExp;

    public void Init()
    {
        addedExp = 0;
    }

    public void ExpAdd(int exp)
    {
        addedExp += exp;
    }

    /// <summary>
    /// 得到了但还没加到 UserData.exp 上的经验
    /// </summary>
    public int GetAddedExp()
    {
        return addedExp;
    }

    /// <summary>
    /// 等 delay 秒后把记下的经验加上, 升级了就弹出升级界面并等它关闭; 最后调用 onFinished
    /// </summary>
    public IEnumerator CheckAndPopLevelUpMenu(float delay = 0f, Action onFinished = null)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        UserData user = UserData.Instance;
        user.exp += addedExp;
        // Cleared before any wait, so experience added while the menu is open stays banked for the
        // next call.
        addedExp = 0;

        int oldLevel = user.level;
        AccountLevelConfig config = AccountLevelConfig.Instance;
        // exp is not reduced here, so it is compared as a running total: at level 3, with exp
        // reaching GetExp(3) and GetExp(4) but not GetExp(5), the loop stops at level 5 and the
        // event gets 2; it also stops at a level whose GetLevelUpExp is 0 or less.
        while (config.GetLevelUpExp(user.level) > 0 && user.exp >= config.GetExp(user.level))
        {
            user.level++;
        }

        if (user.level > oldLevel)
        {
            this.PostEvent(EVENT_ON_LEVEL_UP, "onLevelUp", user.level - oldLevel);
            UpgradeMenu menu = SparkSingleton<UIManager>.Instance.popMenu<UpgradeMenu>("UpgradeMenu");
            yield return StartCoroutine(EventWaiter.Wait(menu));
        }

        if (onFinished != null)
        {
            onFinished();
        }
    }
}
