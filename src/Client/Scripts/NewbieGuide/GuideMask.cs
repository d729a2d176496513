using UnityEngine;
using System.Collections.Generic;

// The mask of the old newbie guide, driven step by step by GuideUtils: a full-screen click catcher over the UI that
// lets through only the buttons the step brightens, with the step's tips and story. A step ends with a click: on the
// mask for a story or click step, on a brightened button for a button step (the clicks HandleEvent wires). Then the
// story step is finished for WaitSetps and the step named next (a story tag) follows; without one the mask hides.
public class GuideMask : MonoBehaviour
{
	private static GuideMask instance;

	public static GuideMask Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("GuideMask").AddComponent<GuideMask>();
			}
			return instance;
		}
	}

	private GameObject mask;
	private UILabel tipsLabel;
	private UILabel storyLabel;
	private bool clickMaskToGoOn;
	private string nextStep;
	private List<GameObject> brightBtns = new List<GameObject>();

	void Awake()
	{
		mask = new GameObject("mask");
		mask.setParent(transform);
		mask.AddComponent<BoxCollider>();
		tipsLabel = new GameObject("tips").AddComponent<UILabel>();
		tipsLabel.gameObject.setParent(transform);
		storyLabel = new GameObject("story").AddComponent<UILabel>();
		storyLabel.gameObject.setParent(transform);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void ShowGuideMask()
	{
		gameObject.SetActive(true);
		mask.SetActive(true);
	}

	public void ShowMask()
	{
		ShowGuideMask();
	}

	public void HideMask()
	{
		Hiden();
		gameObject.SetActive(false);
	}

	// Clears what the last step showed, before the next one is set up.
	public void Hiden()
	{
		tipsLabel.gameObject.SetActive(false);
		storyLabel.gameObject.SetActive(false);
		clickMaskToGoOn = false;
		nextStep = null;
		brightBtns.Clear();
	}

	// Wires the clicks that end the step.
	public void HandleEvent()
	{
		UIEventListener.Get(mask).onClick = OnMaskClick;
		foreach (GameObject btn in brightBtns)
		{
			UIEventListener.Get(btn).onClick += OnBrightBtnClick;
		}
	}

	public void HandleStoryCom(string _storyTag)
	{
		storyLabel.gameObject.SetActive(true);
		storyLabel.text = _storyTag;
		clickMaskToGoOn = true;
		StoryBoardManager.Instance.PlayStory(_storyTag);
		WaitSetps.Instance.StartStoryStep();
	}

	public void HandleClickEventCom(string _nextStep)
	{
		nextStep = _nextStep;
		clickMaskToGoOn = true;
	}

	public void HandleBrightenBtnEvent(string _nextStep, string _insname, string _brightframe, string[] _brightBtns, string _tipFrame, string _tips)
	{
		nextStep = _nextStep;
		foreach (string name in _brightBtns)
		{
			GameObject btn = GameObject.Find(name);
			if (btn != null)
			{
				brightBtns.Add(btn);
			}
		}
		ShowTips(_tips);
	}

	public void HandleBrightenBtnAllEvent(string _nextStep, string _insname, UIWidget _brightUIWidget, string _tipFrame, string _tips, float _fScale, float _vOffset)
	{
		nextStep = _nextStep;
		if (_brightUIWidget != null)
		{
			brightBtns.Add(_brightUIWidget.gameObject);
		}
		ShowTips(_tips);
	}

	public void HandleTipInfoSinglEvent(string _tips, GameObject _brightBtn)
	{
		brightBtns.Add(_brightBtn);
		ShowTips(_tips);
	}

	// The marked image (_markName) of the menu is the button to click; with _clickNotClose set a click anywhere goes on.
	public void HandleClickImage(string _nextStep, GameObject _menuHasBrightBtn, int _menuUIDepth, string _markName, string _keyWindow, string _clickNotClose)
	{
		nextStep = _nextStep;
		GameObject image = _menuHasBrightBtn != null ? _menuHasBrightBtn.FindDescendant(_markName) : null;
		if (image != null)
		{
			brightBtns.Add(image);
		}
		clickMaskToGoOn = image == null || !string.IsNullOrEmpty(_clickNotClose);
	}

	// A finger over the open menu: nothing is blocked, a click anywhere goes on.
	public void HandleClickFingerTip(string _menuName, int _directionType)
	{
		clickMaskToGoOn = true;
		HandleEvent();
	}

	// _enableBtn is the one button let through (none: only the story of the next step, a click anywhere goes on);
	// the story text shows at _msgPos.
	public void HandleClickOther(string _enableBtn, int _menuDepth, string _NextStep, Vector3 _msgPos, Vector3 _MumuPos)
	{
		nextStep = _NextStep;
		GameObject btn = string.IsNullOrEmpty(_enableBtn) ? null : GameObject.Find(_enableBtn);
		if (btn != null)
		{
			brightBtns.Add(btn);
			HandleEvent();
		}
		else
		{
			clickMaskToGoOn = true;
		}
		storyLabel.cachedTransform.localPosition = _msgPos;
	}

	public void HandleClickOtherTest(string _story, string _step, string _NextStep, GameObject _testBtn, GameObject _nextBtn, Vector3 _msgPos, Vector3 _MumuPos)
	{
		if (!string.IsNullOrEmpty(_story))
		{
			HandleStoryCom(_story);
		}
		nextStep = _NextStep;
		clickMaskToGoOn = _testBtn == null;
		if (_testBtn != null)
		{
			brightBtns.Add(_testBtn);
		}
		storyLabel.cachedTransform.localPosition = _msgPos;
		HandleEvent();
	}

	private void ShowTips(string _tips)
	{
		tipsLabel.gameObject.SetActive(!string.IsNullOrEmpty(_tips));
		tipsLabel.text = _tips;
	}

	private void OnMaskClick(GameObject go)
	{
		if (clickMaskToGoOn)
		{
			FinishStep();
		}
	}

	private void OnBrightBtnClick(GameObject btn)
	{
		UIEventListener.Get(btn).onClick -= OnBrightBtnClick;
		if (brightBtns.Contains(btn))
		{
			FinishStep();
		}
	}

	private void FinishStep()
	{
		string next = nextStep;
		StoryBoardManager.Instance.EndStory();
		WaitSetps.Instance.FinishStoryStep();
		Hiden();
		if (!string.IsNullOrEmpty(next))
		{
			HandleStoryCom(next);
		}
		else
		{
			HideMask();
		}
	}
}
