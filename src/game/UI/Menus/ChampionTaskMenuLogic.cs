/*
 * Champion task lobby. onStart shows the three current Mist tasks with their values and icons, the
 * player's name, level and attack, reward icons for miskLevel, the remaining daily plays, the hero
 * model and a charm ranking list scrolled to the player. Buttons start the run, switch between the
 * task bar and the ranking bar, or open a friend invite menu whose callback sets the static
 * Friend, which ChampionClearingMenuLogic reads later. The static Popup and Open pair opens this
 * menu from elsewhere: when MistInfo.stage is -1 it first requests openMist, and it derives
 * miskLevel from completed level tasks through GetMiskLevel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalbeTia;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using ParticlePlayground;

public class ChampionTaskMenuLogic : MenuBase
{
	public GameObject taskBar;
	public UI2DSprite[] DropRewardIcons;	
		
	public UI2DSprite[] TaskImages;
	public UILabel[] TaskDesc;

	public Sprite[] typeSprite;
	
	
	public Transform heroViewHolder;
	public Transform FriendViewHolder;
	
	public UILabel TxtMyName;
	
	public UILabel TxtMyLevel;

	public UILabel TxtMyFighting;

	public UILabel TxtFriendName;

	public UILabel TxtFriendLevel;
	
	public UILabel TxtFirendFighting;
	
	public UILabel TxtLastTimes;

	public GameObject friendInfo;

	public GameObject TxtInvite  ;
	public GameObject InvitedBtn ;
	public UI2DSprite friendImg;
	
	public GameObject CoolRankBar;
	public Transform Arrow;
	
	public UIScrollTargetPos uiscrollToTarget;
	public UIGrid charmRankGrid;
	public GameObject charmRankPrefarb;
	private MistInfo _info;
	
	private OneStageConfig _oneStageConfig;
	/// <summary>
	/// Reward tier used to pick the reward icons; Open sets it to starLevel*3-3.
	/// </summary>
	public int miskLevel = 0;
	private int canClick = 0;
	
	/// <summary>
	/// Shared with ChampionClearingMenuLogic; cleared on each onStart and set when an invite
	/// succeeds.
	/// </summary>
	public static FriendRelation Friend{ get; set; }
	
	private List<int> _tasks = new List<int>();
	private List<int> _values = new List<int>();

	/// <summary>
	/// 0 while the task bar shows, 1 while the ranking bar has slid in.
	/// </summary>
	private int selecting = 0;

	public override void onStart()
	{
		base.onStart ();
		
		// Cleared so that a friend invited during an earlier visit is not carried into this one.
		ChampionTaskMenuLogic.Friend = null;
		
		var userinfo = UserData.Instance;
		_info = UserData.Instance.MistInfo;
		_tasks = _info.tasks;
		
		var tasks = _tasks.ToList();
		
		List<int> data = new List<int>(); 
		// Same pair layout as the clearing menu: the odd entries are quest ids, and data[1] is
		// kept as the value shown in each description.
		for( int i = 0; i < tasks.Count; i+=2)
		{
			data = ChampStage.Instance.GetTaskValue(_info.stage, tasks[i],tasks[i+1]);
			_values.Add(data[1]);
		}
		
		OneQuest quest = Quest4stage.Instance[_tasks[1].ToString()];		// 任务1
		setTaskValues(0,quest.display, quest.description, _values[0], quest.ani);
		quest = Quest4stage.Instance[_tasks[3].ToString()];				// 任务2
		setTaskValues(1,quest.display, quest.description, _values[1], quest.ani);
		quest = Quest4stage.Instance[_tasks[5].ToString()];				// 任务3
		setTaskValues(2,quest.display, quest.description, _values[2], quest.ani);
		
		
		TxtMyName.text = userinfo.name;
		TxtMyLevel.text = (userinfo.level+1).ToString();
		TxtMyFighting.text = SparkSingleton<UserAttrManager>.Instance.UserAttack.ToString();
		
		var rewardIconNames = riftDisplayConfig.Instance.GetRewardIconName(miskLevel);

		// The icon slot follows the item's position in the list, so a skipped type 9 item leaves
		// its slot untouched.
		for(int i = 0; i < rewardIconNames.Count; i++)
		{
			var item = ItemConfig.Instance.GetItemData(rewardIconNames[i]);
			if(item.type == 9) continue;
			var component = DropRewardIcons[i];
			
			component.sprite2D = null;
			
			// Existing children are removed first so that only the new icon prefab remains in the
			// slot.
			component.cachedTransform.DestroyAllChildren();
			
			var prefarb = ItemConfig.Instance.GetItemIconPrefab(item.itemId.ToString());
			
			prefarb.setParent(component.cachedTransform);
			
			prefarb.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			
		}
		
		// Remaining plays out of three, floored at zero: 1 played gives "2/3" and 5 played gives
		// "0/3".
		TxtLastTimes.text = Mathf.Max(3-userinfo.mistGamePlayed,0).ToString()+"/3";
		
		StartCoroutine(setCurrentHeroView());
		
		StartCoroutine(setCharmRankList());
	}

	
	IEnumerator setCurrentHeroView()
	{
		// Waits one frame before building the hero model.
		yield return null;
		
		var currentHeroName = UserData.Instance.GetCurrentHeroView();
		var currentHeroView = Resources.Load<GameObject>("Client/Character/FrontView/"+currentHeroName+"Front").Clone();
		
		currentHeroView.setParent(heroViewHolder);
		
		currentHeroView.transform.ShowGameObject("Character");
		
		// Particles are scaled to the model's world x scale, then every PlaygroundParticlesC on
		// the model, including inactive ones, is disabled.
		var scaler = currentHeroView.AddComponent<ParticleScalerRunTime>();
		
		scaler.scale = currentHeroView.transform.lossyScale.x;
		
		var coms = currentHeroView.GetComponentsInChildren<PlaygroundParticlesC>(true);
		
		for(int i = 0; i < coms.Length;i++)
		{
			coms[i].enabled = false;
		}
		
		// The widget and its depth are added a frame later, after the model is in place.
		yield return 0;
		
		var widget =	currentHeroView.AddComponent<prefarbWidget>();
		
		widget.depth = 2;
	}
	
	IEnumerator setCharmRankList()
	{
		// Without ranking data there is no list and no scroll.
		if(PlayerRankManager.rankWorldList == null) yield break;
		
		var isMind = 0;
		
		// One row is cloned per member. isMind ends as the index of the player's own entry, or 0
		// if the player is absent.
		for(var i = 0; i < PlayerRankManager.rankWorldList.members.Count; i++)
		{
			GameObject charmRankItem = charmRankPrefarb.Clone() as GameObject;			
			
			if( PlayerRankManager.rankWorldList.members[i].id == UserData.Instance.id )
			{
				isMind = i;
			}
			charmRankItem.setParent(charmRankGrid.transform);			
		}
		
		// autoScroll waits a frame, after repositionNow has been set below, before scrolling to
		// that index.
		StartCoroutine(autoScroll(isMind));

		charmRankGrid.repositionNow = true;
		
	}
	
	private IEnumerator autoScroll(int index)
	{
		yield return 0;
		uiscrollToTarget.ScrollerTargetPos(index);	
	}
	
	private void setTaskValues(int index, string title, string desc, int replace, string ani)
	{
		TaskDesc[index].text = string.Format(desc, replace);
		
		TaskImages[index].sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTaskIcon(ani);
		
	}	
	
	public override void OnClick (GameObject btn)
	{
		if (!OnClickEnable) return;
		base.OnClick (btn);

		switch(btn.name)
		{
		case "btnReturn":
			UpperBarLogic.Instance.doBack();
			unpopMe();
			break;
		case "btnStart":				
			beginChamp();			
			break;
		case "btnAbandon":
			// Abandoning is not allowed; only a message is shown.
			SparkSingleton<UIManager>.Instance.PopCommonMenu("目前无法放弃参赛资格, 加油吧少年!");
			break;
		case "coolRank":
			StartCoroutine(switchBar());
			break;
		case "InviteFriendBtn":
			setFritend();
			break;
		}
	}	

	private bool isInviteFriend;
	
	private void setFritend()
	{
		// Opens the invite menu only when none is open already.
		var menu = SparkSingleton<UIManager>.Instance.getMenu<RankBarLogic>();
		if(menu == null)
		{
			TxtInvite.SetActive(!isInviteFriend);
			
			var rankBarLogic = SparkSingleton<UIManager>.Instance.popMenu<RankBarLogic>("InviteFriendMenu",true);			
			rankBarLogic.callBackInvited = SuccessInvitedFriend;
			
		}
	}
	
	/// <summary>
	/// Called back from the invite menu. Replaces the earlier friend model by destroying only the
	/// first child, publishes the friend through Friend, and fills the friend panel, including a
	/// computed attack value.
	/// </summary>
	private void SuccessInvitedFriend(FriendRelation getFl)
	{
		isInviteFriend = true;
		
		TxtInvite.SetActive(!isInviteFriend);
		
		if (FriendViewHolder.transform.childCount > 0) {
			Destroy(FriendViewHolder.transform.GetChild(0).gameObject);
		}
		
		Friend = getFl;

		var frinedata = getFl.data;
		
		friendInfo.SetActive(true);

		var heroName = HeroConfigData.Instance.GetHeroViewName(frinedata.hero.configID, 1);
				
		GameObject heroView = Resources.Load<GameObject>("Client/Character/FrontView/"+heroName+"Front").Clone();
		
		heroView.setParent(FriendViewHolder);
		
		heroView.transform.ShowGameObject("Character");
		
		heroView.AddComponent<ParticleScalerRunTime>().scale = heroView.transform.lossyScale.x;
		
		var coms = heroView.GetComponentsInChildren<PlaygroundParticlesC>(true);
		
		for(int i = 0; i < coms.Length;i++)
		{
			coms[i].enabled = false;
		}
		
		var widget =	heroView.AddComponent<prefarbWidget>();
		
		widget.depth = 2;
		
		TxtFriendName.text = frinedata.name;

		TxtFriendLevel.text = (frinedata.level+1).ToString();
			
		TxtFirendFighting.text = ((int)SparkSingleton<UserAttrManager>.Instance.CalcUserAttack (
											frinedata.hero,
											frinedata.pet,										
											frinedata.equips,
											frinedata.battleProps.ToArray ())).ToString();

		// The integer Range excludes its upper bound, so the face icon is one of 1 to 8.
		var img = UnityEngine.Random.Range(1,9);
		
		friendImg.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(img.ToString());
	}
		
	
	private IEnumerator switchBar()
	{		
		var tpPos = CoolRankBar.GetComponent<TweenPosition>();
		
		// The wait equals the position tween's duration plus delay, so the task bar is hidden only
		// after the slide finishes.
		var time = tpPos.duration + tpPos.delay;
		
		if( selecting == 0)
		{	
			
			taskBar.GetComponent<TweenAlpha>().PlayForward();
			
			CoolRankBar.GetComponent<TweenPosition>().PlayForward();
			
			Arrow.eulerAngles = new Vector3(0,0,180);
			
			yield return new WaitForSeconds(time);
			
			taskBar.SetActive(false);
			selecting = 1;
			
		}
		else
		{
			// The task bar is reactivated first so its reverse fade can be seen; the fade starts
			// 0.1 seconds after the ranking bar starts back.
			taskBar.SetActive(true);
									
			CoolRankBar.GetComponent<TweenPosition>().PlayReverse();
			
			yield return new WaitForSeconds(0.1f);
			taskBar.GetComponent<TweenAlpha>().PlayReverse();
			
			Arrow.eulerAngles = new Vector3(0,0,0);
			selecting = 0;
			
		}
	}
	
	void beginChamp()
	{
		// Below 10 hp, the stamina purchase menu opens instead of entering.
		if(UserData.Instance.hp < 10 )
		{
			var consetMenu = SparkSingleton<UIManager>.Instance.popMenu<DiamondBuyCoinBar>("ConversionMenu",true);			
			consetMenu.simpleToBuyStamia();			
			return;
		}
		
		// On success with a real stage, this switches to Mist mode, clears the UI and loads the
		// stage's scene; a failed result shows the daily-limit message.
		StartCoroutine(SparkSingleton<URRestClient>.Instance.enterMist((MistInfo info)=>{
			if ((info as CommonResult).Success == true) {
				if (info.stage != -1) {				
					UserConfig.Instance.SetPVEMode(UserConfig.GameMode.Mist);
					
					SparkSingleton<UIManager>.Instance.UnloadMainMenuUI();
					SparkSingleton<UIManager>.Instance.unpopAll();
					
					var seed = UnityEngine.Random.Range(0,100);
					LoadingSceneMenuLogic loadingSceneMenu = SparkSingleton<UIManager>.Instance.popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu", true);
					// The stage splits into tens and units, so stage 23 loads "Map_2_3".
					loadingSceneMenu.sceneName = "Map_" + (info.stage / 10) + "_" + info.stage % 10;
				    loadingSceneMenu.level = UserData.Instance.bestLevel;
				    loadingSceneMenu.isShowImgTipMenu = true;
				    // The hp from the response is added to the local hp.
				    UserData.Instance.hp += info.hp;
				    // About half the time the centered text tip is also enabled; the image tip is
				    // on in both branches.
				    if(seed < 50 )
				    {
					    loadingSceneMenu.isShowCenterTextTip = true;
				    }
				    else
				    {
					    loadingSceneMenu.isShowImgTipMenu = true;
				    }
				    // Stage, tasks and level are stored on the battle manager, whose MistStage the
				    // clearing menu reads later.
				    SparkSingleton<ClientBattleManager>.Instance.MistStage = info.stage;
				    SparkSingleton<ClientBattleManager>.Instance.MistTask = info.tasks;
				    SparkSingleton<ClientBattleManager>.Instance.MistLevel =info.level;
				}
			}
			else
			{
				SparkSingleton<UIManager>.Instance.FloatBar("今日关卡挑战次数已用完，明日继续加油");
			}
		}));
	}
	
	public static void Popup<T>(MonoBehaviour sender, string prefabName, bool isUnpopSender = true, bool isUnpopMainMenu = false ) where T : MenuBase
	{
		// Computed before any request, so it reflects the level data at the time of the call.
		int starLevel = GetMiskLevel ();
		
		// Stage -1 means no Mist is open yet. openMist is requested first, and on success its
		// result replaces MistInfo before opening. A failure shows the server message in the
		// common menu.
		if(UserData.Instance.MistInfo.stage == -1)
		{
			sender.StartCoroutine(
			SparkSingleton<URRestClient>.Instance.openMist(1,0, (MistInfo result) => {
				if ((result as CommonResult).Success == true)
				{
					UserData.Instance.MistInfo = result;
					UpperBarLogic.Instance.updateValues(); 
					Open<T>(prefabName, starLevel,isUnpopSender, isUnpopMainMenu);
				}
				else
				{
					var menu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
					menu.setText((result as CommonResult).Message);
				}
			}));
		}
		else
		{
			Open<T>(prefabName, starLevel,isUnpopSender, isUnpopMainMenu);	
		}		
	}
	
	private static void Open<T>(string prefabName, int starLevel, bool isUnpopSender, bool isUnpopMainMenu ) where T : MenuBase
	{
		// Any non-negative gold passes; negative gold shows a message instead.
		if(UserData.Instance.gold >= 0){
			
			if (isUnpopMainMenu)
			{
				UpperBarLogic.Instance.addBackLog("MainMenu");
				SparkSingleton<UIManager>.Instance.unpopMenu<MainMenuLogic2>();
			}			

			// Closes or hides the open menu of type T, not sender itself.
			if( isUnpopSender )
			{
				SparkSingleton<UIManager>.Instance.unpopMenu<T>();
			}
			else
			{
				SparkSingleton<UIManager>.Instance.getMenu<T>().gameObject.SetActive(false);
			}

			if (!string.IsNullOrEmpty(prefabName))
			{ 
				UpperBarLogic.Instance.addBackLog(prefabName);
			}
			var churchModel = SparkSingleton<UIManager>.Instance.popMenu<ChampionTaskMenuLogic>("InviteMenu",true);
			
			var levelIndex = starLevel;
			// Star level 1 gives 0, 3 gives 6 and 6 gives 15.
			churchModel.miskLevel = levelIndex*3 - 3 ;
		}
		else
		{
			SparkSingleton<UIManager>.Instance.PopCommonMenu("胜利币不足!");
		}
	}

	
	private static int GetMiskLevel()
	{
		var heroLevel = 0;
		var hasCompleteLevelTaskCount = 0;
		
		// Counts completed task flags over levels 0 through starBestLevel, up to three per level.
		var list = UserData.Instance.Levels.FindAll(s=>s.level >= 0 && s.level <= UserData.Instance.starBestLevel);
		
		for(int i =0; i < list.Count; i++)
		{
			var levelInfo = list[i];
			
			if(levelInfo.task0)
			{
				hasCompleteLevelTaskCount++;
			}
			
			if(levelInfo.task1)
			{
				hasCompleteLevelTaskCount++;
			}
			
			if(levelInfo.task2)
			{
				hasCompleteLevelTaskCount++;
			}
		}		
		
		// Count bands map to 1 to 6: under 5 gives 1, 5 to 59 gives 2, 60 to 89 gives 3, 90 to 119
		// gives 4, 120 to 160 gives 5, and above 160 gives 6. For example, 70 completed tasks
		// gives 3.
		if(hasCompleteLevelTaskCount < 5)
		{
			heroLevel = 1;
		}
		else if( hasCompleteLevelTaskCount >= 5 && hasCompleteLevelTaskCount < 60)
		{
			heroLevel = 2;
		}
		else if(hasCompleteLevelTaskCount >= 60 && hasCompleteLevelTaskCount < 90)
		{
			heroLevel = 3;
		}
		else if( hasCompleteLevelTaskCount >= 90 && hasCompleteLevelTaskCount < 120)
		{
			heroLevel = 4;
		}
		else if(hasCompleteLevelTaskCount >= 120 && hasCompleteLevelTaskCount <= 160)
		{
			heroLevel = 5;
		}
		else
		{
			heroLevel = 6;
		}
		return heroLevel;
	}
	
}
