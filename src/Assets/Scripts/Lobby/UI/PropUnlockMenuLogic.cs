/*
 * Runs a prop selection screen with a left grid of category toggles, a bottom grid of the props in
 * the chosen category, and a detail panel with buttons to select, buy or go to a stage for the
 * highlighted prop. onStart fills _usingPropIds and _categoryIds, builds the categories, and
 * starts InitProps for slot 0. Toggle changes flow through OnCategoryChanged and OnPropClicked.
 * OnPropClicked sets each button label, and OnBtnConfirmClicked dispatches on that label text to a
 * server call or another menu. Two coroutines handle time: one rebuilds the grid when the next
 * temporary unlock expires, the other shows a live countdown for the selected prop.
 */
using Spark;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class PropUnlockMenuLogic : URMenuBase
{
	/// <summary>
	/// Base prop ids, one per category slot. Slot 0 holds -1 until onStart replaces it with the
	/// hero's unique prop. InitProps builds item ids as base + i, so category 1030 yields 1030,
	/// 1031 and so on.
	/// </summary>
	private int[] _categoryIds = new int[] { -1, 1010, 1020, 1030, 1040, 1050, 1060, 1070 };

	public UIToggle PropCategoryPref;
	public UIToggle PropItemPref;
	public UIGroupScrollView groupScrollView;
	public UIGrid GridLeft;
	public UIGrid GridBottom;

	public UILabel TxtName;
	public UILabel TxtDesc;
	public UILabel TxtTip;
	public UILabel TxtTime;
	public UI2DSprite ImgProp;
	public GameObject ImgLock;
	public SpriteRenderQ PropAni;

	public BoxCollider BtnSelect;
	public BoxCollider BtnBuy;
	public Color BtnColor;
	public Color BtnGray;

	public Sprite BtnSpriteSelect;
	public Sprite BtnSpriteBuy;
	public GameObject property;
	public GameObject propertyPrefab;
	public GameObject propertyBuffsParent;
	public GameObject propertyBuffsPrefab;

	public UIShowAttactUp AttactUpEffect;

	/// <summary>
	/// Last handled toggles; OnCategoryChanged and OnPropClicked compare against these to ignore
	/// repeated change events.
	/// </summary>
	private UIToggle _currentCategoryToggle;
	private UIToggle _currentPropToggle;
	/// <summary>
	/// Created in onStart before anything runs, so StopCoroutine in OnPropClicked always receives a
	/// non-null enumerator.
	/// </summary>
	private IEnumerator _countDownRefreshProps;
	private IEnumerator _countDownPropTime;
	/// <summary>
	/// Hero whose unique prop fills category slot 0; -1 means use the user's current hero.
	/// </summary>
	[HideInInspector]
	public int tempHeroId = -1;
	private List<UIToggle> _categoryToggleList = new List<UIToggle>();
	/// <summary>
	/// Maps each spawned bottom-grid item to its prop id. InitProps replaces it on every rebuild,
	/// so it only describes the items currently shown.
	/// </summary>
	private Dictionary<GameObject, int> _propIdDic = new Dictionary<GameObject, int>();
	/// <summary>
	/// In-use prop id per category slot, aligned with _categoryIds: index 0 is the hero's unique
	/// prop and indices 1..7 come from UserData. A 0 entry means nothing is equipped in that
	/// category.
	/// </summary>
	private List<int> _usingPropIds = new List<int>();

	/// <summary>
	/// Prop expire values are seconds counted from this epoch; CountDownRefreshProps subtracts it
	/// from the current time to compare against them.
	/// </summary>
	private static DateTime _startTime = new DateTime(2015, 7, 1, 0, 0, 0, DateTimeKind.Utc);//从2015,7,1开始,防止由于衰减数值过大时时间过长

	/// <summary>
	/// Raw stage value of the last stage-locked prop shown, kept with its +1000 offset so the go
	/// button can tell normal from hard.
	/// </summary>
	private int _level;
	public override void onStart()
	{
		base.onStart();
		// Clears out expired temporary props before the lists below are read from UserData.
		SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpProp();

		_countDownRefreshProps = CountDownRefreshProps();
		StartCoroutine(_countDownRefreshProps);
		_countDownPropTime = CountDownPropTime();
		if (tempHeroId == -1)
		{
			tempHeroId = UserData.Instance.currentHeroCfg;
		}
		int heroUniqueProp = HeroConfigData.Instance.GetOneHeroSpecData(tempHeroId).uniquePropId;
		// The unique prop must be placed in slot 0 before _usingPropIds and the category grid are
		// built, since both read _categoryIds[0].
		_categoryIds[0] = heroUniqueProp;
		_usingPropIds.Add(_categoryIds[0]);
		// Appends the user's equipped ids after the unique prop, so index i lines up with category
		// i; InitCategorys reads eight entries.
		_usingPropIds.AddRange(UserData.Instance.getPropIds());
		InitCategorys();
		StartCoroutine(InitProps(0));
		// Both buttons share one handler, which tells them apart by their current label text
		// rather than by which button was clicked.
		UIEventListener.Get(BtnSelect.gameObject).onClick = OnBtnConfirmClicked;
		UIEventListener.Get(BtnBuy.gameObject).onClick = OnBtnConfirmClicked;
	}

	private void InitCategorys()
	{
		for (int i = 0; i < _categoryIds.Length; i++)
		{
			var go = PropCategoryPref.gameObject.Clone();
			var toggle = go.GetComponent<UIToggle>();
			go.SetActive(true);

			// Slots 2 and 5 swap names, so any lookup by name finds them under each other's index;
			// all other slots are named by their index.
			if (i == 2) { go.name = "5"; }
			else if (i == 5) { go.name = "2"; }
			else { go.name = i.ToString(); }

			if (i == 0) _currentCategoryToggle = toggle;
			toggle.startsActive = i == 0;
			// Shows the equipped prop's icon, or the category's base prop when the slot is 0.
			var propId = (_usingPropIds[i] == 0 ? _categoryIds[i] : _usingPropIds[i]);

			SetCategoryIcon(go, propId);
			GridLeft.AddChild(go.transform);
			go.transform.localScale = Vector3.one;
			_categoryToggleList.Add(toggle);
			EventDelegate.Add(toggle.onChange, OnCategoryChanged);
			// Slot 0 gets no category red dot; the others are checked over five ids starting at
			// the base id.
			if (i > 0) UpdateNewTagByCategory(go.transform.Find("redDot").GetComponent<UI2DSprite>(), _categoryIds[i]);
		}

		GridLeft.repositionNow = true;
	}

	//设置最上层道具icon、名字
	private void SetCategoryIcon(GameObject togCategory, int propId)
	{
		OnePropSpecData prop = PropConfigData.Instance.GetOnePropSpecData(propId);

		string ani = prop.ani;
		string name = prop.name;
		var icon = PreLoadManager.Instance.GetItemIcon(ani);
		togCategory.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = icon;
		togCategory.transform.GetChild(1).GetComponent<UILabel>().text = name;
		// The current hero's unique prop gets no expiry badges and keeps its title position. Note
		// this compares against UserData.currentHeroCfg, not tempHeroId.
		if (propId != HeroConfigData.Instance.GetOneHeroSpecData(UserData.Instance.currentHeroCfg).uniquePropId)
		{
			if (!UserData.Instance.GetPropData(propId).unlocked)
			{
				togCategory.FindChild("time1").gameObject.SetActive(false);
				togCategory.FindChild("time2").gameObject.SetActive(false);
				togCategory.FindChild("time3").gameObject.SetActive(false);
				// Not permanently unlocked, so the prop may be a timed unlock. One badge is chosen
				// by whole days left: 3 or more shows time1, 1 to 2 shows time2, 0 shows time3.
				// For example, 1 day 20 hours gives Days = 1 and shows time2. A negative span
				// shows none.
				DateTime expire = UserDataExt.startTime + TimeSpan.FromSeconds(UserData.Instance.GetPropData(propId).expire);
				TimeSpan span = expire - ClientTime.Now;
				if (span.Days >= 3)
				{
					togCategory.FindChild("time1").gameObject.SetActive(true);
				}
				else if (span.Days < 3 && span.Days >= 1)
				{
					togCategory.FindChild("time2").gameObject.SetActive(true);
				}
				else if (span.Days < 1 && span.Days >= 0)
				{
					togCategory.FindChild("time3").gameObject.SetActive(true);
				}
				UpdateSpritePosition(togCategory, true);
			}
			else
			{
				togCategory.FindChild("time1").gameObject.SetActive(false);
				togCategory.FindChild("time2").gameObject.SetActive(false);
				togCategory.FindChild("time3").gameObject.SetActive(false);
				UpdateSpritePosition(togCategory, false);
			}
		}
	}
	//更新位置
	private void UpdateSpritePosition(GameObject togCategory, bool displaySprite)
	{
		GameObject title = togCategory.FindChild("Name");
		if (displaySprite)
		{
			// Moves the title right when a time badge is visible. Its x is a third of the label
			// width plus 3, so a 120-wide label sits at x = 43; without a badge it sits at x = 20.
			title.transform.localPosition = new Vector3(title.GetComponent<UILabel>().localSize.x / 3 + 3, title.transform.localPosition.y, 0);
		}
		else
		{
			title.transform.localPosition = new Vector3(20f, title.transform.localPosition.y, 0);
		}
	}
	//展示道具的属性
	private void DisPlayPropProperty(PropUnlockConfig.OnePropUnlockConfig propAttribut)
	{
		int count = propAttribut.property.Count;
		for (int i = 0; i < property.transform.childCount; i++)
		{
			// Destroy is deferred, so the child count and indices stay stable for the whole loop.
			Destroy(property.transform.GetChild(i).gameObject);
		}
		int index = 0;
		// Values of -1 are skipped. Rows are stacked by index, which only counts shown rows, so
		// skipped entries leave no gap. A value of 75 fills the slider to 0.75.
		for (int i = 0; i < count; i++)
		{
			if (propAttribut.property [i] != -1)
			{
				GameObject prop = propertyPrefab.Clone();
				prop.setParent(property.transform, 1f);
				prop.transform.GetChild(0).GetComponent<UISlider>().value = propAttribut.property [i] / 100f; 
				prop.transform.localPosition = new Vector3(227, -40 * index, 0);
				prop.SetActive(true);
				// Only the first three entries get a label, naming damage, control effect and
				// duration.
				if (i == 0)
				{
					prop.GetComponent<UILabel>().text = "伤害能力";
				}
				else if (i == 1)
				{
					prop.GetComponent<UILabel>().text = "控制效果";
				}
				else if (i == 2)
				{
					prop.GetComponent<UILabel>().text = "持续时间";
				}
				index++;
			}
		}
		//先清除上一个道具buff栏下所有的buff属性
		propertyBuffsParent.transform.DestroyAllChildren();
		// Attributes missing from BuffPropertyConfig are skipped. The row slot still uses i, so a
		// missing one leaves an empty 44-unit gap.
		for (int i = 0; i < propAttribut.attrs.Count; i++)
		{
			BuffProperty buffProperty = null;
			if (BuffPropertyConfig.Instance.ContainsKey(propAttribut.attrs[i].ToString()))
			{
				buffProperty = BuffPropertyConfig.Instance[propAttribut.attrs[i].ToString()];
				DisPlayPropPropertyBuffs(buffProperty, i);
			}
		}
	}
	//显示buff
	private void DisPlayPropPropertyBuffs(BuffProperty buffProperty, int index)
	{
		GameObject buffs = propertyBuffsPrefab.Clone();
		// The config desc is used as a format string with val as argument {0}.
		buffs.transform.GetChild(0).GetComponent<UILabel>().text = string.Format(buffProperty.desc, buffProperty.val);

		buffs.transform.SetParent(propertyBuffsParent.transform);
		buffs.transform.localScale = Vector3.one;
		buffs.transform.localPosition = new Vector3(193, -124 - 44 * index, 0);
		buffs.SetActive(true);
	}

	/// <summary>
	/// 初始化道具
	/// </summary>
	private IEnumerator InitProps(int categoryIndex)
	{
		// A fresh dictionary, so entries for the destroyed items are not kept.
		_propIdDic = new Dictionary<GameObject, int>();
		var children = GridBottom.GetChildList();
		// Removes children back to front so removing from the grid does not shift the indices
		// still to visit.
		for (int i = children.Count - 1; i >= 0; i--)
		{
			GridBottom.RemoveChild(children[i]);
			Destroy(children[i].gameObject);
		}
		// Waits one frame so the deferred Destroy calls finish before new items are added to the
		// grid.
		yield return null;
	
		var propToggleList = new List<UIToggle>();

		// Slot 0 shows only the unique prop. Other slots count config keys that start with the
		// base id divided by 10; for base 1030 that is every key starting with "103".
		var count = categoryIndex == 0 ? 1 : PropUnlockConfig.Instance.Keys.Count(key => key.StartsWith((_categoryIds[categoryIndex] / 10).ToString()));
		for (int i = 0; i < count; i++)
		{
			var newItem = PropItemPref.gameObject.Clone();
			var toggle = newItem.GetComponent<UIToggle>();
			newItem.SetActive(true);
			EventDelegate.Add(toggle.onChange, OnPropClicked);
			propToggleList.Add(toggle);

			GridBottom.AddChild(newItem.transform);
			newItem.transform.localScale = Vector3.one;

			var propId = _categoryIds[categoryIndex] + i;
			newItem.name = "btnEquip" + i.ToString("D2");
			var data = PropConfigData.Instance.GetOnePropSpecData(propId);
			var sprite = PreLoadManager.Instance.GetItemIcon(data.ani);
			newItem.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = sprite;
			_propIdDic[newItem] = propId;
			// The unique-prop slot gets one preselected item and stops before the lock, check mark
			// and new-tag handling.
			if(categoryIndex == 0)
			{
				toggle.startsActive = true;
				break;
			}

			var propData = UserData.Instance.GetPropData(propId);
			// The lock overlay (child 2) shows only when the prop is neither permanently nor
			// temporarily unlocked.
			if (!propData.unlocked && !propData.expireUnlocked)
			{
				newItem.transform.GetChild(2).gameObject.SetActive(true);
			}
			// Preselects and check-marks the prop equipped in this category.
			if (_usingPropIds[categoryIndex] == propId)
			{
				newItem.transform.FindChild("checkMark").gameObject.SetActive(true);
				toggle.startsActive = true;
			}
			else
			{
				toggle.startsActive = false;
			}
			UpdateNewTag(newItem.transform.Find("redDot").GetComponent<UI2DSprite>(), propId);
		}

		// If nothing equipped is in the list, the first item starts active so the detail panel
		// always has a selection.
		if(propToggleList.All(tog => !tog.startsActive)) propToggleList[0].startsActive = true;
		GridBottom.repositionNow = true;
		// Lets delayScroll proceed once the grid is built.
		isInitFinish = true;
		SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
	}

	public override void OnClick(GameObject btn)
	{
		base.OnClick(btn);

		// Group 2 holds the bottom prop toggles; the arrows move the active one by one position.
		var tog = UIToggle.GetActiveToggle(2);
		if (tog == null) return;
		var children = GridBottom.GetChildList();
		var index = children.IndexOf(tog.transform);
		switch (btn.name)
		{

		case "arrowLeft":
			// Arrows stop at either end of the grid instead of wrapping around.
			if (index == 0) return;
			children[index - 1].GetComponent<UIToggle>().value = true;
			// Called directly after setting the toggle value so the detail panel refreshes.
			OnPropClicked();
			break;
		case "arrowRight":
			if (index == children.Count - 1) return;
			children[index + 1].GetComponent<UIToggle>().value = true;
			OnPropClicked();
			break;
		}
	}

	private void OnCategoryChanged()
	{
		// Group 1 holds the category toggles; the event also fires when a toggle turns off, which
		// the null and same-toggle checks ignore.
		var tog = UIToggle.GetActiveToggle(1);
		if (tog == null || tog == _currentCategoryToggle) return;

		_currentCategoryToggle = tog;
		// The category index is the toggle's position in _categoryToggleList, which matches the
		// _categoryIds order.
		var index = _categoryToggleList.IndexOf(_currentCategoryToggle);

		StartCoroutine(InitProps(index));
	}

	private void OnPropClicked()
	{
		var tog = UIToggle.GetActiveToggle(2);
		if (tog != null) Debug.Log("OnPropClicked 0:" +  _propIdDic[tog.gameObject]);
		// Repeat events for the toggle already shown do nothing; the buy flow clears
		// _currentPropToggle to force a redraw.
		if (tog == null || _currentPropToggle == tog) return;
		_currentPropToggle = tog;
		var id = _propIdDic[tog.gameObject];
		var prop = PropConfigData.Instance.GetOnePropSpecData(id);
		var icon = PreLoadManager.Instance.GetItemIcon(prop.ani);
		ImgProp.sprite2D = icon;
		TxtDesc.text = prop.description;
		TxtName.text = prop.name;

		PropUnlockConfig.OnePropUnlockConfig propAttributConfig = null;
		//先清除特效
		PropAni.transform.DestroyAllChildren();
		if (PropUnlockConfig.Instance.ContainsKey(id.ToString()))
		{
			propAttributConfig = PropUnlockConfig.Instance[id.ToString()];
			//动画
			var target = Resources.Load<GameObject>(PropUnlockConfig.Instance.GetAni(id.ToString()));
			if (target)
			{
				var animation = target.Clone();
				animation.SetActive(true);
				animation.setParent(PropAni.transform, 1f);
				animation.transform.localPosition = new Vector3(0, -0.2f, 0);
				// Parenting and scaling come before updateRenderQ so the new renderer gets the
				// container's render order.
				animation.transform.localScale = new Vector3(1.1f, 1, 1);
				PropAni.updateRenderQ();
			}
			DisPlayPropProperty(propAttributConfig);
		}

		TxtTime.gameObject.SetActive(false);
		// Stops the last countdown; it is restarted below only for a timed unlock.
		StopCoroutine(_countDownPropTime);
		var propData = UserData.Instance.GetPropData(id);
		var unlockType = propAttributConfig.unlockType;
		// Locked branch: any prop except the unique one that has no user data, or is neither
		// unlocked nor timed-unlocked.
		if ((id != _categoryIds[0]) && (propData == null || (propData != null && !propData.unlocked && !propData.expireUnlocked)))
		{
			// Type 0 unlocks by clearing a stage. A stage value of 1000 or more means the hard
			// version: 1003 looks up stage 3, while _level keeps 1003 for the go button.
			if (unlockType == 0)
			{
				//剧情解锁
				var level = _level = propAttributConfig.stage;

				if (level >= 1000)
				{
					level -= 1000;
				}
				string stageName = StageConfig.Instance.getConfig(level).name;
				TxtTip.gameObject.SetActive(true);
				if (_level < 1000)
				{
					TxtTip.text = string.Format("通关[1FF8F0]{0}·普通[-]后解锁", stageName);
					BtnBuy.transform.GetChild(0).GetComponent<UILabel>().text = "前往";
					BtnBuy.gameObject.BeColours();
					BtnBuy.transform.GetChild(0).GetComponent<UILabel>().color = BtnColor;
					BtnBuy.transform.GetComponent<UI2DSprite>().sprite2D = BtnSpriteBuy;
				}
				else
				{
					TxtTip.text = string.Format("通关[DC17F3]{0}·困难[-]后解锁", stageName);
					BtnBuy.transform.GetChild(0).GetComponent<UILabel>().text = "前往";
					BtnBuy.gameObject.BeColours();
					BtnBuy.transform.GetChild(0).GetComponent<UILabel>().color = BtnColor;
					BtnBuy.transform.GetComponent<UI2DSprite>().sprite2D = BtnSpriteBuy;
				}
				BtnSelect.transform.GetChild(0).GetComponent<UILabel>().text = "还未获得";
				BtnSelect.gameObject.BeGray(false);
				BtnSelect.transform.GetChild(0).GetComponent<UILabel>().color = BtnGray;
			}
			else if (unlockType == 1)
			{
				TxtTip.gameObject.SetActive(false);
				BtnSelect.transform.GetChild(0).GetComponent<UILabel>().text = "还未获得";
				BtnSelect.gameObject.BeGray(false);
				BtnSelect.transform.GetChild(0).GetComponent<UILabel>().color = BtnGray;
				BtnBuy.transform.GetChild(0).GetComponent<UILabel>().text = "购买";
				BtnBuy.gameObject.BeColours();
				BtnBuy.transform.GetChild(0).GetComponent<UILabel>().color = BtnColor;
				BtnBuy.transform.GetComponent<UI2DSprite>().sprite2D = BtnSpriteBuy;

				ImgLock.SetActive(false);
			}
			// Returns early, so a locked prop never starts a countdown or clears its new tag.
			return;
		}
		else
		{
			// Owned prop: buying stays available but is greyed for stage-unlocked props.
			if (unlockType == 0)
			{
				BtnBuy.transform.GetChild(0).GetComponent<UILabel>().text = "购买";
				BtnBuy.gameObject.BeGray(false);
				BtnBuy.transform.GetChild(0).GetComponent<UILabel>().color = BtnGray;
				BtnBuy.transform.GetComponent<UI2DSprite>().sprite2D = BtnSpriteSelect;
			}
			else
			{
				BtnBuy.transform.GetChild(0).GetComponent<UILabel>().text = "购买";
				BtnBuy.gameObject.BeColours();
				BtnBuy.transform.GetChild(0).GetComponent<UILabel>().color = BtnColor;
				BtnBuy.transform.GetComponent<UI2DSprite>().sprite2D = BtnSpriteBuy;
			}

			TxtTip.gameObject.SetActive(false);
			ImgLock.SetActive(false);
			// The select button reads "selected" when this prop is the one in use for the current
			// category, and "select" otherwise.
			var index = _categoryToggleList.IndexOf(_currentCategoryToggle);
			if (_usingPropIds[index] != id)
			{
				BtnSelect.transform.GetChild(0).GetComponent<UILabel>().text = "选择";
				BtnSelect.gameObject.BeColours();
				BtnSelect.transform.GetChild(0).GetComponent<UILabel>().color = BtnColor;
			}
			else
			{
				BtnSelect.transform.GetChild(0).GetComponent<UILabel>().text = "已选择";
				BtnSelect.gameObject.BeGray(false);
				BtnSelect.transform.GetChild(0).GetComponent<UILabel>().color = BtnGray;
			}
		}
		// Only bought props on a timed unlock show the live countdown.
		if (unlockType == 1 && !propData.unlocked && propData.expireUnlocked)
		{
			TxtTime.gameObject.SetActive(true);
			_countDownPropTime = CountDownPropTime();
			StartCoroutine(_countDownPropTime);
		}
		// Ids below 1010 never get a new tag. The first view of an unlocked prop adds it to the
		// shown list, clears the dots, advances the unlock guide and saves the list.
		if (id >= 1010)
		{
			var newList = NewItemConfig.Instance.GetShowProps();
			if (!newList.Contains(id))
			{
				newList.Add(id);
				UpdateNewTag(tog.transform.Find("redDot").GetComponent<UI2DSprite>(), id);
				UpdateNewTagByCategory(_currentCategoryToggle.transform.Find("redDot").GetComponent<UI2DSprite>(), PropConfigData.PropId2BasePropId(id));	
				SparkSingleton<GuideManager>.Instance.UpdateCondtion(GuideManager.GuideId.PropUnlock);
				NewItemConfig.Instance.LocalSave();
			}
		}
	}
		

	//确认按钮
	private void OnBtnConfirmClicked(GameObject btn)
	{
		var btnText = btn.transform.GetChild(0).GetComponent<UILabel>().text;
		UIToggle tog = null;
		// The prop comes from _currentPropToggle, which OnPropClicked sets, not from the clicked
		// button.
		var propId = _propIdDic[_currentPropToggle.gameObject];
		switch (btnText)
		{
		case "选择":
			tog = UIToggle.GetActiveToggle(2);
			// Sends the user's record id for this prop, not its config id.
			StartCoroutine(SparkSingleton<URRestClient>.Instance.toBattleProp(
				(uint)UserData.Instance.GetPropData(propId).id,
				result =>
				{
					if (result.Success)
					{
						var index = _categoryToggleList.IndexOf(_currentCategoryToggle);
						int lastPropId = _usingPropIds[index];
						// The list is updated before setPropIds so the attack value read
						// afterwards reflects the new prop; the difference is shown as the gain.
						_usingPropIds[index] = propId;

						int attack = SparkSingleton<UserAttrManager>.Instance.UserAttack;
						int[] propids = new int[7];
						// Copies slots 1..7 only, since slot 0 is the hero's unique prop.
						for (int i = 0; i < 7; ++i)
						{
							propids[i] = _usingPropIds[i + 1];
						}
						UserData.Instance.setPropIds(propids);
						int attackAfter = SparkSingleton<UserAttrManager>.Instance.UserAttack;
						AttactUpEffect.ShowAttactUp(attackAfter - attack);

						BtnSelect.transform.GetChild(0).GetComponent<UILabel>().text = "已选择";
						BtnSelect.gameObject.BeGray(false);
						BtnSelect.transform.GetChild(0).GetComponent<UILabel>().color = BtnGray;
						// Finds the previously equipped item among the shown items to clear its
						// check mark; Key is null when it is not in this grid.
						var lastToggle = _propIdDic.FirstOrDefault(kv => kv.Value == lastPropId);
						if (lastToggle.Key != null)
							lastToggle.Key.transform.FindChild("checkMark").gameObject.SetActive(false);
						tog.transform.FindChild("checkMark").gameObject.SetActive(true);

						// Refreshes the category icon and badges to show the newly equipped prop.
						SetCategoryIcon(_currentCategoryToggle.gameObject, propId);
					}
					else
					{
						SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message, null);
					}
				}));
			break;
		case "前往":
			// Stages of 1000 or more open hard mode with the raw value as target level; lower
			// values open normal mode.
			var level = _level;
			if (level < 1000)
			{
				UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Normal);
				SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetLevel", level);
				SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetMode", 0);
				SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu", true).GetIntoMap(LevelSelectMenuLogic.comesFrom.games);
			}
			if (level >= 1000)
			{
				UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Hard);
				SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetLevel", level);
				SparkSingleton<PlayerPrefsManager>.Instance.SetInt("targetMode", 1);
				SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenuLogic>("GatesMenu", true).GetIntoMap(LevelSelectMenuLogic.comesFrom.games);
			}
			break;
		case "购买":
			// The confirm menu passes back the chosen payment type, which is forwarded to
			// unlockProp.
			SparkSingleton<UIManager>.Instance.popMenu<BuyPropConfirmMenuLogic>("BuyPropConfirmMenu", true).Init(propId, _type =>
			{
				StartCoroutine(SparkSingleton<URRestClient>.Instance.unlockProp(propId, _type, result =>
				{
					if (result.Success)
					{
						// Updates the top-bar currencies from the server's totals.
						UserData.Instance.processUpperbarItems(
							result.Gold,
							result.Diamond,
							result.Energy,
							result.Stamia);

						//把解锁提示变成时间显示
						DateTime expire = ClientTime.Now;
						var PropData = UserData.Instance.GetPropData(propId);

						// The server returns the new expiry, in seconds since the epoch, in
						// Message.
						PropData.expire = int.Parse(((CommonResult)result).Message);
						PropData.expireUnlocked = true;

						// Clearing the current toggle makes OnPropClicked redraw the same prop
						// with its new unlocked state and countdown.
						_currentPropToggle = null;
						OnPropClicked();

						var togBtn = UIToggle.GetActiveToggle(2);
						// Hides the lock overlay on the active item.
						togBtn.transform.GetChild(2).gameObject.SetActive(false);
					}
					else
					{
						SparkSingleton<UIManager>.Instance.PopCommonMenu(((CommonResult)result).Message, null);
					}
				}));
			});
			break;
		}
	}

	public override int getMenuState(int param)
	{
		var tog = UIToggle.GetActiveToggle(2);
		if (tog != null)
		{
			var id = _propIdDic[tog.gameObject];
			// Reports state 1 when the selected prop id is 1050, and 0 in all other cases,
			// including when there is no selection.
			if (id == 1050)
				return 1;
		}
		return 0;
	}

	private void UpdateNewTagByCategory(UI2DSprite newTag, int propBaseId)
	{
		// Checks five consecutive ids from the base. The dot shows when any owned prop among them,
		// permanent or timed, is not yet in the shown list.
		for (int i = 0; i < 5; i++)
		{
			var prop = UserData.Instance.Props.SingleOrDefault(s => s.propCfg == propBaseId + i);
			if (prop == null) continue;
			if (!prop.unlocked && !prop.expireUnlocked) continue;

			if (!NewItemConfig.Instance.GetShowProps().Contains(prop.propCfg))
			{
				newTag.enabled = true;
				return;
			}
		}
		newTag.enabled = false;
	}
	/// <summary>
	/// 刷新已解锁的道具
	/// 处理手机后台10min后,道具需要刷新的情况
	/// </summary>
	/// <returns></returns>
	private IEnumerator CountDownRefreshProps()
	{
		// Timed unlocks sorted by expiry, soonest first.
		var tempProps = UserData.Instance.Props.Where(data => data.expireUnlocked).OrderBy(data => data.expire).ToList();
		if (tempProps.Count > 0)
		{
			DateTime now = ClientTime.Now;
			int leftTime = 0;
			for (int i = 0; i < tempProps.Count; i++)
			{
				var prop = tempProps[i];
				// Seconds until expiry: expire minus seconds elapsed since _startTime. The first
				// positive value is the next expiry to wait for.
				double left = prop.expire - now.Subtract(_startTime).TotalSeconds;
				if (left > 0)
				{
					leftTime = (int)left;
					break;
				}
			}
			if (leftTime > 0)
			{
				// After the wait, expired props are removed and the current category's grid is
				// rebuilt.
				yield return new WaitForSeconds(leftTime);
				SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpProp();

				int currentCategoryIndex = _categoryToggleList.IndexOf(_currentCategoryToggle);

				StartCoroutine(InitProps(currentCategoryIndex));
				StartCoroutine(_countDownRefreshProps);
			}
		}
	}
		
	private IEnumerator CountDownPropTime()
	{
		// Reads the prop from _currentPropToggle, so it must be created only after OnPropClicked
		// has set it.
		var expire = UserDataExt.startTime + TimeSpan.FromSeconds(UserData.Instance.GetPropData(_propIdDic[_currentPropToggle.gameObject]).expire);
		TimeSpan span = expire - ClientTime.Now;
		while (span.Days >= 0 && span.Hours >= 0 && span.Seconds >= 0)
		{
			TxtTime.gameObject.SetActive(true);
			// Updates the label every second with the remaining time.
			TxtTime.text = SetLeftTimes(span);
			span = expire - ClientTime.Now;
			yield return new WaitForSeconds(1);
		}
	}

	private string SetLeftTimes(TimeSpan span)
	{
		// Shows green with days and hours at 3 or more days, orange at 1 to 2 days, and red under
		// a day. For example, 2 days 5 hours gives an orange "2天5小时". Under an hour shows minutes
		// and seconds; any negative span returns an empty string.
		if (span.Days >= 3)
		{
			return "[00FF00]" + span.Days + "天" + span.Hours + "小时后到期";
		}
		else if (span.Days < 3 && span.Days >= 1)
		{
			return "[FF9900]" + span.Days + "天" + span.Hours + "小时后到期";
		}
		else if (span.Days < 1 && span.Days >= 0)
		{
			if (span.Hours < 1 && span.Hours >= 0)
			{
				return "[FF0000]" + span.Minutes + "分" + span.Seconds + "秒后到期";
			}
			else if (span.Hours >= 1)
			{
				return "[FF0000]" + span.Hours + "小时" + span.Minutes + "分后到期";
			}
		}
		return string.Empty;

	}

	/// <summary>
	/// 控制选中状态下的角标
	/// </summary>
	/// <param name="newTag">New tag.</param>
	/// <param name="propid">Propid.</param>
	private void UpdateNewTag(UI2DSprite newTag, int propid)
	{
		// Ids below 1010 never show the tag. Otherwise it shows only for an owned prop (permanent
		// or timed) that is not yet in the shown list.
		if (propid < 1010)
		{
			newTag.enabled = false;
			return;
		}
		var prop = UserData.Instance.Props.SingleOrDefault(s => s.propCfg == propid);
		if (prop == null)
		{
			newTag.enabled = false;
			return;
		}
		if (!prop.unlocked && !prop.expireUnlocked)
		{
			newTag.enabled = false;
			return;
		}
		if (!NewItemConfig.Instance.GetShowProps().Contains(propid))
		{
			newTag.enabled = true;
			return;
		}
		newTag.enabled = false;
	}

	public void QuickScroll(int propId)
	{
	}

	private bool isInitFinish = false;
	/// <summary>
	/// Waits until InitProps has finished building the grid before scrolling.
	/// </summary>
	private IEnumerator delayScroll(int propId)
	{
		while(!isInitFinish)
		{
			yield return null;
		}
		ScrollToProp(propId);
	}

	private void ScrollToProp(int propId)
	{
		groupScrollView.ScrollToItem(this.PropId2ScrollIndex(propId));
		var index = this.PropId2BaseScrollIndex(propId);
		// Turning on the category toggle fires OnCategoryChanged, which rebuilds the grid for that
		// category.
		_categoryToggleList[index].value = true;
	}

	/// <summary>
	/// 把道具id转换为滚动到哪个index
	/// </summary>
	private int PropId2ScrollIndex(int propId)
	{
		// The unique prop maps to scroll index 2. Other props map to five slots per category after
		// the first five; with store index 1, base 1030 and prop 1032, the index is 2 × 5 + 2 =
		// 12.
		if (PropConfigData.IsUniqueProp(propId)) return 2;

		var baseId = PropConfigData.PropId2BasePropId(propId);
		var storeIndex = PropConfigData.BaseId2StoreIndex(baseId);

		return (storeIndex + 1) * 5 + propId - baseId;
	}

	/// <summary>
	/// 把道具id转换为滚动到哪个index
	/// </summary>
	private int PropId2BaseScrollIndex(int propId)
	{
		// Category slot 0 is the unique prop, so store indices shift by one to match
		// _categoryToggleList.
		if (PropConfigData.IsUniqueProp(propId)) return 0;

		var baseId = PropConfigData.PropId2BasePropId(propId);
		var storeIndex = PropConfigData.BaseId2StoreIndex(baseId);

		return storeIndex + 1;
	}
}
