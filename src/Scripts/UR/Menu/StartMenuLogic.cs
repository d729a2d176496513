/*
 * Loads each path in resoures and then two fixed UI prefabs, moving the slider toward the share of
 * loads done after each one. After a short pause it invokes onFinished. Copies of the list assets
 * are destroyed unless isInstantiateObj is set. The dot animation runs alongside the loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StartMenuLogic : MenuBase
{
    /// <summary>
    /// Invoked once, after all loads and the final pause, if it is set.
    /// </summary>
    public System.Action onFinished;

    public bool isInstantiateObj=false;

    public UISlider _uiSlider;
    public UILabel loadText;

    public List<string> resoures = new List<string>();
    /// <summary>
    /// These load after the list and count toward the progress denominator. They are awaited but
    /// never instantiated.
    /// </summary>
    private string[] otherResouse = new string[2]{"Client/UI720/MainMenu",
                                                    "Client/UI720/UpperBar"};

	private ResourceRequest _obj;
    private int resourceLoadedIndex;

    [HideInInspector]
    public int level;
	[HideInInspector]
	public bool isShowCenterTextTip = false;

    public GameObject loginBtn;
    public GameObject loadingPanel;

    private void InitTips()
    {
        if (isShowCenterTextTip)
        {
        }
    }

    public override void unpopMe()
    {
        base.unpopMe();
    }

    public override void onStart()
    {
        base.onStart();

        _uiSlider.value = 0.0f;
        StartCoroutine(SetLoadingTitle());
        StartCoroutine(LoadResources());
		InitTips();
    }
	
	IEnumerator LoadResources()
	{
		yield return null;

        for (int i = 0; i < resoures.Count; i++)
        {
            resourceLoadedIndex = i;
            _obj = Resources.LoadAsync(resoures[i]);
            yield return _obj;
            GameObject go = Instantiate(_obj.asset) as GameObject;
            // When this is true, the instantiated copy stays in the scene.
            if (isInstantiateObj == false)
            {
                Destroy(go);
            }
            
            // Example: 3 list entries plus 2 fixed paths gives a denominator of 5, so index 0
            // gives 0.2 and index 2 gives 0.6.
            float toProgress = (float)(resourceLoadedIndex + 1) / (float)(resoures.Count + otherResouse.Length);
            Debug.Log("toProgress=" + toProgress);
            _uiSlider.LerpToValue(toProgress, 0.5f);
        }

        for (int i = 0; i < otherResouse.Length; i++)
        {
            // Example with 3 list entries: the index starts at 2, giving 4/5 = 0.8 on the first
            // pass. It then becomes 3, giving 5/5 = 1 on the second pass.
            resourceLoadedIndex = resourceLoadedIndex + i;
            _obj = Resources.LoadAsync(otherResouse[i]);
            yield return _obj;
            float toProgress = (float)(resourceLoadedIndex + 2) / (float)(resoures.Count + otherResouse.Length);
            Debug.Log("toProgress a=" + toProgress);
            _uiSlider.LerpToValue(toProgress, 0.5f);
        }

        // The pause matches the 0.5 s lerp, so the bar can reach its target before the callback.
        yield return new WaitForSeconds(0.5f);
        if (this.onFinished != null)
        {
            this.onFinished();
        }
    }
	
	IEnumerator SetLoadingTitle()
    {
		string loadingText = ".";
		int count = 1;
        while(true)
        {
            loadText.text = loadingText;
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

}
