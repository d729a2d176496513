/*
 * PVP loading screen. InitTips resets the slider, hooks PreLoadManager's per-resource progress
 * callback and starts the animated dots. It also loads an optional tips prefab chosen by map name.
 * Resource progress fills only the first 90% of the slider; RacePrepearFinish fills the rest and
 * closes the screen after one second, and unpopMe hides the tips instance.
 */
using System.Collections;
using UnityEngine;
using System;
using Spark;
using System.Collections.Generic;

public class LoadingMenuPVP : MenuBase
{
    public Action<float> onResLoad;

    public UISlider _uiSlider;
    public UILabel loadText;
    public Transform mTipsHolder;
    public GameObject mTipsBg;

    public void InitTips(string mapName, Action<float> onResLoad = null)
    {
        this.onResLoad = onResLoad;
        _uiSlider.value = 0f;
        PreLoadManager.Instance.OnOneResLoad = OnOneResLoad;
        StartCoroutine(SetLoadingTitle());

        string tipsPath = PVPTipsConfig.Instance.get(mapName);
        if (string.IsNullOrEmpty(tipsPath))
        {
            mTipsBg.SetActive(false);            
        }
        else
        {
            // The cloned tips object is kept in tipGo so unpopMe can hide it.
            tipGo = SparkExtensions.Clone((GameObject)Resources.Load("Client/UI720/Tips/" + tipsPath));
            tipGo.setParent(mTipsHolder);
        }
    }

    float AllResourcePropress = 0.9f;
    /// <summary>
    /// Forwards the raw progress to onResLoad before scaling it.
    /// </summary>
    void OnOneResLoad(float progress)
    {
        Spark.SparkLog.Log("progress report:" + progress);
        if (onResLoad != null)
        {
            onResLoad(progress);
        }
        progress = progress * AllResourcePropress;
        // Scales progress into the first 90%, e.g. 0.5 becomes 0.45. The speed is six times the
        // remaining gap, so with the slider at 0.3 the speed is 0.9 and larger gaps animate
        // faster.
        float speed = 6 * (progress - _uiSlider.value) * 1;

        _uiSlider.LerpToValue(progress, speed);
    }

    bool racePrepearFinish = false;
    public void RacePrepearFinish()
    {
        SparkLog.Log("RacePrepearFinish,time=" + Time.realtimeSinceStartup);
        URTCPClient.Instance.SendLog("RacePrepearFinish,time=" + Time.realtimeSinceStartup);
        StartCoroutine(StartRace());

        // Animates to full at speed 1 while StartRace waits one second before closing.
        _uiSlider.LerpToValue(1, 1);
        racePrepearFinish = true;
    }

    IEnumerator StartRace()
    {
        yield return new WaitForSeconds(1);

        unpopMe();
    }

    public override void unpopMe()
    {
        base.unpopMe();
        if (tipGo != null)
        {
            tipGo.SetActive(false);
        }
    }

    /// <summary>
    /// Cycles the label from one to six dots, adding one every 0.5 s and then starting again at
    /// one; it runs until the menu's coroutines stop.
    /// </summary>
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
            else {
                loadString += ".";
                count ++;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    Coroutine loadResource;
    GameObject tipGo;
}
