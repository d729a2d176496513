/*
 * Runs the in-race HUD: it turns touch, drag and gamepad input into jump, prop, pet and black-man
 * skill actions on the controlled hero, and shows battle state on buttons, hero pads, run sliders
 * and effects. onStart lays out the buttons for the control mode, registers handlers with
 * NotificationCenter (Notification arguments) and SparkNotification (SparkEvent arguments), and
 * only then posts OnBattleMenuInitFinish. onPlayerTriggerStart later builds the run sliders and
 * hero pads and starts UpdateHeroProg, which re-ranks the pads every 0.2 s until PlayFinishEffect
 * stops it. Most handlers look heroes up in _DicHero2Pad and skip any hero that has no pad. Prop
 * icons go under the item buttons or, once isBlackUI is set, under the black-man skill buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using SimpleJSON;
using UnityEngine.SceneManagement;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// Overrides MenuBase's onStart, OnAwake, OnKeyDown, OnClick, OnDrag and OnDragEnd hooks; each
/// event handler further down is registered in onStart under a string equal to its method name.
/// </summary>
public class BattleMenuLogic : MenuBase
{
	/// <summary>
	/// Hero-to-pad map. A hero that is already a key is skipped by InitHeroRunSliderBar,
	/// InitHeroPad and OnShowRunSlider, which keeps addHeroPad's Dictionary.Add from ever seeing a
	/// duplicate. UpdateHeroPadSpeedLevel, OnMissileTargetSelect and ShowMissileAim2 index it
	/// directly, so the hero they get must already be a key.
	/// </summary>
	private Dictionary<Hero, UIShowHeroPad> _DicHero2Pad = new Dictionary<Hero, UIShowHeroPad>();
	/// <summary>
	/// PVElevel values for which InitEffect turns effectRain on; with PVElevel 9 the third entry
	/// matches and the rain is shown.
	/// </summary>
	private int[] effectRainLevel = new int[] { 4, 7, 9, 14, 19 };

	public Transform btnSkill;
	public Transform petImg;

	public GameObject m_petActiveEffect;
	public GameObject m_petEnergyFull;
	public UI2DSprite petAddSkill;
	public UI2DSprite petSkillIcon;
	public UI2DSprite m_petBtnCD;
	public UI2DSprite m_StaTip;
	public UILabel m_StaTipTextRed;
	public UILabel m_StaTipTextGreen;
	public Sprite progArrow;

	public Transform energyEffect;
	public Transform btnBlackEffectSkill3;
	public Transform speedUpEffect;
	public Transform smallCamera;
	public Transform btnItem;
	public UI2DSprite btnItemMask;
	public UI2DSprite btnItemMask1;
	public Transform btnItem1;
	public Transform btnJump;
	public Transform btnDrag;
	/// <summary>
	/// Checked first by OnKeyDown. startCountDown sets it from buttonEnabled, onPlayerTriggerStart
	/// sets it true and PlayFinishEffect sets it false.
	/// </summary>
	public bool isBtnEnable = true;

	public Transform btnItemLock;
	public Transform btnItemLock1;

	/// <summary>
	/// Read by InitEffect during onStart and by ActivePropGuide, so it has to be set before onStart
	/// for the rain effect to follow it.
	/// </summary>
	public int PVElevel { get; set; }
	public GameObject rankPadSample;

	public Animator bestRankAnimator;

	public GameObject lowHpEffect;
	public GameObject battleCautionBack;
	public Transform[] LeftHolder;
	public Transform[] RightHolder;
	public GameObject[] DragBtnArea;
	public UIShowStartBuff StartBuffCom;
	public GameObject[] BlackManCatchHolder;
	public GameObject m_WatchInRunner;
	public GameObject m_WatchInBlackMan;
	public GameObject m_VictoryCoinHolder;
	public GameObject m_VictoryCoin;
	public UILabel m_VictoryCoinTxt;
	public GameObject m_VictoryCoinSubEffect;
	public UI2DSprite m_VictoryCoinImg;
	public UIShowHeroRunSlider[] m_HeroRunSliders;
	public UIGrid m_HeroPadGrid;
	public UIShowHeroPad m_HeroPadPrefab;
	public UI2DSprite m_GotTaskIcon;
	public UILabel m_GotTaskValue;
	public GameObject m_itemIconChangeSkill;
	public GameObject m_missileAim;
	public GameObject m_missileAim2;
	public UIShowBlackSkillBtn m_BlackSkill1;
	public UIShowBlackSkillBtn m_BlackSkill2;
	public UIShowBlackSkillBtn m_BlackSkill3;
	public UI2DSprite m_transformPoint;
	public UI2DSprite m_SliderBarBg;
	private UIShowHeroPad playerPad;
	public UIShowStartEnergy m_centerEnergy;
	public UIShowStartEnergy m_leftEnergy;
	public GameObject effectRain;
	private UISlider ownerSlider;
	private Animator animator;
	private GameObject propIconObj;
	private GameObject propIconObj1;
	private bool _userActionDisabled;
	public RaceStartCountDown rsc;
	private Vector3 staTipInitPos;
	public GameObject TextShowName;
	public GameObject battleInfoPlane;
	/// <summary>
	/// Count of black-man track pads in use. OnBlackManTrack fills slot 0 when the count is 0 and
	/// slot 1 otherwise; OffBlackManTrack hides slot 0 when the count is 1 and slot 1 otherwise.
	/// </summary>
	private int assinedTrack;
	private IEnumerator currentCoroutineSlider;
	/// <summary>
	/// Chosen in onStart from the screen aspect ratio and applied to every pad that addHeroPad
	/// clones.
	/// </summary>
	private Vector3 _heroPadScale = Vector3.one;
	private string[] _speedUpEffectPath = new string[] { "Client/UI720/Effect/speed1", "Client/UI720/Effect/speed2", "Client/UI720/Effect/speed3", "Client/UI720/Effect/speedbest" };

	/// <summary>
	/// Setting it enables or disables the BoxCollider of every UIButton under this menu, inactive
	/// ones included, except btnPause, so pausing still works while input is blocked; each such
	/// button must carry a BoxCollider.
	/// </summary>
	public bool UserActionDisabled
	{
		get
		{
			return _userActionDisabled;
		}
		set
		{
			_userActionDisabled = value;
			var buttons = GetComponentsInChildren<UIButton>(true);
			foreach (var item in buttons)
			{
				if (item.name != "btnPause")
				{
					item.GetComponent<BoxCollider>().enabled = !value;
				}
			}
		}
	}

	public override void onStart()
	{
		// Allows several touches at once while the battle menu exists; OnDestroy sets it back to
		// false.
		UICamera.first.allowMultiTouch = true;
		// Every BoxCollider under the menu, inactive ones included, forwards drag and drag-end to
		// OnDrag and OnDragEnd, which act only on btnLeftDrag and btnRightDrag.
		var tfs = GetComponentsInChildren<BoxCollider>(true);
		foreach (var item in tfs)
		{
			var tempListener = UIEventListener.Get(item.gameObject);
			tempListener.onDrag += OnDrag;
			tempListener.onDragEnd += OnDragEnd;
		}

		// Cached for the mini-camera fade animations in SmallCameraFade, which therefore needs
		// onStart to have run.
		animator = GetComponent<Animator>();
		energyEffect.gameObject.SetActive(false);

		m_petBtnCD.fillAmount = 0f;
		staTipInitPos = m_StaTip.cachedTransform.localPosition;

		foreach (GameObject item in BlackManCatchHolder)
		{
			item.SetActive(false);
		}

		InitBtn();

		btnDrag.gameObject.SetActive(false);
		InitEffect();

		lowHpEffect.SetActive(false);

		battleCautionBack.SetActive(false);

		// The prefab stays hidden; addHeroPad activates each clone it makes.
		m_HeroPadPrefab.gameObject.SetActive(false);

		m_missileAim.SetActive(false);

		// NotificationCenter observers; the matching handlers read Notification.data and sometimes
		// Notification.sender.
		NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerPickUpPropEvt");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerUsePropEvt");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnRemoveProp");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnMissileTargetSelect");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueAdd");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerDie");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerFinishGame");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnSpeedUpEffectAdded");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnBtnItemEnable");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnBtnItemInit");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnBattleCaution");

		// IsPetVisible returns true, so the pet, pet-skill and fly-control observers are always
		// registered.
		if (IsPetVisible())
		{
			NotificationCenter.DefaultCenter().AddObserver(this, "OnSkillValueChange");
			NotificationCenter.DefaultCenter().AddObserver(this, "OnSkillValueAdd");
			NotificationCenter.DefaultCenter().AddObserver(this, "OnPetSkillValueChange");
			NotificationCenter.DefaultCenter().AddObserver(this, "OnFlyControlAdd");
			NotificationCenter.DefaultCenter().AddObserver(this, "OnFlyControlRemoved");
			NotificationCenter.DefaultCenter().AddObserver(this, "OnPetRemoved");
			NotificationCenter.DefaultCenter().AddObserver(this, "OnPetAdded");
		}

		NotificationCenter.DefaultCenter().AddObserver(this, "OnBlackManEnergyAdd");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnBlackManSkillValueChange");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnBtnItemMaskChange");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnBtnItemMaskChange1");
		NotificationCenter.DefaultCenter().AddObserver(this, "OnBlackManTrack");
		NotificationCenter.DefaultCenter().AddObserver(this, "OffBlackManTrack");

		// SparkNotification listeners; their handlers receive a SparkEvent and read e.arg or
		// e.sender.
		SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
		SparkNotification.Instance.AddListener(this, EvtType.OnBlackManWatchIn);
		SparkNotification.Instance.AddListener(this, EvtType.OnBlackManWatchOut);
		SparkNotification.Instance.AddListener(this, EvtType.OnVictoryCoinChange);
		SparkNotification.Instance.AddListener(this, EvtType.OnVictroyCoinChangeEffect);
		SparkNotification.Instance.AddListener(this, EvtType.OnCollectionItemActive);
		SparkNotification.Instance.AddListener(this, EvtType.OnShowRunSlider);
		SparkNotification.Instance.AddListener(this, EvtType.OnHeroPropState);
		SparkNotification.Instance.AddListener(this, EvtType.OnHeroCatched);
		SparkNotification.Instance.AddListener(this, EvtType.OnCollectionItemCountChange);
		SparkNotification.Instance.AddListener(this, EvtType.OnChangeBtnItemIcon);

		// Posted only after every observer and listener above is in place.
		SparkNotificationExtension.PostEvent(this, EvtType.OnBattleMenuInitFinish, "onBattleMnuInitFinish", null);

		CheckBtnSetDirecttion();
		// PVP uses a fixed 150 cell width. PVE compares the aspect ratio with 16:9 to two
		// decimals: 1920x1080 gives "1.78", equal to 16/9, so width 110 and scale 0.9; 2340x1080
		// gives "2.17", so width 90 and scale 0.725.
		if (!ClientBattleManager.Instance.IsPVE)
		{
			m_HeroPadGrid.cellWidth = 150;
		}
		else
		{
			float scale = (float)Screen.width / (float)Screen.height;
			if (scale.ToString("F2") != (16 * 1.0f / 9f).ToString("F2"))
			{
				m_HeroPadGrid.cellWidth = 90;
				_heroPadScale = new Vector3(0.725f, 0.725f, 0.725f);
			}
			else
			{
				m_HeroPadGrid.cellWidth = 110;
				_heroPadScale = new Vector3(0.9f, 0.9f, 0.9f);

			}
		}
        // In PVE this coroutine ends after its first 20 s wait.
        StartCoroutine(PopRandomMessage());
	}

	/// <summary>
	/// Works only in PVE normal mode outside teaching levels. It links a rank pad to the WandHolder
	/// child of each main-task AI hero, and does nothing when that list is null.
	/// </summary>
	private void InitRankPad()
	{
		if (ClientBattleManager.Instance.IsPVE && UserConfig.Instance.IsNormalMode)
		{
			if (PVELevelConfig.Instance.IsTeachLevel)
			{
				return;
			}

			List<AI> aiHeroes = PVEBattleInit.Instance.MainTaskHeros;
			if (aiHeroes != null)
			{
				for (int i = 0; i < aiHeroes.Count; i++)
				{
					LinkRankPad(aiHeroes[i], aiHeroes[i].cachedTransform.Find("WandHolder"));
				}
			}
		}
	}

	[HideInInspector]
	public List<RankPad> RankPads = new List<RankPad>();

	/// <summary>
	/// ControlMode 0 puts both item buttons, the skill button and the three black skills on
	/// LeftHolder 0 to 2, and jump on RightHolder 3 with drag area 0. Any other value mirrors this
	/// and uses drag area 1. Both holder arrays need at least four entries and DragBtnArea at least
	/// two.
	/// </summary>
	private void CheckBtnSetDirecttion()
	{
		if (UserConfig.Instance.ControlMode == 0)
		{
			btnItem.SetParent(LeftHolder[0]);
			btnItem1.SetParent(LeftHolder[1]);
			btnSkill.SetParent(LeftHolder[2]);

			btnJump.SetParent(RightHolder[3]);
			DragBtnArea[0].SetActive(true);

			m_BlackSkill1.cachedTransform.SetParent(LeftHolder[0]);
			m_BlackSkill2.cachedTransform.SetParent(LeftHolder[1]);
			m_BlackSkill3.cachedTransform.SetParent(LeftHolder[2]);
		}
		else
		{
			btnItem.SetParent(RightHolder[0]);
			btnItem1.SetParent(RightHolder[1]);
			btnSkill.SetParent(RightHolder[2]);

			btnJump.SetParent(LeftHolder[3]);
			DragBtnArea[1].SetActive(true);

			m_BlackSkill1.cachedTransform.SetParent(RightHolder[0]);
			m_BlackSkill2.cachedTransform.SetParent(RightHolder[1]);
			m_BlackSkill3.cachedTransform.SetParent(RightHolder[2]);
		}
		// Re-parenting keeps the old local offset, so each button is zeroed to sit exactly on its
		// new holder.
		btnItem.localPosition = Vector3.zero;
		btnItem1.localPosition = Vector3.zero;
		btnSkill.localPosition = Vector3.zero;
		btnJump.localPosition = Vector3.zero;

		m_BlackSkill1.cachedTransform.localPosition = Vector3.zero;
		m_BlackSkill2.cachedTransform.localPosition = Vector3.zero;
		m_BlackSkill3.cachedTransform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Only switches the rain on when PVElevel is in effectRainLevel; it never switches it off.
	/// </summary>
	private void InitEffect()
	{
		for (int i = 0; i < effectRainLevel.Length; i++)
		{
			if (effectRainLevel[i] == PVElevel)
			{
				effectRain.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// Returns null outside normal mode. Otherwise it clones rankPadSample under the same parent,
	/// points the pad at holder and hero, and records it in RankPads.
	/// </summary>
	public RankPad LinkRankPad(Hero hero, Transform holder)
	{
		RankPad pad = null;
		if (UserConfig.Instance.IsNormalMode)
		{
			GameObject padGo = rankPadSample.Clone();
			padGo.SetActive(true);
			padGo.setParent(rankPadSample.transform.parent);
            pad = padGo.GetComponentInChildren<RankPad>();
			pad.cachedGameObject.SetActive(true);
            pad.Target = holder;
			pad.hero = hero;
            RankPads.Add(pad);
		}
		return pad;
	}

	private bool IsPetVisible()
	{
		return true;
	}

	/// <summary>
	/// A user whose bestLevel is 0 starts with both item buttons hidden; OnPlayerPickUpPropEvt
	/// shows btnItem again on the first pickup.
	/// </summary>
	private void InitBtn()
	{
		if (UserData.Instance.bestLevel == 0)
		{
			btnItem.gameObject.SetActive(false);
			btnItem1.gameObject.SetActive(false);
		}

		btnItemLock.gameObject.SetActive(false);
		btnItemLock1.gameObject.SetActive(false);

		// isBlackUI is still false here unless ShowBlackManUI already ran, so the skill button is
		// normally shown.
		btnSkill.gameObject.SetActive(!isBlackUI);

		petImg.gameObject.BeGray(false);

		// With a player that has a prop array, a black man gets the black-man layout; anyone else
		// gets item buttons matching the array length.
		if ((Player.Instance != null) && (Player.Instance.CurrentProp != null))
		{
			if (Player.Instance.IsBlackMan)
			{
				ShowBlackManUI();
			}
			else
			{
				InitPropCount(Player.Instance.CurrentProp.Length);
			}
		}

		// 禁用教学关暂停按钮
		if (ClientBattleManager.Instance.IsPVE && PVELevelConfig.Instance.IsTeachLevel)
		{
			disablePauseBtn();
		}

		// The victory-coin counter is shown only when the selected PVP type equals 6, the same
		// value PopRandomMessage checks.
		m_VictoryCoin.SetActive(PVPPrepareMenu.selectedPVPType == 6);
	}

	/// <summary>
	/// Swaps the runner buttons for the three black-man skill buttons and moves any existing prop
	/// icons onto skills 1 and 2. Setting isBlackUI sends later icons to the skill buttons and
	/// makes InitPropCount return early.
	/// </summary>
	public void ShowBlackManUI()
	{
		m_BlackSkill1.cachedGameObject.SetActive(true);
		m_BlackSkill2.cachedGameObject.SetActive(true);
		m_BlackSkill3.cachedGameObject.SetActive(true);
		btnSkill.gameObject.SetActive(false);

		btnItem.gameObject.SetActive(false);
		btnItem1.gameObject.SetActive(false);
		if (propIconObj != null)
		{
			propIconObj.setParent(m_BlackSkill1.cachedTransform);
		}

		if (propIconObj1 != null)
		{
			propIconObj1.setParent(m_BlackSkill2.cachedTransform);
		}

		isBlackUI = true;
	}

	/// <summary>
	///  禁用教学关暂停按钮
	/// </summary>
	private void disablePauseBtn()
	{
		// Matches by object name and includes inactive children, so a pause button that starts
		// hidden is covered too.
		var tfs = GetComponentsInChildren<UIButton>(true);
		foreach (var item in tfs)
		{
			if (item.name == "btnPause")
			{
				item.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// UpdateHeroProg is started by name because PlayFinishEffect stops it with
	/// StopCoroutine("UpdateHeroProg"), and Unity can stop a coroutine by string only if it was
	/// started by string. Sliders are built before pads because InitHeroRunSliderBar skips heroes
	/// that already have a pad.
	/// </summary>
	public void onPlayerTriggerStart()
	{
		var animator = GetComponent<Animator>();
		animator.Play("UIFadeIn");

		InitPetView();
		StartCoroutine("UpdateHeroProg");
		isBtnEnable = true;
		StartBuffCom.StartMove();
		InitHeroRunSliderBar();
		InitHeroPad();
	}

	/// <summary>
	/// Sets a shared static filter on UIShowHeroRunSlider with two keys mapped to false. It then
	/// gives a slider to each hero that has no pad yet; an AI gets one only if ShowOnRunProgBar is
	/// set.
	/// </summary>
	private void InitHeroRunSliderBar()
	{
		List<Hero> heros = ClientBattleManager.Instance.Heros;
		Dictionary<int, bool> filterMap = new  Dictionary<int, bool>()
	    {
	        {1006,false},
	        {1007,false},
		};
		UIShowHeroRunSlider.IsPopMessage = filterMap;
		for (int i = 0; i < heros.Count; i++)
		{
			if (_DicHero2Pad.ContainsKey(heros[i]))
				continue;
			if (heros[i] is AI)
			{
				if (((AI)heros[i]).ShowOnRunProgBar)			
					showRunSlider(heros[i]);
			}
			else
				showRunSlider(heros[i]);
		}
	}

	/// <summary>
	/// Called every 0.2 s by UpdateHeroProg. Pads are renamed so that the alphabetic grid sort
	/// orders them, and a hero whose pad is not renamed keeps its old name and rank.
	/// </summary>
	private void UpdateHeroPadRank()
	{
		List<Hero> heroes = ClientBattleManager.Instance.GetRankedHeros();
		// Keeps heroes still short of the finish line, at x below MapStartPos + LevelDistance, in
		// ranked order.
		List<Hero> movingHeroes = heroes.FindAll((Hero s) => { return s.cachedTransform.position.x < ClientBattleManager.Instance.LevelDistance + ClientBattleManager.Instance.MapStartPos; });
		int count = movingHeroes.Count;
		int i = 0;
		float dis = m_HeroPadGrid.cellWidth;
		// With exactly three pads the positions are set by hand and the grid is not re-sorted.
		bool isSmallGird = _DicHero2Pad.Count == 3;
		foreach (var item in _DicHero2Pad)
		{
			// A key equal to null has lost its hero; such pads get names "0", "1", ... and ranks
			// 1, 2, ... in the order they are found.
			if (item.Key == null)
			{
				item.Value.name = i.ToString();
				i++;
				item.Value.Rank = i;
				if(isSmallGird)
					item.Value.cachedTransform.localPosition = Vector3.right * dis * (i - 1);

			}
			else if (movingHeroes.Contains(item.Key))
			{
				// With 4 moving heroes, the one at index 0 is named "4" and gets Rank 0. In the
				// three-pad layout, count 3 puts index 0 at +cellWidth, index 1 at 0 and index 2
				// at -cellWidth.
				int index = movingHeroes.IndexOf(item.Key);
				item.Value.name = (count - index).ToString();
				item.Value.Rank = index;

				if(isSmallGird)
					item.Value.cachedTransform.localPosition = Vector3.right * dis * (count - index - 2);
			}
		}

		if (!isSmallGird)
		{
			m_HeroPadGrid.sorting = UIGrid.Sorting.Alphabetic;
			m_HeroPadGrid.Reposition();
		}
	}


	/// <summary>
	/// Pad names count down in ranked order: with 5 heroes the first is named "5" and the last "1".
	/// With exactly three heroes the grid is not repositioned, because UpdateHeroPadRank places
	/// those pads by hand.
	/// </summary>
	private void InitHeroPad()
	{
		List<Hero> heroes = ClientBattleManager.Instance.GetRankedHeros();

		int heroCount = heroes.Count;

		for (int i = 0; i < heroCount; i++)
		{
			if (_DicHero2Pad.ContainsKey(heroes[i]))
				continue;
			if (heroes[i] is AI)
			{
				if (((AI)heroes[i]).ShowOnRunProgBar)			
					addHeroPad(heroes[i], heroCount - i);
			}
			else
				addHeroPad(heroes[i], heroCount - i);
		}

		if(heroes.Count != 3)
		{
			m_HeroPadGrid.sorting = UIGrid.Sorting.Alphabetic;
			m_HeroPadGrid.Reposition();
		}
	}

	/// <summary>
	/// Ignores a null hero. The scale is applied to the pad, to the first child of its "effct_my"
	/// object, and multiplied into the caught tag, so that tag keeps its prefab scale times the
	/// factor.
	/// </summary>
	private void addHeroPad(Hero hero, int rankName)
	{
		if (hero == null)
			return;

		var heroPad = m_HeroPadPrefab.cachedGameObject.Clone();
		heroPad.SetActive(true);
		heroPad.name = rankName.ToString();
		UIShowHeroPad padScript = heroPad.GetComponent<UIShowHeroPad>();
		padScript.Init(hero);
		m_HeroPadGrid.AddChild(heroPad.transform);

		padScript.cachedTransform.localScale = this._heroPadScale;
		padScript.m_bgMyself.transform.FindChild("effct_my").GetChild(0).localScale = this._heroPadScale;
		padScript.m_CatchedTag.transform.localScale *= this._heroPadScale.x;

		_DicHero2Pad.Add(hero, padScript);
	}

	/// <summary>
	/// The width is the remaining fraction of the track: slider width 600, start 0, level distance
	/// 1000 and point 250 give a ratio of 0.75 and a width of 450.
	/// </summary>
	public void ShowBalckTransformPoint(float pointPos, float startPos, float levelDis)
	{
		float width = m_SliderBarBg.localSize.x;
		m_transformPoint.cachedGameObject.SetActive(true);
		float ratio = 1f - (pointPos - startPos) / levelDis;
		m_transformPoint.width = (int)(width * ratio);
	}

	/// <summary>
	/// Does nothing for a hero without a pad. The slider search keeps the last one attached to the
	/// hero, and that slider's GameObject is destroyed along with the pad.
	/// </summary>
	public void RemoveHeroPadAndProg(Hero hero)
	{
		if (_DicHero2Pad.ContainsKey(hero))
		{
			UIShowHeroPad pad = _DicHero2Pad[hero];
			_DicHero2Pad.Remove(hero);
			UnityEngine.Object.Destroy(pad.cachedGameObject);

			UIShowHeroRunSlider runSlider = null;
			for (int i = 0; i < m_HeroRunSliders.Length; i++)
			{
				if (m_HeroRunSliders[i].AttachHero == hero)
				{
					runSlider = m_HeroRunSliders[i];
				}
			}

			if (runSlider != null)
			{
				UnityEngine.Object.Destroy(runSlider.cachedGameObject);
			}
		}
	}

	/// <summary>
	/// Coroutine. The first call clones the speedup_new effect under the hero's WandHolder, offset
	/// 0.51 on x. Later calls switch the existing effect off for one frame and back on, which
	/// restarts it.
	/// </summary>
	public IEnumerator UpdateHeroPadSpeedLevel(Hero hero)
	{
		_DicHero2Pad[hero].SpeedLevelUp();
		Transform speedUpEffectNew = hero.WandHolder.FindChild("speedUpNew");
		if (speedUpEffectNew == null)
		{
			GameObject speedUpNew = Resources.Load<GameObject>("Client/UI720/Effect/speedup_new").Clone();
			speedUpNew.name = "speedUpNew";
			speedUpNew.setParent(hero.WandHolder);
			speedUpNew.transform.localPosition = new Vector3(0.51f, 0f, 0f);
		}
		else
		{
			speedUpEffectNew.gameObject.SetActive(false);
			yield return null;
			speedUpEffectNew.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The sender is the hero and the arg is a UIShowHeroPad.HeroStateData; heroes without a pad
	/// are ignored.
	/// </summary>
	public void OnHeroPropState(SparkEvent e)
	{
		var stateData = (UIShowHeroPad.HeroStateData)e.arg;
		Hero hero = (Hero)e.sender;
		if (!_DicHero2Pad.ContainsKey(hero))
			return;

		UIShowHeroPad pad = _DicHero2Pad[hero];

		pad.UpdateState(stateData.type, stateData.enable);
	}

	/// <summary>
	/// An arg of true shows the black-man banner and false shows the runner banner;
	/// OnBlackManWatchOut hides the same ones.
	/// </summary>
	public void OnBlackManWatchIn(SparkEvent e)
	{
		bool isBlackMan = (bool)e.arg;
		if (isBlackMan)
		{
			m_WatchInBlackMan.SetActive(true);
		}
		else
		{
			m_WatchInRunner.SetActive(true);
		}
	}

	public void OnBlackManWatchOut(SparkEvent e)
	{
		bool isBlackMan = (bool)e.arg;
		if (isBlackMan)
		{
			m_WatchInBlackMan.SetActive(false);
		}
		else
		{
			m_WatchInRunner.SetActive(false);
		}
	}

	/// <summary>
	/// The arg must be a boxed int; it becomes the coin label text.
	/// </summary>
	public void OnVictoryCoinChange(SparkEvent e)
	{
		int coinNum = (int)e.arg;
		m_VictoryCoinTxt.text = coinNum.ToString();
	}

	/// <summary>
	/// Disabling and re-enabling the Animator restarts the gain animation from its default state;
	/// toggling the sub-effect object replays the loss effect.
	/// </summary>
	public void OnVictroyCoinChangeEffect(SparkEvent e)
	{
		bool isAdd = (bool)e.arg;
		if (isAdd)
		{
			var animator = m_VictoryCoin.GetComponent<Animator>();
			animator.enabled = false;
			animator.enabled = true;
		}
		else
		{
			m_VictoryCoinSubEffect.SetActive(false);
			m_VictoryCoinSubEffect.SetActive(true);
		}
	}

	public void PlayVictroyEffectOnFinish(bool isAdd)
	{
	}

	/// <summary>
	/// Tasks with a target of 0 are ignored. Otherwise the quest config is looked up by the task id
	/// as a string, and the label starts at "0/target", for example "0/5".
	/// </summary>
	public void OnCollectionItemActive(SparkEvent e)
	{
		TaskData data = (TaskData)e.arg;

		if (data.targetVal == 0)
		{
			return;
		}

		RalbeTia.GameConfig.OneQuest cvsData = RalbeTia.GameConfig.Quest4stage.Instance.get(data.taskId.ToString());

		Sprite icon = PreLoadManager.Instance.GetTaskIcon(cvsData.ani);

		m_GotTaskIcon.cachedGameObject.SetActive(true);
		m_GotTaskIcon.sprite2D = icon;
		m_GotTaskValue.text = "0/" + data.targetVal.ToString(); 
	}

	/// <summary>
	/// The arg string is the complete new label text, and it is shown only once the flying effect
	/// arrives.
	/// </summary>
	public void OnCollectionItemCountChange(SparkEvent e)
	{
		string content = (string)e.arg;
		StartCoroutine(PlayerEffectAndAdd(content));
	}

	/// <summary>
	/// Spawns a shell one unit above the player in UI space and tweens it to the counter over 0.5
	/// s. After the same 0.5 s it destroys the shell and sets the label.
	/// </summary>
	private IEnumerator PlayerEffectAndAdd(string content)
	{
		Vector3 UIpos = WorldPosToUIPos(Player.Instance.cachedTransform.position + Vector3.up);
		var energy = Resources.Load<GameObject>("Client/UI720/Effect/flyEnergy_shell").Clone(UIpos, Quaternion.identity);
		TweenPosition.Begin(energy, 0.5f, m_GotTaskValue.cachedTransform.position);
		yield return new WaitForSeconds(0.5f);
		GameObject.Destroy(energy);
		m_GotTaskValue.text = content;
	}

	/// <summary>
	/// Unlike OnHeroPropState, the caught hero comes from e.arg, not e.sender.
	/// </summary>
	public void OnHeroCatched(SparkEvent e)
	{
		var hero = (Hero)e.arg;
		if (_DicHero2Pad.ContainsKey(hero))
			_DicHero2Pad[hero].CatchedByBlack();
	}

	/// <summary>
	/// Only slot 0's icon is replaced, and only if the prefab under Client/Props/UI exists. The old
	/// icon is destroyed first, and the change animation depends on whether the black-man layout is
	/// active.
	/// </summary>
	public void OnChangeBtnItemIcon(SparkEvent e)
	{
		string btnIconName = "Client/Props/UI/" + (string)e.arg;
		GameObject resource = Resources.Load<GameObject>(btnIconName);
		if (resource != null)
		{
			if (propIconObj != null)
				GameObject.Destroy(propIconObj);

			propIconObj = resource.Clone();

			if (isBlackUI)
			{
				propIconObj.setParent(m_BlackSkill1.cachedTransform);
				m_BlackSkill1.ShowSkillChange();
			}
			else
			{
				propIconObj.setParent(btnItem);
				m_itemIconChangeSkill.SetActive(false);
				m_itemIconChangeSkill.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Heroes that join late get a slider and a pad named "9", and the grid is then re-sorted;
	/// heroes that already have a pad are ignored.
	/// </summary>
	public void OnShowRunSlider(SparkEvent e)
	{
		Hero hero = (Hero)e.arg;

		if (!_DicHero2Pad.ContainsKey(hero))
		{
			showRunSlider(hero);
			addHeroPad(hero, 9);
			m_HeroPadGrid.sorting = UIGrid.Sorting.Alphabetic;
			m_HeroPadGrid.Reposition();
		}
	}

	/// <summary>
	/// When every slider already has a hero, GetFreeSlider returns null and the hero gets no
	/// slider.
	/// </summary>
	private void showRunSlider(Hero hero)
	{
		UIShowHeroRunSlider runSlider = GetFreeSlider();

		if (runSlider != null)
		{
			runSlider.cachedGameObject.SetActive(true);
			runSlider.Init(hero, ClientBattleManager.Instance.MapStartPos, ClientBattleManager.Instance.LevelDistance);
		}
	}

	/// <summary>
	/// Start buffs are shown only for the Player.
	/// </summary>
	public void InitHeroBuff(List<int> buffs, Hero owner)
	{
		if (owner is Player)
		{
			StartBuffCom.ShowBuff(buffs, owner);
		}
	}

	/// <summary>
	/// Only an index of -1 replays the caution backdrop, by switching it off and on; other values
	/// are ignored.
	/// </summary>
	public void OnBattleCaution(Notification e)
	{
		int index = (int)e.data;
		if (index == -1)
		{
			battleCautionBack.SetActive(false);
			battleCautionBack.SetActive(true);
		}
	}

	/// <summary>
	/// No effect in the black-man layout. Counts other than 1 or 2 leave both item buttons as they
	/// are.
	/// </summary>
	private void InitPropCount(int count)
	{
		if (isBlackUI)
		{
			return;
		}

		switch (count)
		{
			case 1:
				btnItem.gameObject.SetActive(true);
				btnItem1.gameObject.SetActive(false);
				break;
			case 2:
				btnItem.gameObject.SetActive(true);
				btnItem1.gameObject.SetActive(true);
				break;
		}
	}

	public void OnBtnItemInit(Notification e)
	{
		int count = (int)e.data;
		InitPropCount(count);
	}

	/// <summary>
	/// Runs 0.2 s after jump is pressed while OpenJumpFly is set; releasing within that time
	/// cancels it through cancelJumpDown.
	/// </summary>
	private void doJumpDown()
	{
		Player.Instance.doLongJump();
	}

	private void startJumpDown()
	{
		if (OpenJumpFly)
		{
			Invoke("doJumpDown", 0.2f);
		}
	}

	private void cancelJumpDown()
	{
		if (OpenJumpFly)
		{
			CancelInvoke("doJumpDown");
			Player.Instance.cancelLongJump();
		}
	}

	/// <summary>
	/// state true is a press and false a release. The runner and black-man buttons share handlers,
	/// and each handler asks ControlHero for both kinds of action: btnBlackSkill1 goes through
	/// doPlayerItem, which tries prop 0 and black-man skill 2.
	/// </summary>
	public override void OnKeyDown(GameObject btn, bool state)
	{
		if (!isBtnEnable)
		{
			return;
		}

		if (state)
		{
			switch (btn.name)
			{
				case "btnJump":
					doPlayerJump();
					startJumpDown();
					break;
				case "btnItem":
				case "btnBlackSkill1":
					doPlayerItem();
					break;
				case "btnItem1":
				case "btnBlackSkill2":
					doPlayerItem1();
					break;
				case "btnSkill":
				case "btnBlackSkill3":
					doPlayerSkill();
					break;
				case "btnPause":
					pauseGame();
					break;
				case "btnLeftDrag":
				case "btnRightDrag":
					DragPet();
					break;
				default:
					break;
			}
		}
		else
		{
			// On release, only drag ends and jump cancels are handled.
			switch (btn.name)
			{
				case "btnLeftDrag":
				case "btnRightDrag":
					FinishDragPet();
					break;
				case "btnJump":
					cancelJumpDown();
					break;
			}
		}
	}

	public override void OnClick(GameObject btn)
	{
	}

	public void HideItemBtn()
	{
		btnItem.gameObject.SetActive(false);
		btnItem1.gameObject.SetActive(false);
		m_BlackSkill1.cachedGameObject.SetActive(false);
		m_BlackSkill2.cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// PVE opens the hard- or normal-mode pause menu; any other battle opens the PVP one.
	/// </summary>
	private void pauseGame()
	{
		if (ClientBattleManager.Instance.IsPVE)
		{
			if (UserConfig.Instance.IsHardMode())
				popMenu("PauseMenuPVEDiffcute");
			else
				popMenu("PauseMenuPVE");
		}
		else
		{
			popMenu("PauseMenuPVP");
		}
	}

	/// <summary>
	/// Tries both actions; ControlHero decides which one applies. doPlayerItem1 does the same for
	/// slot 1 and skill 3.
	/// </summary>
	public void doPlayerItem()
	{
		ControlHero.tryUseProp(0);
		ControlHero.tryDoBlackManSkill2();
	}

	public void doPlayerItem1()
	{
		ControlHero.tryUseProp(1);
		ControlHero.tryDoBlackManSkill3();
	}

	public void doPlayerJump()
	{
		ControlHero.doJump();
	}

	/// <summary>
	/// Tries the pet skill, mounting and black-man skill 1 in that order on the same hero.
	/// </summary>
	public void doPlayerSkill()
	{
		ControlHero.tryDoPetSkill();
		ControlHero.tryMount();
		ControlHero.tryDoBlackManSkill1();
	}

	Hero controlHero;
	/// <summary>
	/// Falls back to Player.Instance whenever the field is null, so setting it to null brings back
	/// control of the player.
	/// </summary>
	public Hero ControlHero
	{
		get
		{
			if (controlHero == null)
			{
				controlHero = Player.Instance;
			}
			return controlHero;
		}
		set
		{
			controlHero = value;
		}
	}

	/// <summary>
	/// Does nothing once DisableCountDown has run. buttonEnabled defaults to false, so input stays
	/// blocked until onPlayerTriggerStart turns it back on.
	/// </summary>
	internal void startCountDown(ulong startTime, Action onFinished = null, bool buttonEnabled = false)
	{
		if (_isDisableCountDown)
		{
			return;
		}

		if (rsc == null)
		{
			rsc = GetComponentInChildren<RaceStartCountDown>();
		}

		rsc.countDownTo(startTime, onFinished);

		isBtnEnable = buttonEnabled;
	}

	/// <summary>
	/// Sets a latch that nothing shown here clears, and tells the countdown component to stop
	/// counting.
	/// </summary>
	internal void DisableCountDown()
	{
		_isDisableCountDown = true;
		if (rsc == null)
		{
			rsc = GetComponentInChildren<RaceStartCountDown>();
		}
		rsc.DisableCount();
	}

	public void OnMorphAdded(Hero hero, string morphName)
	{
		if (_DicHero2Pad.ContainsKey(hero))
		{
			_DicHero2Pad[hero].Morph(true, morphName);
		}
	}

	public void OnMorphRemoved(Hero hero)
	{
		if (_DicHero2Pad.ContainsKey(hero))
		{
			_DicHero2Pad[hero].Morph(false, string.Empty);
		}
	}

	/// <summary>
	/// Set by ShowBlackManUI; it decides where prop icons are parented and makes InitPropCount and
	/// InitBtn hide the runner buttons.
	/// </summary>
	bool isBlackUI;
	/// <summary>
	/// Set while a SpeedUpEffect4 speed-up is active; it gates the long jump that holding jump
	/// triggers.
	/// </summary>
	bool OpenJumpFly;
	private bool _isDisableCountDown = false;

	/// <summary>
	/// The sender is cast to SpeedUpEffect1, and a failed cast is swallowed, so other senders only
	/// toggle the effect. Ending the speed-up cancels any pending long jump before clearing
	/// OpenJumpFly.
	/// </summary>
	private void OnSpeedUpEffectAdded(Notification e)
	{
		bool isSpeedUpState = (bool)e.data;
		if (isSpeedUpState)
		{
			speedUpEffect.gameObject.SetActive(true);

			try
			{
				SpeedUpEffect1 effect = (SpeedUpEffect1)(object)e.sender; 
				if (effect is SpeedUpEffect4)
				{
					OpenJumpFly = true;
				}
			} 
			catch (Exception)
			{

			}

		}
		else
		{
			speedUpEffect.gameObject.SetActive(false);
			if (OpenJumpFly)
			{
				cancelJumpDown();
				OpenJumpFly = false;
			}
		}
	}

	/// <summary>
	/// Checked only when a fade starts; a fade already running finishes.
	/// </summary>
	private bool isSmallCamearEnable = true;

	public void SetSmallCameraEnable(bool enabled)
	{
		isSmallCamearEnable = enabled;
	}

	public void SmallCameraActived(MiniCameraManager.CamDispType type)
	{
		StartCoroutine(SmallCameraFade(type));
	}

	/// <summary>
	/// Fade-in activates the camera before its animation and holds the hurt value. Fade-out
	/// deactivates it only after its animation ends, so the fade stays visible.
	/// </summary>
	private IEnumerator SmallCameraFade(MiniCameraManager.CamDispType type)
	{
		if (!isSmallCamearEnable)
		{
			yield break;
		}

		if (type == MiniCameraManager.CamDispType.FadeIn)
		{
			smallCamera.gameObject.SetActive(true);
			animator.Play("MiniCameraFadeIn");
			smallCamera.GetComponent<MiniCameraManager>().HoldHurtedValue();
			yield return new WaitForAnimation(animator);
		}
		else
		{
			animator.Play("MiniCameraFadeOut");
			yield return new WaitForAnimation(animator);
			smallCamera.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A black man's pet slot shows the "blackskill2" item icon at 140x140 under skill button 3.
	/// Otherwise the player's pet icon is shown; a player without a pet view leaves the image
	/// unchanged.
	/// </summary>
	private void InitPetView()
	{
		var hero = Player.Instance;
		if (hero.IsBlackMan)
		{
			UI2DSprite petSp = petImg.GetComponent<UI2DSprite>();
			petSp.sprite2D = PreLoadManager.Instance.GetItemIcon("blackskill2");
			petSp.width = 140;
			petSp.height = 140;
			petImg.gameObject.setParent(m_BlackSkill3.cachedTransform);
		}
		else
		{
			if (hero.heroAttr.GetPetView() == null)
				return;
			petImg.GetComponent<UI2DSprite>().sprite2D = PreLoadManager.Instance.GetPetIcon(hero.heroAttr.GetPetView());
		}
	}

	/// <summary>
	/// The data is the black-man hero, whose transform the track pad follows.
	/// </summary>
	private void OnBlackManTrack(Notification e)
	{
		int index = assinedTrack == 0 ? 0 : 1;
		Hero blackHero = (Hero)e.data;
		BlackManCatchHolder[index].SetActive(true);
		BlackManCatchHolder[index].GetComponent<BlackManTrackPad>().blackMan = blackHero.transform;
		assinedTrack++;
	}

	private void OffBlackManTrack(Notification e)
	{
		int index = assinedTrack == 1 ? 0 : 1;
		BlackManCatchHolder[index].SetActive(false);
		assinedTrack--;
	}

	/// <summary>
	/// The lock overlays are the inverse of isEnable and always change together for both slots.
	/// </summary>
	private void OnBtnItemEnable(Notification e)
	{
		bool isEnable = (bool)e.data;
		if (isEnable)
		{
			btnItemLock.gameObject.SetActive(false);
			btnItemLock1.gameObject.SetActive(false);
		}
		else
		{
			btnItemLock.gameObject.SetActive(true);
			btnItemLock1.gameObject.SetActive(true);
		}
	}

	private void OnPlayerFinishGame(Notification e)
	{
		int rank = (int)e.data;
		PlayFinishEffect(rank);
	}

	/// <summary>
	/// Makes PlayFinishEffect run only once per menu; DisableFinishEffect does not reset it.
	/// </summary>
	private bool isFinished;
	/// <summary>
	/// Blocks buttons and stops the ranking loop. A rank of -1 is a failure, and so is any rank
	/// above 1 in normal mode: rank 2 shows "fail" in normal mode but "finish" in other modes. The
	/// effect object is shown only in PVE.
	/// </summary>
	public void PlayFinishEffect(int rank)
	{
		if (!isFinished)
		{
			isBtnEnable = false;
			StopCoroutine("UpdateHeroProg");
			Transform effectTF;

			bool fail = false;
			if (rank == -1)
			{
				fail = true;
			}
			else if (rank > 1 && UserConfig.Instance.IsNormalMode)
			{
				fail = true;
			}

			if (ClientBattleManager.Instance.IsPVE)
			{
				if (fail)
				{
					effectTF = cachedTransform.FindChild("fail");
				}
				else
				{
					effectTF = cachedTransform.FindChild("finish");
				}

				effectTF.gameObject.SetActive(true);
			}

			isFinished = true;
		}
	}

	/// <summary>
	/// Hides both results; both "fail" and "finish" children must exist.
	/// </summary>
	public void DisableFinishEffect()
	{
		Transform effectTF;
		effectTF = cachedTransform.FindChild("fail");
		effectTF.gameObject.SetActive(false);
		effectTF = cachedTransform.FindChild("finish");
		effectTF.gameObject.SetActive(false);
	}

	#region PetEnergy
	// 宠物技能值变化
	private void OnPetSkillValueChange(Notification e)
	{
		// The data is a boxed float from 0 to 100, and the mask shows what is missing: 30 gives a
		// fill of 0.7.
		float precent = (float)e.data / 100;
		petAddSkill.fillAmount = 1f - precent;
	}

	/// <summary>
	/// Sets the pet energy fill directly as a 0 to 1 fraction, with no animation.
	/// </summary>
	public void InitSkillValue(float precent)
	{
		m_petBtnCD.fillAmount = precent;
	}

	// 玩家技能值变化
	private void OnSkillValueChange(Notification e)
	{
		// The data is a 0 to 100 percent. A rise of more than 0.02 is animated: fill 0.40 and data
		// 45 gives 0.45 > 0.42, so it lerps, while data 41 is set directly. energyAddFinish is
		// called here only below full; at 1 or more the teaching guide may appear.
		float precent = (float)e.data / 100;
		var petEnergyPadding = false;

		if (precent > m_petBtnCD.fillAmount + 0.02f)
			petEnergyPadding = true;

		if (petEnergyPadding)
		{
			StartCoroutine(LerpEnergyValue(precent));
		}
		else
		{
			m_petBtnCD.fillAmount = precent;
			if (precent < 1)
			{
				energyAddFinish();
			}
		}

		if (precent >= 1)
		{
			GuidePetIfNeed();
		}
	}


	#endregion

	/// <summary>
	/// Only for users with bestLevel 0 in the Teach_0_2 scene. Any open guide menu is closed and
	/// reopened pointing at the skill button, and the guide click is then observed.
	/// </summary>
	private void GuidePetIfNeed()
	{
		if (UserData.Instance.bestLevel > 0)
			return;

		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Teach_0_2")
		{
			var guide = SparkSingleton<UIManager>.Instance.getMenu<GuideMenuLogic>();
			if (null != guide)
				SparkSingleton<UIManager>.Instance.unpopMenu<GuideMenuLogic>();

			guide = SparkSingleton<UIManager>.Instance.popMenu<GuideMenuLogic>("GuideMenu");
			guide.guideBtnType = GuideType.BtnSkill;

			NotificationCenter.DefaultCenter().AddObserver(this, "OnGuideBtnClick");
		}
	}

	private void OnGuideBtnClick(Notification e)
	{
		// The data arrives as a boxed int and is converted to GuideType; only BtnSkill fires the
		// skill.
		GuideType type = (GuideType)(int)e.data;
		if (type == GuideType.BtnSkill)
		{
			doPlayerSkill();
		}
	}

	/// <summary>
	/// The black man gets the black-man energy display; a runner's display also uses spawnIndex.
	/// </summary>
	public void ShowCenterEnergy(bool isBlackMan, float duration, int spawnIndex)
	{
		m_centerEnergy.gameObject.SetActive(true);
		if (isBlackMan)
		{
			m_centerEnergy.ShowBlackMan(duration);
		}
		else
		{
			m_centerEnergy.ShowRuner(spawnIndex, duration);
		}
	}

	public void ShowLeftEnergy(float duration)
	{
		m_leftEnergy.gameObject.SetActive(true);
		m_leftEnergy.ShowBlackMan(duration);
	}

	/// <summary>
	/// Track whether each black skill is shown in colour, so graying, colouring and the activation
	/// effect happen only when energy crosses a threshold.
	/// </summary>
	private bool isSkillAct1 = true;
	private bool isSkillAct2 = true;
	private bool isSkillAct3 = true;

	// 黑人模式技能值变化
	private void OnBlackManEnergyAdd(Notification e)
	{
		// The data is 0 to 100. Skill 3 (the pet image) needs 0.25 and skills 1 and 2 need 0.2:
		// data 22 colours skills 1 and 2 and leaves skill 3 gray.
		float energyValue = (float)e.data / 100f;
		if (energyValue < 0.25f)
		{
			if (isSkillAct3)
			{
				petImg.gameObject.BeGray(false);
				isSkillAct3 = !isSkillAct3;
			}
		}
		else
		{
			if (!isSkillAct3)
			{
				petImg.gameObject.BeColours();
				m_BlackSkill3.ShowEffectActive();
				isSkillAct3 = !isSkillAct3;
			}
		}

		if (energyValue < 0.2f)
		{
			if (isSkillAct2)
			{
				m_BlackSkill2.cachedGameObject.BeGray(false);
				isSkillAct2 = !isSkillAct2;
			}
		}
		else
		{
			if (!isSkillAct2)
			{
				m_BlackSkill2.cachedGameObject.BeColours();
				m_BlackSkill2.ShowEffectActive();
				isSkillAct2 = !isSkillAct2;
			}
		}
		if (energyValue < 0.2f)
		{
			if (isSkillAct1)
			{
				m_BlackSkill1.cachedGameObject.BeGray(false);
				isSkillAct1 = !isSkillAct1;
			}
		}
		else
		{
			if (!isSkillAct1)
			{
				m_BlackSkill1.cachedGameObject.BeColours();
				m_BlackSkill1.ShowEffectActive();
				isSkillAct1 = !isSkillAct1;
			}
		}
		// All three buttons get the raw energy fraction whatever their colour state.
		m_BlackSkill3.Energy = energyValue;
		m_BlackSkill1.Energy = energyValue;
		m_BlackSkill2.Energy = energyValue;
	}

	private void OnBtnItemMaskChange(Notification e)
	{
		// The data is already a 0 to 1 fraction. A value of 0 plays skill 1's ready effect, every
		// time 0 arrives.
		float precent = (float)e.data;
		btnItemMask.fillAmount = precent;
		m_BlackSkill1.Mask = precent;
		if(precent==0)
		{
			m_BlackSkill1.ShowEffectActive();
		}
	}

	private void OnBtnItemMaskChange1(Notification e)
	{
		// Same as OnBtnItemMaskChange, for item slot 1 and black skill 2.
		float precent = (float)e.data;
		btnItemMask1.fillAmount = precent;
		m_BlackSkill2.Mask = precent;
		if (precent == 0)
		{
			m_BlackSkill2.ShowEffectActive();
		}
	}

	private void OnBlackManSkillValueChange(Notification e)
	{
		float energyV = (float)e.data;
		// Multiplying by 100 and dividing by 100 returns the same fraction, so value equals
		// energyV.
		float value = ((energyV * 100f) * 1.0f) / 100f;

		// The skill fill overlay is shown only while the value is above 0.
		petAddSkill.gameObject.SetActive(value > 0);

		petAddSkill.fillAmount = value;

		m_BlackSkill3.Mask = value;
	}

	/// <summary>
	/// Lerps from the fill at start to the target over about one second of scaled time, one step
	/// per frame. It then updates the click state, and shows the full effect when the target is 1
	/// or more.
	/// </summary>
	IEnumerator LerpEnergyValue(float fillAmount)
	{
		float currentVar = m_petBtnCD.fillAmount;
		float targetVar = fillAmount;
		float t = 0;
		while (t < 1)
		{
			t += Time.deltaTime;
			m_petBtnCD.fillAmount = Mathf.Lerp(currentVar, targetVar, t);

			yield return null;
		}

		energyAddFinish();
		if (fillAmount >= 1)
		{
			m_petEnergyFull.SetActive(true);
		}
	}

	/// <summary>
	/// Whether the pet button is currently in its usable, coloured state; energyAddFinish changes
	/// it only when the fill crosses 0.5.
	/// </summary>
	bool isBtnPetCanClick;
	/// <summary>
	/// A fill of 0.5 or more colours the pet image and shows the active effect; below that it grays
	/// them. The full-energy effect is hidden whenever the fill is under 1.
	/// </summary>
	private void energyAddFinish()
	{
		if (m_petBtnCD.fillAmount >= 0.5f)
		{
			if (!isBtnPetCanClick)
			{
				isBtnPetCanClick = true;
				petImg.gameObject.BeColours();
				m_petActiveEffect.SetActive(true);
			}
		}
		else
		{
			if (isBtnPetCanClick)
			{
				isBtnPetCanClick = false;
				petImg.gameObject.BeGray(false);
				m_petActiveEffect.SetActive(false);
			}
		}

		if (m_petBtnCD.fillAmount < 1)
		{
			m_petEnergyFull.SetActive(false);
		}
	}

	private void OnStaValueAdd(Notification e)
	{
	}

	private void OnSkillValueAdd(Notification e)
	{
		// The sender is the hero that gained energy. Types 1 and 2 pick the flying effect; any
		// other type flies nothing but still plays the arrival pulse.
		int energyType = (int)e.data;
		Hero hero = (Hero)(object)e.sender;
		Vector3 UIpos = WorldPosToUIPos(hero.cachedTransform.position + Vector3.up);
		GameObject flyEnergy = null;
		if (energyType == 1)
		{
			flyEnergy = Resources.Load<GameObject>("Client/UI720/Effect/flyEnergy").Clone(UIpos, Quaternion.identity);
		}
		else if (energyType == 2)
		{
			flyEnergy = Resources.Load<GameObject>("Client/UI720/Effect/flyEnergy2").Clone(UIpos, Quaternion.identity);
		}

		if (flyEnergy != null)
		{
			flyEnergy.GetComponent<FlyEnergy>().Init(energyEffect.transform.position);
		}

		StartCoroutine(EnergyAdded(FlyStamina.AnimationTime));
	}

	/// <summary>
	/// Waits through SparkExtensions.WaitForRealSeconds, then toggles energyEffect off and on to
	/// replay it and plays the energy sound.
	/// </summary>
	private IEnumerator EnergyAdded(float delayTime)
	{
		yield return StartCoroutine(SparkExtensions.WaitForRealSeconds(this, delayTime));
		energyEffect.gameObject.SetActive(false);
		energyEffect.gameObject.SetActive(true);
		SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.energy);
	}

	private void OnPlayerPickUpPropEvt(Notification e)
	{
		// First-time users, whose item buttons InitBtn hid, see btnItem appear on their first
		// pickup.
		if (UserData.Instance.bestLevel == 0 && !btnItem.gameObject.activeSelf)
		{
			btnItem.gameObject.SetActive(true);
		}

		SetPropData propData = (SetPropData)e.data;
		int propId = propData.propId;
		string propAni = PropConfigData.Instance.GetOnePropSpecData(propId).ani;
		string iconName = "Client/Props/UI/" + propAni;
		GameObject resource = Resources.Load<GameObject>(iconName);
		// Nothing is drawn if the icon prefab is missing. propIndex 0 or 1 picks the slot, and the
		// parent follows the black-man layout; the guide and pad checks run in any case.
		if (resource != null)
		{
			if (propData.propIndex == 0)
			{
				propIconObj = resource.Clone();
				if (isBlackUI)
				{
					propIconObj.setParent(m_BlackSkill1.cachedTransform);
				}
				else
				{
					propIconObj.setParent(btnItem);
				}
				propIconObj.name = propAni;
				propIconObj.GetComponentInChildren<UI2DSprite>().depth = 35;
			}
			else if (propData.propIndex == 1)
			{
				propIconObj1 = resource.Clone();
				if (isBlackUI)
				{
					propIconObj1.setParent(m_BlackSkill2.cachedTransform);
				}
				else
				{
					propIconObj1.setParent(btnItem1);
				}
				propIconObj1.name = propAni;
				propIconObj1.GetComponentInChildren<UI2DSprite>().depth = 35;
			}
		}

		ActivePropGuide(propId);
		CheckIfHeroPadCanClick(propId);
	}

	/// <summary>
	/// Reacts only when the removed mount belonged to the Player, going back to the plain pet
	/// image.
	/// </summary>
	private void OnPetRemoved(Notification e)
	{
		if (((Mount)(object)e.sender).owner is Player)
		{
			petImg.gameObject.SetActive(true);
			petAddSkill.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Pet names ending in 2 or 3 (and Mecha_mini2) map to a skill id that swaps in the skill icon;
	/// any other name leaves the button unchanged.
	/// </summary>
	private void OnPetAdded(Notification e)
	{
		if (((Mount)(object)e.sender).owner is Player)
		{
			string petName = (string)e.data;
			int skillId;
			switch (petName)
			{
				case "MagicBroom2":
				case "MagicBroom3":
					skillId = 3021;
					ActivePetSkill(skillId);
					break;
				case "Monkey2":
				case "Monkey3":
					skillId = 3001;
					ActivePetSkill(skillId);
					break;
				case "Lion2":
				case "Lion3":
					skillId = 3051;
					ActivePetSkill(skillId);
					break;
				case "Dragon2":
				case "Dragon3":
					skillId = 3011;
					ActivePetSkill(skillId);
					break;
				case "Mecha2":
				case "Mecha3":
				case "Mecha_mini2":
					skillId = 3041;
					ActivePetSkill(skillId);
					break;
				case "Chocobo2":
				case "Chocobo3":
					skillId = 3061;
					ActivePetSkill(skillId);
					break;
				default:
					break;
			}
		}
	}

	private void ActivePetSkill(int skillId)
	{
		petImg.gameObject.SetActive(false);
		petAddSkill.gameObject.SetActive(true);
		petSkillIcon.sprite2D = SkillConfigData.Instance.GetSkillIcon(skillId);
	}

	/// <summary>
	/// The prop is read from the player's slot by index before its icon is removed.
	/// </summary>
	private void OnRemoveProp(Notification e)
	{
		int index = (int)e.data;
		PropBase prop = Player.Instance.CurrentProp[index];
		RemoveItem(prop, index);
	}

	/// <summary>
	/// Acts only for the player. After removal, every other pad stops being a target. With two
	/// slots the other slot is checked again: using slot 0 checks CurrentPropId[1], and a positive
	/// id may make the pads selectable again.
	/// </summary>
	private void OnPlayerUsePropEvt(Notification e)
	{
		Hero hero = (Hero)(object)e.sender;
		if (hero == Player.Instance)
		{
			int index = (int)e.data;
			PropBase prop = Player.Instance.CurrentProp[index];
			RemoveItem(prop, index);
			if (prop is propMissileBase)
			{
				ShowMissileAim2(((propMissileBase)prop).MissileTarget);
			}

			foreach (var item in _DicHero2Pad)
			{
				if (item.Key != Player.Instance)
				{
					item.Value.PropCanSelect = false;
				}
			}

			if (Player.Instance.CurrentPropId.Length == 2)
			{
				int otherPropId = Player.Instance.CurrentPropId[1 - index];
				if (otherPropId > 0)
				{
					CheckIfHeroPadCanClick(otherPropId);
				}
			}
		}
	}

	/// <summary>
	/// Index 0 or 1 picks the icon to destroy; a missile prop also hides the aiming marker.
	/// </summary>
	private void RemoveItem(PropBase prop, int index)
	{
		if (index == 0)
		{
			GameObject.Destroy(propIconObj);
		}
		else if (index == 1)
		{
			GameObject.Destroy(propIconObj1);
		}

		if (prop is propMissileBase)
		{
			DisablePropProg();
		}
	}

	/// <summary>
	/// For the listed prop ids, or props whose base id matches, every pad except the player's
	/// becomes a selectable target; other props change nothing.
	/// </summary>
	private void CheckIfHeroPadCanClick(int propId)
	{
		if (propId == 1005 || propId == 1002
			|| PropConfigData.PropId2BasePropId(propId) == 1010
			|| PropConfigData.PropId2BasePropId(propId) == 1020)
		{
			foreach (var item in _DicHero2Pad)
			{
				if (item.Key != Player.Instance)
				{
					item.Value.PropCanSelect = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns the first slider with no AttachHero, or null when all are taken.
	/// </summary>
	private UIShowHeroRunSlider GetFreeSlider()
	{
		for (int i = 0; i < m_HeroRunSliders.Length; i++)
		{
			if (m_HeroRunSliders[i].AttachHero == null)
			{
				return m_HeroRunSliders[i];
			}
		}
		return null;
	}

	Coroutine newTopRankCo;
	/// <summary>
	/// Best (lowest) rank the player has reached so far; the new-record effect plays only when the
	/// rank drops below it.
	/// </summary>
	private int currentTopRank = 0;
	/// <summary>
	/// Latches true once the leader passes half the level; CheckBeyond does no leader tracking
	/// before that.
	/// </summary>
	private bool _isReachHalfPath = false;

	private IEnumerator UpdateHeroProg()
	{
		// 用于延后播放新第一特效, 等教学服Move完成。
		yield return new WaitForSeconds(2.0f);

		// currentTopRank starts at the player's PVE rank, or 0 elsewhere.
		int rank = currentTopRank =
			ClientBattleManager.Instance.IsPVE ? ClientBattleManager.Instance.GetTotalRank(Player.Instance) : 0;

		WaitForSeconds wfs = new WaitForSeconds(0.2f);

		bool needRank = null == PVELevelConfig.Instance || !PVELevelConfig.Instance.IsTeachLevel;

		while (true)
		{
			if (needRank)
			{
				int newRank = ClientBattleManager.Instance.GetTotalRank(Player.Instance);

				// With rank 5 and best 4, moving to 3 plays the record effect and sets the best to
				// 3, while moving back to 4 does not. Normal mode outside black-man mode is
				// required.
				if (newRank != rank && newRank < currentTopRank)
				{
					if (UserConfig.Instance.IsNormalMode)
					{
						if (null == PlayerConfig.Instance ||
						    !PlayerConfig.Instance.isBlackManMode)
						{
							currentTopRank = newRank;
							Player.Instance.setPropEffect("NewRankRecordEffect", 1f);
						}
					}
				}
				rank = newRank;
			}
			// Pads are re-ranked every 0.2 s whether or not rank tracking applies, until
			// StopCoroutine in PlayFinishEffect or the menu's destruction.
			UpdateHeroPadRank();

			CheckBeyond();
			
			yield return wfs;
		}
	}

	/// <summary>
	/// Snapshot of the order whose leader was last announced; CheckBeyond compares the current
	/// unfinished leader against it.
	/// </summary>
	List<Hero> _lastRankedHeros;

	void CheckBeyond()
	{
		if (!_isReachHalfPath)
		{
			// Start 0, distance 1000 and leader at x 520 give 0.52, so the latch sets; the first
			// call that sees it only returns.
			_isReachHalfPath =
				(ClientBattleManager.Instance.GetRankedHeros()[0].transform.position.x - ClientBattleManager.Instance.MapStartPos)
				/ ClientBattleManager.Instance.LevelDistance
				>= 0.5f;
			return;
		}

		// The first call after the halfway point only takes a snapshot copy, so no leader change
		// is announced at that moment.
		if (null == _lastRankedHeros)
		{
			_lastRankedHeros = ClientBattleManager.Instance.GetRankedHeros().ToList();
			return;
		}

		List<Hero> rankedHeros = ClientBattleManager.Instance.GetUnfinishedRankedHeros();

		// A new unfinished leader triggers broadcast "1009" naming both heroes in their font
		// colours, and the snapshot is replaced only then.
		if (rankedHeros.Count > 0 && _lastRankedHeros.Count > 0 &&
		    rankedHeros[0] != _lastRankedHeros[0])
		{
			string heroName = ClientBattleManager.Instance.GetHeroName(rankedHeros[0], 10);
			Color heroColor = ClientBattleManager.Instance.GetHeroFontColorByHero(rankedHeros[0]);
			string targetName = ClientBattleManager.Instance.GetHeroName(_lastRankedHeros[0], 10);
			Color targetColor = ClientBattleManager.Instance.GetHeroFontColorByHero(_lastRankedHeros[0]);

			BroadcastManager.Instance.PopMessage("1009", heroName, heroColor, targetName, targetColor);
			_lastRankedHeros = rankedHeros;
		}
	}

	/// <summary>
	/// Waits 20 s, stops in PVE, and otherwise wakes every 10 s for the life of the menu.
	/// </summary>
	IEnumerator PopRandomMessage()
	{
        yield return new WaitForSeconds(20f);
		if (ClientBattleManager.Instance.IsPVE)
			yield break;
        bool isBlackManRace = PVPPrepareMenu.selectedPVPType == 6;
        while (true)
        {
            if(isBlackManRace)
            {
            }
            else
            {
                int probability = UnityEngine.Random.Range(0, 100);
            }
            

            yield return new WaitForSeconds(10f);
        }
	}

	UILabel _bestRankLabel;
	/// <summary>
	/// On first access it also points the best-rank widget at the player's WandHolder, so
	/// Player.Instance must exist by then.
	/// </summary>
	UILabel bestRankLabel
	{
		get
		{
			if (_bestRankLabel == null)
			{
				_bestRankLabel = bestRankAnimator.GetComponentInChildren<UILabel>();
				bestRankAnimator.GetComponent<WidgetFollowTarget>().Target = Player.Instance.WandHolder;
			}

			return _bestRankLabel;
		}
	}

	/// <summary>
	/// Shows the rank, restarts the "zjmc" animation from time 0, and hides the object after 2 s.
	/// </summary>
	IEnumerator onNewTopRank(int rank)
	{
		GameObject rankGO = bestRankAnimator.gameObject;
		rankGO.SetActive(true);

		bestRankLabel.text = rank.ToString();
		bestRankAnimator.Play("zjmc", 0, 0.0f);
        yield return new WaitForSeconds(2.0f);
		rankGO.SetActive(false);
	}

	/// <summary>
	/// Stopping the previous coroutine keeps its 2 s timer from hiding a newer rank early.
	/// </summary>
	public void OnNewTopRank(int rank)
	{
		if (newTopRankCo != null)
		{
			StopCoroutine(newTopRankCo);
		}

		newTopRankCo = StartCoroutine(onNewTopRank(rank));
	}

	private void OnMissileTargetSelect(Notification e)
	{
		// A black man whose skill 2 button is hidden ignores target selection.
		if (Player.Instance.IsBlackMan && !m_BlackSkill2.cachedGameObject.activeSelf)
		{
			return;
		}

		// Toggling the marker restarts its animation before it moves under the target's pad; the
		// target must already have a pad.
		Hero hero = (Hero)e.data;
		m_missileAim.SetActive(false);
		m_missileAim.SetActive(true);
		m_missileAim.setParent(_DicHero2Pad[hero].cachedTransform);
	}

	public void DisablePropProg()
	{
		m_missileAim.SetActive(false);
	}

	public void ShowMissileAim2(Hero hero)
	{
		// Parented before activation, so the marker comes up already on the target's pad.
		m_missileAim2.SetActive(false);
		m_missileAim2.setParent(_DicHero2Pad[hero].cachedTransform);
		m_missileAim2.SetActive(true);
	}

	/// <summary>
	/// Flying swaps the jump button for the drag button and opens the fly tip; OnFlyControlRemoved
	/// undoes both.
	/// </summary>
	private void OnFlyControlAdd(Notification e)
	{
		btnDrag.gameObject.SetActive(true);
		btnJump.gameObject.SetActive(false);
		SparkSingleton<UIManager>.Instance.popMenu("FlyTipMenu");
	}

	private void OnFlyControlRemoved(Notification e)
	{
		btnDrag.gameObject.SetActive(false);
		btnJump.gameObject.SetActive(true);
		SparkSingleton<UIManager>.Instance.unpopMenu<FlyTipMenu>();
	}

	/// <summary>
	/// Uses the first touch if any, otherwise the mouse, in screen coordinates; it runs on press
	/// and on every drag event.
	/// </summary>
	private void DragPet()
	{
		Vector2 dragToPos;
		if (Input.touchCount > 0)
		{
			dragToPos = Input.GetTouch(0).position;
		}
		else
		{
			dragToPos = Input.mousePosition;
		}

		Player.Instance.DoDragHero(dragToPos);
	}

	private void FinishDragPet()
	{
		Player.Instance.FinishDragHero();
	}

	public override void OnDrag(GameObject btn, Vector2 delta)
	{
		switch (btn.name)
		{
			case "btnLeftDrag":
			case "btnRightDrag":
				DragPet();
				break;
			default:
				break;
		}
	}

	public override void OnDragEnd(GameObject btn)
	{
		switch (btn.name)
		{
			case "btnLeftDrag":
			case "btnRightDrag":
				FinishDragPet();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// The sender is the hero whose stamina changed, and heroes without a pad are ignored. The bar
	/// takes current over max: 30 of 120 gives 0.25.
	/// </summary>
	private void OnStaValueChange(Notification e)
	{
		StaChangeData staChangeData = (StaChangeData)e.data;
		Hero hero = (Hero)(object)e.sender;

		if (!_DicHero2Pad.ContainsKey(hero))
			return;

		if (hero is Player)
		{
			_DicHero2Pad[hero].UpdateHp(staChangeData.currentSta / staChangeData.maxSta);
		}
		else
		{
			_DicHero2Pad[hero].UpdateHp(staChangeData.currentSta / staChangeData.maxSta);
		}

		// When the change came from the player, the amount appears in the mini camera. When the
		// player is the one hit, it appears on the player's shield holder. The (int) cast
		// truncates, so -12.7 shows "-12".
		if (staChangeData.owner is Player)
		{
			smallCamera.GetComponent<MiniCameraManager>().ShowHurtValue(hero, ((int)staChangeData.addSta).ToString());
		}
		else if (hero is Player)
		{
			BattlePanelTextFollow.Instance.DisPlayLable(Player.Instance.currentView.ShieldHolder.gameObject, ((int)staChangeData.addSta).ToString());
		}
	}

	private void ResetStaSlider()
	{
	}

	private IEnumerator ShowAddSta(float addValue, float maxValue)
	{
		yield return null;
	}

	private IEnumerator ShowReduceSta(float addValue, float maxValue, Sprite tipIcon)
	{
		yield return null;
	}

	/// <summary>
	/// The item guide is shown only to users with bestLevel under 3, in PVE, with PVElevel at least
	/// 0 and not 10001, and while no guide menu is open.
	/// </summary>
	private void ActivePropGuide(int propId)
	{
		if (UserData.Instance.bestLevel >= 10)
			return;

		if (this.PVElevel >= 0 && UserData.Instance.bestLevel < 3
			&& ClientBattleManager.Instance.IsPVE && this.PVElevel != 10001
		    && null == SparkSingleton<UIManager>.Instance.getMenu<GuideMenuLogic>())
		{
			var guide = SparkSingleton<UIManager>.Instance.popMenu<GuideMenuLogic>("GuideMenu");
			guide.guideBtnType = GuideType.BtnItemBattle;
		}
	}

	/// <summary>
	/// Closes the popups this battle may have opened and turns multi-touch off again. The gamepad
	/// listener is removed, and nulling mController turns later pause and resume calls into no-ops.
	/// </summary>
	void OnDestroy()
	{
		UICamera.first.allowMultiTouch = false;
		SparkSingleton<UIManager>.Instance.unpopMenu<TaskBarMenu>();
		SparkSingleton<UIManager>.Instance.unpopMenu<ExplainMenu>();
		SparkSingleton<UIManager>.Instance.unpopMenu<GuideMenuLogic>();
		SparkSingleton<UIManager>.Instance.unpopMenu<PropBattleMenu>();
		SparkSingleton<UIManager>.Instance.unpopMenu<CountDownMenu>();
		SparkSingleton<UIManager>.Instance.unpopMenu<BattleTipMenuLogic>();
		SparkSingleton<UIManager>.Instance.unpopMenu<FlyTipMenu>();
		SparkSingleton<UIManager>.Instance.unpopMenu<PauseMenuLogicPVP>();
        SparkSingleton<UIManager>.Instance.unpopMenu<TaskCompleteMenu>();

		if (GuideManagerEx.Instance != null)
		{
			GuideManagerEx.Instance.UnPopGuideMenu();
		}

		mController.removeListener();
		mController = null;

	}

	NGGamepad mController;

	protected override void OnAwake()
	{// 初始化监听GamePad
		// mFocused starts false, so the listener is re-applied here only if a focus gain arrived
		// before OnAwake.
		mController = new NGGamepad("BattlePanel");
		mController.setListener();
        if (mFocused)
        {
            resumeController();
        }
	}
    bool mFocused = false;
    /// <summary>
    /// Losing focus removes the gamepad listener and regaining focus sets it again.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        mFocused = focus;
        if (mFocused)
        {
            resumeController();
        }
        else
        {
            pauseController();
        }
    }

    private void pauseController()
    {
        if(mController != null)
        {
            mController.removeListener();
        }
    }

    private void resumeController()
    {
        if(mController != null)
        {
            mController.setListener();
        }
    }

	/// <summary>
	/// The message is JSON with KeyCode, action and controllerId; action and controllerId are only
	/// logged. Four key codes map to item, skill, item 1 and jump, the jump also starting the
	/// long-jump timer; other codes are ignored.
	/// </summary>
	private void onKeyDown(string message)
	{
		JSONNode json = JSON.Parse(message);
		int keyCode = json["KeyCode"].AsInt;
		int action = json["action"].AsInt;
		int controllerId = json["controllerId"].AsInt;

		Debug.Log("keyCode:" + keyCode + " action:" + action + " controllerId:" + controllerId);

		if (keyCode == 96)
		{
			doPlayerItem();
		}
		else if (keyCode == 97)
		{
			doPlayerSkill();
		}
		else if (keyCode == 99)
		{
			doPlayerItem1();
		}
		else if (keyCode == 19)
		{
			doPlayerJump();
			startJumpDown();
		}
	}
}
