using UnityEngine;

// The WeChat page (menu "WeChatMenu", from the main menu's btnWeChat): shows the game's public account to follow;
// btnClose (or the back button) closes it.
public class WeChatMenu : URMenuBase
{
    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable) return;
        base.OnClick(btn);
        if (btn.name == "btnClose")
        {
            unpopMe();
        }
    }
}
