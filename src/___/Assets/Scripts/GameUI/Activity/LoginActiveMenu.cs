/*
 * Popup menu whose only behaviour of its own is closing itself when the button named btnClose is
 * clicked, after the base click handling runs.
 */
using UnityEngine;
using Spark;
using RalbeTia.Models;

public class LoginActiveMenu : URMenuBase , IPopupMenu
{
    public bool IsPopup { get; set; }
    public override void OnClick(UnityEngine.GameObject btn)
    {
        base.OnClick(btn);
        if (btn.name == "btnClose")
        {
            unpopMe();
        }
    }
}
