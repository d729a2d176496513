/*
 * Scene loading screen. onStart starts the dot animation and InitTips, which can first show an
 * image tip menu before LoadResources begins. LoadResources loads sceneName asynchronously,
 * holding activation until Unity reports 0.9, shows that on the first 70% of the slider, then lets
 * the scene activate and calls onFinished. The remaining 30% follows OnPreloadProgress, and at
 * progress 1 the slider fills and the menu closes together with the tip menu.
 */
using UnityEngine;
using System.Collections;
using System;

public class LoadingSceneMenuLogic : MenuBase
{

    public Action onFinished;
    private AsyncOperation async;

    [HideInInspector]
    public string sceneName;
    [HideInInspector]
    public int level;

    [HideInInspector]
    public bool isShowCenterTextTip;

    [HideInInspector]
    public bool isShowImgTipMenu;

    public UISlider _uiSlider;
    public UILabel loadText;

    private TipMenuBeforeBattle imgMenu; 

    /// <summary>
    /// The slider share for scene loading; the rest belongs to preload progress.
    /// </summary>
    static float MAX_PREGRESS = 0.7f;
    public override void onStart()
    {
        base.onStart();
        _uiSlider.value = 0f;
        StartCoroutine(SetLoadingTitle());
        StartCoroutine(InitTips());
    }

    IEnumerator SetLoadingTitle() {
        string loadString = ".";
        int count = 1;
        while (true)
        {
            loadText.text = loadString;
            if (count == 6)
            {
                loadString = ".";
                count = 1;
            }
            else
            {
                loadString += ".";
                count++;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator InitTips()
    {
        if (isShowCenterTextTip)
        {
            // Each tip flag is cleared once used, so the tip is not shown again on a later load
            // that reuses this object.
            isShowCenterTextTip = false;
            yield return null; 
            StartCoroutine(LoadResources());
        }
        else if (isShowImgTipMenu)
        {
            imgMenu = UIManager.Instance.popMenu<TipMenuBeforeBattle>("TipsMenuBeforeBattle", true);
            // Waits for the tip menu's random tip setup before the scene load starts.
            yield return imgMenu.StartCoroutine(imgMenu.InitRandomTip());
            
            isShowImgTipMenu = false;
            StartCoroutine(LoadResources());
        }
        else {
            StartCoroutine(LoadResources());
        }
        
    }

    IEnumerator LoadResources()
    {
        yield return null;
        float toProgress = 0f;
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
        async.allowSceneActivation = false;
        // With allowSceneActivation false, Unity's progress stops at 0.9, so this loop exits
        // there, e.g. progress 0.45 sets the slider to 0.315.
        while (async.progress < 0.9f)
        {
            _uiSlider.value = async.progress * MAX_PREGRESS;
            yield return null;
        }
        async.allowSceneActivation = true;

        toProgress = MAX_PREGRESS;
        yield return _uiSlider.LerpToValue(MAX_PREGRESS, 2);

        if (onFinished != null)
        {
            onFinished();
        }
    }

    public void OnPreloadProgress(float progress, Action OnUnpop)
    {
        // Maps preload progress into the last 30%, e.g. 0.5 gives 0.7 + 0.5 * 0.3 = 0.85, with a
        // speed of six times the gap.
        float toProgress = MAX_PREGRESS + progress*(1-MAX_PREGRESS);
        float speed = 6 * (toProgress - _uiSlider.value) * 1;

        // A target of 1 is left to preloadFinish, which fills the slider before closing.
        if (toProgress < 1)
        {
            _uiSlider.LerpToValue(toProgress, speed);
        }
        
        if (progress >= 1)
        {
            StartCoroutine(preloadFinish(OnUnpop));
        }
    }

    IEnumerator preloadFinish(Action onUnpop)
    {
        yield return _uiSlider.LerpToValue(1, 1);
        unpopMe();

        if (onUnpop != null)
        {
            onUnpop();
        }
    }
    /// <summary>
    /// Also closes the image tip menu opened by InitTips.
    /// </summary>
    public override void unpopMe()
    {
        base.unpopMe();
        if (imgMenu != null)
        {
            imgMenu.unpopMe();
        }
    }
}
