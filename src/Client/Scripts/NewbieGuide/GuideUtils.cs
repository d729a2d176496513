/*
 * Drives newbie-guide steps by forwarding each request to the GuideMask singleton. Most methods
 * follow one pattern: show the guide mask, call Hiden, set up the step on the mask, then call
 * HandleEvent when there is a next step or story. The two story-list methods play stories one
 * after another as coroutines and set isListFinish when the last one is done. The component lives
 * on a GameObject that Instance creates on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GuideUtils : MonoBehaviour 
{
	private static GuideUtils instance;
	
	public  static GuideUtils Instance
	{
		get 
		{
			// The first access creates a new GameObject named GuideUtils carrying this component;
			// after HidenMask clears the field, the next access creates another one.
			if(instance == null)
			{
				GameObject guidemask = new GameObject("GuideUtils");
				instance = guidemask.AddComponent<GuideUtils>();
			}
			return instance;
		}
	}

	public IEnumerator ShowStoryAndWait(string[] _storyConfigs)
	{
		isListFinish = false;
		// Each story waits for WaitStoryStepFinish before the next one starts; isListFinish
		// becomes true only after the last story.
		for(int i = 0; i < _storyConfigs.Length; i++)
		{
			GuideMask mask = GuideMask.Instance;
			if(mask == null)
			{
				mask = GuideMask.Instance;
			}
			mask.ShowGuideMask();
			mask.HandleEvent();
			mask.HandleStoryCom(_storyConfigs[i]);
			yield return StartCoroutine(WaitSetps.Instance.WaitStoryStepFinish());
		}
		isListFinish = true;
	}



	public void ShowMask()
	{
		GuideMask.Instance.ShowMask();
	}

	public void HidenMask()
	{
		// Does nothing when no instance exists; otherwise it hides the mask and clears the
		// reference.
		if (instance != null)
		{
			GuideMask.Instance.HideMask();
			instance = null;
		}

	}

#region story

	public void HandleMask(string _storyConfigs)
	{
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		
		if (!string.IsNullOrEmpty(_storyConfigs))
		{
			Debug.Log("lala:" + _storyConfigs);
			mask.HandleStoryCom(_storyConfigs);
			mask.HandleEvent();
		}
	}

	public void HandleClickEvent(string _nextStep)
	{
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		
		if (!string.IsNullOrEmpty(_nextStep))
		{
			mask.HandleClickEventCom(_nextStep);
			mask.HandleEvent();
		}
	}

	public void HandleBrightenBtnEvent(string _nextStep, string _insname, string _brightframe, string[] _brightBtns, string _tipFrame, string _tips, int _uiDepth)
	{
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		// A negative depth leaves the current menu depth unchanged.
		if (_uiDepth >= 0)
		{
			MenuBase.SetCurMenuDepth(_uiDepth);
		}

		// When a mark name is given and the prefab loads, Instance afterwards refers to the
		// GuideUtils on the cloned MarkIns child.
		if (!string.IsNullOrEmpty(_insname)){
			GameObject Markins = Resources.Load<GameObject>("NewbieGuide/Marks/MarkIns");
			if (Markins != null)
			{
				instance = NGUITools.AddChild(gameObject, Markins).GetComponent<GuideUtils>();
			}
		}
		
		// Without a next step the mask is shown, but no brighten step is set up and HandleEvent is
		// not called.
		if (!string.IsNullOrEmpty(_nextStep))
		{
			mask.HandleBrightenBtnEvent(_nextStep, _insname, _brightframe, _brightBtns, _tipFrame, _tips);
			mask.HandleEvent();
		}
	}
	public void HandleBrightenBtnAllEvent(string _nextStep, string _insname, UIWidget _brightUIWidget, string _tipFrame ,string _tips, float _fScale = 1.0f, float _vOffset = 0)
	{
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		
		if (!string.IsNullOrEmpty(_insname)){
			GameObject Markins = Resources.Load<GameObject>("NewbieGuide/Marks/MarkIns");
			if (Markins != null)
			{
				instance = NGUITools.AddChild(gameObject, Markins).GetComponent<GuideUtils>();
			}
		}
		
		if (!string.IsNullOrEmpty(_nextStep))
		{
			mask.HandleBrightenBtnAllEvent(_nextStep, _insname, _brightUIWidget, _tipFrame, _tips, _fScale, _vOffset);
			mask.HandleEvent();
		}
	}

	public void HandleTipInfoEvent(string _story, string _tips, GameObject _brightBtn, int _menuDepth)
	{
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		
		if (!string.IsNullOrEmpty(_story))
		{
			mask.HandleStoryCom(_story);
		}
		// The story plays whenever one is given, but the tip step and HandleEvent need both tip
		// text and a button.
		if (!string.IsNullOrEmpty(_tips) && _brightBtn !=  null)
		{
			mask.HandleTipInfoSinglEvent(_tips, _brightBtn);
			mask.HandleEvent();
		}
	}

	public void HandleStoryAndWait(params string[] _story)
	{
		isListFinish = false;
		// Returns at once; isListFinish turns true only when the coroutine has played every story.
		StartCoroutine(HandleStoryAndWaitCom(_story));
	}

	bool isListFinish = false;

	IEnumerator HandleStoryAndWaitCom(params string[] _story)
	{
		for(int i = 0; i < _story.Length; i++)
		{
			GuideMask mask = GuideMask.Instance;
			if(mask == null)
			{
				mask = GuideMask.Instance;
			}
			mask.ShowGuideMask();
			mask.Hiden();
			mask.HandleEvent();
			mask.HandleStoryCom(_story[i]);
			// Polls each frame until the storyboard reports it is paused, then waits one more
			// frame before starting the next story.
			while(!StoryBoardManager.Instance.IntroPausing)
			{
				yield return null;
			}
			yield return 0;
		}
		isListFinish = true;
	}
#endregion


#region //onImageclick
	public void HandleClickImage(string _nextStep, GameObject _menuHasBrightBtn, int _menuUIDepth, string _markName, string _keyWindow, string _clickNotClose)
	{
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		// Unlike HandleClickOther, a depth of 0 is applied here; only negative values skip it.
		if (_menuUIDepth >= 0)
		{
			MenuBase.SetCurMenuDepth(_menuUIDepth);
		}
		
		mask.HandleClickImage(_nextStep, _menuHasBrightBtn, _menuUIDepth, _markName, _keyWindow, _clickNotClose);
		mask.HandleEvent();
		
	}
	public void HandleClickFingerTip(string _menuName, int _directionType = 1)
	{
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		// No HandleEvent call follows, unlike most of the other handlers.
		mask.HandleClickFingerTip(_menuName, _directionType);
	}


#endregion
	
#region 显示强引导.
	public void HandleClickOther(string _enableBtn, int _menuDepth, string _NextStep, Vector3 _msgPos, Vector3 _MumuPos)
	{
		
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		
		// A depth of 0 is not applied here; only positive depths are.
		if (_menuDepth > 0)
		{
			MenuBase.SetCurMenuDepth(_menuDepth);
		}
		
		// Either value may be empty, and the mask receives an empty string for the missing one;
		// with neither value, no click step is set up at all.
		if(!string.IsNullOrEmpty(_enableBtn)  && !string.IsNullOrEmpty(_NextStep)) //允许点击Ngui 及 下一步需要执行流程
		{
			mask.HandleClickOther(_enableBtn, _menuDepth, _NextStep, _msgPos, _MumuPos);
		}
		else if(!string.IsNullOrEmpty(_enableBtn)) //允许点击NGUI
		{
			mask.HandleClickOther(_enableBtn, _menuDepth, "", _msgPos, _MumuPos);
			
		}
		else if (!string.IsNullOrEmpty(_NextStep))	//只有剧情，没有mask
		{
			mask.HandleClickOther("", _menuDepth, _NextStep, _msgPos, _MumuPos);
		}
		
		// HandleEvent runs only when a next step exists, so a step that only enables a button does
		// not start it.
		if (!string.IsNullOrEmpty(_NextStep))
		{
			mask.HandleEvent();
		}
	}
	
	public void HandleClickOtherTest(string _story, string _step, string _NextStep, GameObject _testBtn, GameObject _nextBtn, Vector3 _msgPos, Vector3 _MumuPos)
	{
		
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		
		// Forwards every argument unchanged and makes no HandleEvent call.
		mask.HandleClickOtherTest(_story, _step, _NextStep, _testBtn, _nextBtn, _msgPos, _MumuPos);
	}
	
	
	
	#endregion //显示强引导.
	
#region 引导进入所有模块总入口
	
	public void HandleStoryCom(string _stoTag)
	{
		GuideMask mask = GuideMask.Instance;
		if(mask == null)
		{
			mask = GuideMask.Instance;
		}
		mask.ShowGuideMask();
		mask.Hiden();
		// Shows a single story with no HandleEvent call and no waiting.
		mask.HandleStoryCom(_stoTag);
		
	}

#endregion
}
