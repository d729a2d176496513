/*
 * Level-up popup that shows the next level and, as an IWaitEvent, reports finished once confirmed;
 * a static helper raises stale levels from experience without a popup.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

/// <summary>
/// 账号升级界面: ExpManager 在升级时弹出, 显示新的等级; 等待它的地方 (EventWaiter) 等到它关闭.
/// </summary>
public class UpgradeMenu : MenuBase, IWaitEvent
{
    public UILabel TxtLevel;

    private bool closed;

    public override void onStart()
    {
        base.onStart();
        // The label reads the new level only while UserData.level still holds the old one when the
        // menu starts.
        TxtLevel.text = (UserData.Instance.level + 1).ToString();
    }

    public override void OnClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "btnConfirm":
                closed = true;
                unpopMe();
                break;
        }
    }

    public bool IsEventFinished(object evt)
    {
        return closed;
    }

    /// <summary>
    /// 老用户: 累计经验已够升级却还停在旧等级的, 登录时直接按经验校正等级, 不再弹升级界面
    /// </summary>
    public static void NormaliseOldUserProcess()
    {
        UserData user = UserData.Instance;
        AccountLevelConfig config = AccountLevelConfig.Instance;
        // Stops at a level whose GetLevelUpExp is not positive. E.g. with GetExp(3) 100, GetExp(4)
        // 300 and exp 250, level goes from 3 to 4 and stops.
        while (config.GetLevelUpExp(user.level) > 0 && user.exp >= config.GetExp(user.level))
        {
            user.level++;
        }
    }
}
