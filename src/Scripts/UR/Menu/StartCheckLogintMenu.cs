/*
 * Preloads every path in resoures at start and keeps the slider and dot animation moving, then
 * shows the login button and logo and posts an event. Each load creates and destroys a throwaway
 * copy of the asset. LoadResources writes _obj and resourceLoadedIndex, and Update reads them to
 * creep the slider toward an estimate. SetLoadProgress clears _obj so that Update stops moving the
 * slider and SetLoadProgress can drive it alone. Clicks on the login buttons start the SDK login,
 * and the WX and QQ buttons first send a channel message.
 */
using UnityEngine;
using System.Collections;

public class StartCheckLogintMenu : MenuBase
{
    public string[] resoures;
    public UISlider _uiSlider;
    public UILabel loadText;

    private ResourceRequest _obj;
    private int resourceLoadedIndex;

    [HideInInspector]
    public int level;

    public GameObject tencentLoginBtn;

    private GameObject currentLoginButton; // Can be either m_btnLogin or tencentLoginBtn

    public UILabel m_loginInfo;

    public GameObject m_Slider;
    public GameObject m_Des;

    public GameObject m_Logo;

    public GameObject m_btnLogin;

    /// <summary>
    /// Both names hold the same string, so a listener for either one receives this event.
    /// </summary>
    public static string EVENT_SDK_ADJUST = "ShowButton";
    public static string EVENT_SDK_XY = "ShowButton";

    public override void onStart()
    {
        base.onStart();
        _uiSlider.value = 0.0f;
        StartCoroutine(LoadResources());
    }

    public void SwitchLoginButtons()
    {
        this.m_btnLogin.SetActive(!this.m_btnLogin.activeSelf);
        this.tencentLoginBtn.SetActive(!this.tencentLoginBtn.activeSelf);
        // If both buttons end up active, m_btnLogin is the one tracked.
        this.currentLoginButton = this.m_btnLogin.activeSelf ? this.m_btnLogin : this.tencentLoginBtn;
    }

    public override void OnClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "btnLogin":
                SparkSDKManager.Instance.doLogin();
                break;
            case "btnLoginWX":
            {
                SparkSDKManager.Instance.SendMessageToSDK("CallAndroidStatic",
                                                          "SetWX");
                SparkSDKManager.Instance.doLogin();
                break;
            }
            case "btnLoginQQ":
            {
                SparkSDKManager.Instance.SendMessageToSDK("CallAndroidStatic",
                                                          "SetQQ");
                SparkSDKManager.Instance.doLogin();
                break;
            }
        }
        // The logo is hidden after any click, including names that no case matches.
        m_Logo.SetActive(false);
    }

    void Update()
    {
        if (this._obj != null)
        {
            // Example: with 4 paths, index 1 and progress 0.5, the estimate is (1 + 0.5) / 4 =
            // 0.375. The slider rises 0.01 per frame until it reaches the estimate, and it stops
            // once the estimate hits 1.
            var fakeProgress = (float)(resourceLoadedIndex + this._obj.progress) / resoures.Length;
            if (_uiSlider.value < fakeProgress && fakeProgress < 1)
            {
                _uiSlider.value += 0.01f;
            }
        }
    }

    IEnumerator LoadResources()
    {
        StartCoroutine(SetLoadingTitle());
        yield return null;
        for (int i = 0; i < resoures.Length; i++)
        {
            resourceLoadedIndex = i;
            _obj = Resources.LoadAsync(resoures[i]);
            yield return _obj;
            // Each path must name a GameObject prefab, because the result is used without a null
            // check.
            GameObject go = Instantiate(_obj.asset) as GameObject;
            go.SetActive(false);
            Destroy(go);
        }
        float t = 0.0f;
        while (t < 1.0f)
        {
            // t grows by half the frame time, so the fill takes about two seconds. Lerping from
            // the current value with a growing t makes the slider land exactly on 1 when t reaches
            // 1.
            t += Time.deltaTime * 0.5f;
            _uiSlider.value = Mathf.Lerp(_uiSlider.value, 1.0f, t);
            yield return null;
        }

        m_btnLogin.SetActive(true);
        currentLoginButton = m_btnLogin;
        m_Des.SetActive(false);
        m_Slider.SetActive(false);
        m_Logo.SetActive(true);
        SparkNotificationExtension.PostEvent(this, EVENT_SDK_ADJUST, EVENT_SDK_ADJUST, null);
    }

    IEnumerator SetLoadingTitle()
    {
        string loadingText = ".";
        int count = 1;
        while(true)
        {
            loadText.text = loadingText;
            // Cycles from one to six dots, changing every 0.5 s. The loop never exits by itself.
            if (count == 6)
            {
                loadingText = ".";
                count = 1;
            }
            else
            {
                loadingText += ".";
                count++;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

	/// <summary>
	/// Passing true activates the button. Before LoadResources finishes, no button is tracked and
	/// the call does nothing.
	/// </summary>
	internal void setLoginBtnActive(bool hide) {
        if (currentLoginButton != null)
        {
            currentLoginButton.SetActive(hide);
        }
    }

    public void SetLoginInfo(string info)
    {
        this.m_loginInfo.cachedGameObject.SetActive(true);
        m_loginInfo.text = info;
	    _uiSlider.value = 0;

    }

    public void SetLoadProgress(float percent)
    {
        m_Logo.SetActive(true);
        m_Slider.SetActive(true);
        m_btnLogin.SetActive(false);
        m_Des.SetActive(false);
        // Clearing _obj stops Update from nudging the slider while it lerps to percent.
        this._obj = null;
        _uiSlider.LerpToValue(percent, 0.5f);
    }
}
