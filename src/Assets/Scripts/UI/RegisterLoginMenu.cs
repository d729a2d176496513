/*
 * Login menu that fills the account field with the last used passport or the device id, then hands
 * the chosen passport to the SDK login. The login button uses the trimmed field text, and a second
 * button takes an id from a "+ID" command-line argument. Once a passport is set, the menu destroys
 * itself and reports itself finished through IsEventFinished.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System.Text;
using System;
using System.Linq;

public class RegisterLoginMenu : MenuBase, IWaitEvent
{

    public UIInput input;

    LobbyClient  lobby;
    string lastLoginUser;

    public ValnetorSDK sdk;
    bool closed=false;
        
    #region override function
    public override void onStart()
    {
        base.onStart();
        startSet();

    }

    void startSet()
    {
        // PlayerPrefs returns an empty string for a missing key, so a first run falls back to the
        // device identifier.
        if (PlayerPrefs.GetString("lastUser") == string.Empty)
        {
            //实际发包的时候要用设备ID当作input防止关闭游戏
            input.label.text = SystemInfo.deviceUniqueIdentifier;
        }
        else
        {
            lastLoginUser = PlayerPrefs.GetString("lastUser");
            Debug.Log("lastLoginUser" + lastLoginUser);
            input.label.text = lastLoginUser;

        }
    }

    public override void OnClick(GameObject btn)
    {

        switch (btn.name)
        {
            case "loginBtn":
                checkPassport();
                break;
            case "BtnAddID"://测试专用 用来直接以自定义ID登陆账号
                var clArgs = Environment.GetCommandLineArgs();
                string passport;
                if (clArgs!=null)
                {
                    // SingleOrDefault throws if more than one argument starts with "+ID". If none
                    // does, the device id is used.
                    var idStr = clArgs.SingleOrDefault(s => s.StartsWith("+ID"));
                    if (idStr != null)
                    {
                        // For example, "+ID:abc" gives "abc". With no colon, IndexOf returns -1,
                        // so the whole argument is used.
                        passport = idStr.Substring(idStr.IndexOf(":") + 1);
                        Debug.Log("passport1" + passport);
                    }
                    else
                    {
                        passport = SystemInfo.deviceUniqueIdentifier;
                        Debug.Log("passport" + passport);
                    }
                }
                else
                {
                    passport = SystemInfo.deviceUniqueIdentifier;
                    Debug.Log("passport2" + passport);
                }
                setPassport(passport);
                break;
        }
    }

    #endregion
    
    #region interface

    /// <summary>
    /// Returns true once setPassport has run.
    /// </summary>
    public bool IsEventFinished(object evt)
    {
        return closed;
    }

    private void checkPassport()
    {
        // Null or empty text shows a popup and stops. Otherwise the text is trimmed before use.
        if (input.label.text == null || input.label.text == string.Empty)
        {
            URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "用户名不能为空", null);
            return;
        }
        setPassport(input.label.text.Trim());
    }

    private void setPassport(string passport)
    {

        ValnetorSDK hSdk = SparkSingleton<SparkSDKManager>.Instance.sdk as ValnetorSDK;

        // Saved only when it differs from the remembered user, so the next startSet shows this
        // passport.
        if (lastLoginUser != passport)
        {
            lastLoginUser = passport;
            PlayerPrefs.SetString("lastUser", lastLoginUser);
        }

        // The menu is destroyed and closed is set before doLogin is called, so IsEventFinished
        // already returns true during login.
        DestroyObject();
        closed = true;
        hSdk.doLogin(passport);
    }
    #endregion
}
