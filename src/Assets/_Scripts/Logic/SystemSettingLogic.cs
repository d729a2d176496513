/*
 * Shows the settings menu for music, sound and control mode. Each setting has a two-object array:
 * the object at index 0 shows the on state (or mode 0) and the object at index 1 shows the other
 * state. StartSet records the stored values as both current and initial. Clicks change only the
 * current copies. Confirm applies the current values, and Back writes the initial ones back.
 * OnDestroy always saves the config locally, and after Back it also asks the main menu to show its
 * weak guide.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using URProtoData;
using RestSharp.Extensions.MonoHttp;

public class SystemSettingLogic : URMenuBase
{
    public GameObject[] soundSetting;
    public GameObject[] musicSetting;
    public GameObject[] controlSetting;
    public GameObject btn_checkOrder;
    public UILabel ID;
    public UILabel Version;
    public UILabel logout_text;

    private int _musicVolume;
    private int _initMusicVolume;
    private int _soundVolume;
    private int _initSoundVolume;
    private int _controlMode;
    private int _initControlMode;
    /// <summary>
    /// Set only by the Back button, and read in OnDestroy to decide whether to trigger the main
    /// menu guide.
    /// </summary>
    private bool _isBackClicked;

    public override void onStart()
    {
        ID.text = "ID:" + RalbeTia.Models.UserData.Instance.id;
        Version.text = "当前版本：" + Application.version;
        // The order-check button is turned on only for the "tencent" channel; the menu does not
        // change it otherwise.
        if (SparkSDKManager.Instance.sdk.channelID == "tencent")
        {
            btn_checkOrder.SetActive(true);
        }
        if (SparkSDKManager.Instance.sdk.channelID == "ios")
        {
            logout_text.text = "退出游戏";
        }
        StartSet();
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch (btn.name)
        {
            // Button names have to match these case labels exactly; any other name falls through
            // to the base handler only.
            case "music":
                SetMusic();
                break;
            case "sound":
                SetSound();
                break;
            case "control":
                SetControl();
                break;
            case "btnBack":
                _isBackClicked = true;
                Apply(false);
                unpopMe();
                break;
            case "btnUpdate":
                SparkSDKManager.Instance.SendMessageToSDK("CallAndroid", "onGameUpdate");
                break;
            case "btnCheckOrder":
                SparkSDKManager.Instance.SendMessageToSDK("CallAndroid", "doCheckAndUpdateOrder");
                break;
            // The upper bar is destroyed before the SDK logout starts.
            case "btnLogOut":
                Destroy(UpperBarLogic.Instance.gameObject);
                SparkSDKManager.Instance.doLogout();
                break;
            case "btnConfirm":
                Apply(true);
                unpopMe();
                break;
        }
    }

    /// <summary>
    /// Volumes are reduced to on/off: any stored value above zero counts as 1. For example, a
    /// stored music volume of 0.4 becomes _musicVolume 1, and that is the value written back when
    /// Apply runs.
    /// </summary>
    void StartSet()
    {
        if (UserConfig.Instance.ControlMode == 0)
        {
            controlSetting[0].SetActive(true);
            controlSetting[1].SetActive(false);
        }
        else
        {
            controlSetting[1].SetActive(true);
            controlSetting[0].SetActive(false);
        }
        _initControlMode = _controlMode = UserConfig.Instance.ControlMode;

        if (UserConfig.Instance.GetBgmVolume() > 0)
        {
            musicSetting[0].SetActive(true);
            musicSetting[1].SetActive(false);
            _initMusicVolume=_musicVolume = 1;
        }
        else
        {
            musicSetting[1].SetActive(true);
            musicSetting[0].SetActive(false);
            _initMusicVolume = _musicVolume = 0;
        }

        if (UserConfig.Instance.GetSoundVolume() > 0)
        {
            soundSetting[0].SetActive(true);
            soundSetting[1].SetActive(false);
            _initSoundVolume=_soundVolume = 1;
        }
        else
        {
            soundSetting[1].SetActive(true);
            soundSetting[0].SetActive(false);
            _initSoundVolume = _soundVolume = 0;
        }
    }

    /// <summary>
    /// Only flips the pending value and its indicator. Nothing takes effect until Apply(true).
    /// </summary>
    void SetControl()
    {
        if (_controlMode == 0)
        {
            controlSetting[1].SetActive(true);
            controlSetting[0].SetActive(false);
            _controlMode = 1;
        }
        else
        {
            controlSetting[0].SetActive(true);
            controlSetting[1].SetActive(false);
            _controlMode = 0;

        }
    }
    void SetMusic()
    {
        if (_musicVolume > 0)
        {
            musicSetting[1].SetActive(true);
            musicSetting[0].SetActive(false);
            _musicVolume = 0;

        }
        else
        {
            musicSetting[0].SetActive(true);
            musicSetting[1].SetActive(false);
            _musicVolume = 1;
        }
    }

    void SetSound()
    {
        if (_soundVolume > 0)
        {
            soundSetting[1].SetActive(true);
            soundSetting[0].SetActive(false);
            _soundVolume = 0;
        }
        else
        {
            soundSetting[0].SetActive(true);
            soundSetting[1].SetActive(false);
            _soundVolume = 1;
        }
    }
    /// <summary>
    /// Back also goes through this method, so the 0/1 snapshot from StartSet is written to
    /// AudioManager and UserConfig even when the player cancels.
    /// </summary>
    void Apply(bool isApply)
    {
        if (isApply == true)
        {
            AudioManager.Instance.SetBgmVolume(_musicVolume);
            AudioManager.Instance.SetSoundVolume(_soundVolume);
            UserConfig.Instance.ControlMode = _controlMode;
        }
        else
        {
            AudioManager.Instance.SetBgmVolume(_initMusicVolume);
            AudioManager.Instance.SetSoundVolume(_initSoundVolume);
            UserConfig.Instance.ControlMode = _initControlMode;
        }
    }

    /// <summary>
    /// Saves UserConfig on every close, so Apply has already written the chosen or restored values
    /// before unpopMe leads here.
    /// </summary>
    void OnDestroy()
    {
        UserConfig.Instance.localSave();
        if (_isBackClicked)
        {
            MainMenuLogic2 mainMenu = UIManager.Instance.getMenu<MainMenuLogic2>();
            if (mainMenu != null)
            {
                mainMenu.PopWeakGuide();
            }
        }
    }
}
