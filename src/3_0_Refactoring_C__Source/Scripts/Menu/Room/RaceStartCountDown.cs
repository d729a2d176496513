/*
 * Shows a countdown on a label until a start time in milliseconds, then shows GO! and calls a
 * callback. countDownTo starts the count coroutine, or calls the callback at once if that time has
 * passed. DisableCount stops the coroutine and hides the label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MS.Utility;

public class RaceStartCountDown : SparkBehaviour
{
    UILabel lblCount;
    ulong startTime;

    [HideInInspector]
    public int fontSize = 100;

    public bool IsAgnoreTimeScale = true;

    public Action onFinished;

    public TweenAlpha ta;
    public TweenScale ts;

    ulong synTime 
    {
        get
        {
            // The cast applies before multiplying, so the PVE clock advances in whole-second steps
            // of 1000 ms.
            return SparkSingleton<ClientBattleManager>.Instance.IsPVE ? (ulong)Time.realtimeSinceStartup * 1000 : uLink.Network.timeInMillis;
        }
    }

	void Start ()
    {
        lblCount = GetComponent<UILabel>();
	}

    public void DisableCount()
    {
        // Stopping by name matches the string form passed to StartCoroutine.
        StopCoroutine("count");
        lblCount.alpha = 0;
        lblCount.text = string.Empty;
    }

    public void countDownTo(ulong startTime, Action onCountdownFinished)
    {
        Spark.SparkLog.Log("start count down to " + startTime);
        this.startTime = startTime;
        onFinished = onCountdownFinished;

        if (startTime > synTime)
            StartCoroutine("count");
        else
            onCountdownFinished();
    }

    IEnumerator count()
    {
        // If startTime is 3500 ms ahead, i is 3 and the first wait is 0.5 s; the label then shows
        // 3, 2, 1 and GO! one second apart.
        var ttt = (int)(startTime - (synTime));
        int i = ttt / 1000;
        Spark.SparkLog.Log("syn time = " + synTime);
        yield return this.WaitForRealSeconds((float)((startTime - synTime) % 1000)/1000);
        while (i >= 0)
        {
            if (i > 0)
                lblCount.text = i.ToString();
            else
                lblCount.text = "GO!";

            lblCount.alpha = 1;
            cachedTransform.localScale = Vector3.one*1;

            // The callback runs on the GO! step, before that step's fade and scale tweens start.
            if (i <= 0 && onFinished != null)
                onFinished();
                
            ta = TweenAlpha.Begin(cachedGameObject, 1, 0);

            ts = TweenScale.Begin(cachedGameObject, 1, Vector2.one * 2);
            yield return this.WaitForRealSeconds(1);
            i--;
        }
    }
}
