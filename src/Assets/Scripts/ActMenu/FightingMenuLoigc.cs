/*
 * Runs a PvP matchmaking menu. On start it registers lobby and client callbacks, sets the stamina
 * cost and the remaining-match label from brawlPlayed, fills the friend grid and starts the
 * looping matching text. The fight button goes through enterGame, which either starts a race and
 * deducts stamina or cancels it and refunds the same amount. It then swaps the enter and cancel
 * buttons and sets every friend entry's searching state. When a match server is reported,
 * onStartMatch connects to it. On connection, loadLevelAndStartGame cancels the race, unloads the
 * main menu UI and preloads the map and then the battle resources, reporting one combined progress
 * value.
 */
using System;
using System.Collections;using System.Collections.Generic;using System.Linq;
using System.Net;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class FightingMenuLoigc : URMenuBase {

	public GameObject FriendPrefarb;
	public UIGrid friendGrid;

	public UI2DSprite hostImg;
	public UI2DSprite GastImg;
	public UILabel GostVaictoryLabel;
	public UILabel HostLevel;
	public UILabel GostLevel;
	
	public UILabel modeDesc;
	public UILabel modeRule;
	public UI2DSprite modeName;
	public UI2DSprite modeSprite;

	public GameObject GostInfo;
    

	public GameObject EnterFight;
	public GameObject CancelFight;

	public UILabel mMatchText;
	public GameObject playGameEffect;

	/// <summary>
	/// True while a race request is active; enterGame flips it and OnClick reads it to decide
	/// between starting and cancelling.
	/// </summary>
	bool isEntering = false;

	public UILabel brwwlPvPCount;
	public UILabel winCount;

	public GameObject mBtnStart;

	public UILabel costStamiaLabel;
	/// <summary>
	/// Stamina taken when a race starts and given back when it is cancelled; it is set only in
	/// onStart, so the refund always matches the deduction.
	/// </summary>
	int costStamiaVal = 0;

	private LobbyClientListener _lobbyListener;

	List<GameObject> onLineList;
	List<GameObject> unLineList;
	public override void onStart ()
	{
		base.onStart ();

		_lobbyListener = FindObjectOfType<LobbyClientListener>();
		_lobbyListener.onAllPlayerJoinRoom = OnAllPlayerJoinRoom;
		_lobbyListener.onRoomPlayerChange = UpdatePlayerImg;
		_lobbyListener.onStartMatch = onStartMatch;
		
		RMDEMO_Client.Instance.onConnectToServer = onConnectToServer;

		// Fewer than 3 brawls played shows the remaining count and costs 10, e.g. brawlPlayed 1
		// gives "2/3" and x10; otherwise the label is "0/3" and the cost is 1.
		if(UserData.Instance.brawlPlayed < 3)
		{
			brwwlPvPCount.text =(3 - UserData.Instance.brawlPlayed).ToString() + "/" + 3.ToString();				 
			costStamiaVal = 10;
			costStamiaLabel.text = "x" + costStamiaVal.ToString();
		}
		else
		{
			brwwlPvPCount.text = "0" + "/" + 3.ToString();
			costStamiaVal = 1;
			costStamiaLabel.text = "x" + costStamiaVal.ToString();
		}

		//get frends 
        SetFriends();
		SetInfo();	

		var perWin = UserDataExt.GetPVPChaosCount(UserData.Instance,true);

		winCount.text = perWin.ToString();

		int currentId = 1; 

		SetModeInfo(currentId);

		StartCoroutine(SetMatchTitle());	
	}

	

	public override void OnClick (GameObject btn)
	{
		base.OnClick (btn);
		switch(btn.name)
		{
		case "btnFighting":
			// Only a start is blocked; a cancel (isEntering true) always passes, so the refund in
			// enterGame still happens. The check uses a fixed 10, not costStamiaVal.
			if(!isEntering && UserData.Instance.hp < 10)
			{
				SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
				return;
			}
			
			// enterGame returns the new isEntering value, so true means searching has begun and
			// the cancel button is shown.
			bool isEnter = enterGame();
			EnterFight.SetActive(!isEnter);
			CancelFight.SetActive(isEnter);
			Searching(isEnter);
			break;
		}
	}

	public void SetModeInfo(int getModeId)
	{
	}

	/// <summary>
	/// Toggles the race state and returns the new state. Cancelling restores the upper bar, hides
	/// the effect, cancels the race and refunds costStamiaVal. Starting hides the bar, shows the
	/// effect, sets the PvP type before StartPVPRace and deducts costStamiaVal.
	/// </summary>
	private bool enterGame(){
		if(isEntering){
			UpperBarLogic.Instance.hideMe(false);
			isEntering = false;
			playGameEffect.SetActive(false);
			RMDEMO_Client.Instance.CancelPVPRace();
			
			UserData.Instance.hp += costStamiaVal;
			return isEntering;

		}else{
			UpperBarLogic.Instance.hideMe(true);
			playGameEffect.SetActive(true);
			isEntering = true;
			PVPPrepareMenu.selectedPVPType = 5;
			RMDEMO_Client.Instance.StartPVPRace();

			UserData.Instance.hp -= costStamiaVal;
		}
		return isEntering;
	}

	/// <summary>
	/// Cycles the label every 0.5 s through the base text followed by zero to three "· " marks,
	/// then starts over. When count reaches 3, the three-mark text is shown before the reset. It
	/// loops until the coroutine is stopped or the object is destroyed.
	/// </summary>
	IEnumerator SetMatchTitle(){
		var text = "正在匹配";
		int count = 0;
		while(true)
		{
			mMatchText.text = text;
			if(count == 3)
			{
				text = "正在匹配";
				count = 0;
			}
			else 
			{
				text += "· ";
				count ++;
			}

			yield return new WaitForSeconds(0.5f);
		}
		
	}

	public void SetInfo(){
		// CheckIsHost returns true and CheckInvitationFriend returns false, so this branch runs
		// and the guest panel is hidden.
		if(CheckIsHost()){
			var userHeroId = "0";
            HostLevel.text = "Lv." + (UserData.Instance.level + 1).ToString();
            hostImg.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(userHeroId);

			if(!CheckInvitationFriend())
			{
				 GostInfo.SetActive(false);
			}
			else
			{
				GostInfo.SetActive(true);
			}
			
		}else{
			var FriendId = "0";
			
           	GostLevel.text = "Lv." + (UserData.Instance.level + 1).ToString();
			GastImg.sprite2D = Resources.Load<Sprite>("Client/Images/PlayerFace/player" + FriendId);
            GostVaictoryLabel.text = UnityEngine.Random.Range(10,20).ToString();
		}
	}

	private bool CheckInvitationFriend()
	{
		var flag = false;
		return flag;
	}

	private bool CheckIsHost()
	{
		var isHost = true;
		return isHost;
	}

	void PlayWithFriend(string getMessage)
	{
		URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance,getMessage);
	}


	/// <summary>
	/// Clones one entry per friend and keeps online and offline entries in separate lists. All
	/// online entries are parented first, so the grid lists them before offline ones. The template
	/// is active only while cloning and is hidden again at the end.
	/// </summary>
	void SetFriends()
	{
		onLineList = new List<GameObject>();
		unLineList = new List<GameObject>();
		FriendPrefarb.SetActive(true);
		var friendList = UserDataExt.OnlyFriendData();
		for(int i = 0; i < friendList.Count; i++)
		{
			var perFriend = FriendPrefarb.Clone();

			var friendName = friendList[i].name;

			// The face icon (1 to 8) and the victory count (0 to 49) are random for each entry.
			var showHeroImg = UnityEngine.Random.Range(1,9);
            var heroImg = SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(showHeroImg.ToString());

			var victoyCount = UnityEngine.Random.Range(0,50);

			var fLevel = friendList[i].level;

			var showFriends = perFriend.GetComponent<UIShowFriends>();

			showFriends.setFirendInfo(heroImg,friendName,friendList[i].isOnline,victoyCount, fLevel);

			showFriends.playWithFriend = PlayWithFriend;

			if(friendList[i].isOnline)
			{
				onLineList.Add(perFriend);
			}
			else
			{
				unLineList.Add(perFriend);
			}
		}
		for(int i = 0; i < onLineList.Count; i++)
		{
			onLineList[i].setParent(friendGrid.transform);
		}
		for(int i = 0; i < unLineList.Count; i++)
		{
			unLineList[i].setParent(friendGrid.transform);
		}
		friendGrid.repositionNow = true;
        FriendPrefarb.SetActive(false);
	}

	/// <summary>
	/// Every child of the friend grid must carry UIShowFriends, or GetComponent returns null here.
	/// </summary>
	void Searching(bool state)
	{
		var friends = friendGrid.GetChildList();
		foreach(var child in friends)
		{
			child.GetComponent<UIShowFriends>().Searching(state);
		}
	}

	bool GetState()
	{
		// Random.Range with ints excludes the upper bound, so the value is 0 to 8 and true comes
		// back for 5 of the 9 values.
		var randomCount = UnityEngine.Random.Range(0, 9);

		if(randomCount < 5 )
		{
			return true;
		}
		return false;
	}

	internal void UpdatePlayerImg(AccountWaitInfo[] infos)
	{
        mBtnStart.SetActive(false);

		SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes("Client/UI720/BattlePanel");
	}

	void onConnectToServer(AccountWaitInfo[] infos, Action<float> onResLoad)
	{
		loadLevelAndStartGame(LobbyClientListener.levelName, infos, onResLoad);
	}

	void onStartMatch(IPEndPoint server, uint id)
	{
		// The connection payload is the current hero view and the match id from the lobby.
		RMDEMO_Client.Instance.ConnectServer(server, String.Empty, new object[2]{ UserData.Instance.GetCurrentHeroView(), (uint)id});
	}

	internal void OnAllPlayerJoinRoom()
	{
		mBtnStart.SetActive(false);
	}

	internal void loadLevelAndStartGame(string levelName, AccountWaitInfo[] awis, Action<float> onResLoad)
	{
		// Stored so OnMapLoad and OnOneResLoad can report progress to the caller.
		this.onResLoad = onResLoad;

		StopCoroutine(SetMatchTitle());
		RMDEMO_Client.Instance.CancelPVPRace();
		
		URExtensions.UnloadMainMenuUI(SparkSingleton<UIManager>.Instance);
		
		StartCoroutine(startPreLoad(levelName, awis));
	}

	private IEnumerator startPreLoad(string levelName, AccountWaitInfo[] infos)
	{
		// The map load is awaited in full before the resource preload begins, which is what lets
		// progress split into two halves.
		yield return SparkSingleton<PreLoadManager>.Instance.StartCoroutine(SparkSingleton<PreLoadManager>.Instance.StartLoadPVPMap(LobbyClientListener.levelName, OnMapLoad));
		SparkSingleton<PreLoadManager>.Instance.StartPreLoadPVP(levelName, infos, OnOneResLoad);
	}

	Action<float> onResLoad;
	/// <summary>
	/// Resource progress fills the second half: 0.4 gives 0.5 + 0.2 = 0.7.
	/// </summary>
	private void OnOneResLoad(float progress)
	{
		var total = 0.5f + 0.5f * progress;
		if(onResLoad != null)
		{
			onResLoad(total);
		}
	}

	/// <summary>
	/// Map progress fills the first half: 0.4 gives 0.2.
	/// </summary>
	private void OnMapLoad(float progress)
	{
		var total = 0.5f * progress;
		if(onResLoad != null)
		{
			onResLoad(total);
		}
	}
	
	void OnDestroy()
	{
		// If TaskMenu is open, the main menu's weak guide is not popped.
		if(SparkSingleton<UIManager>.Instance.getMenu("TaskMenu") != null)
			return;

		var mainMenu = SparkSingleton<UIManager>.Instance.getMenu<MainMenuLogic2>();
		if(mainMenu != null)
		{
			mainMenu.PopWeakGuide();
		}
	}
	
}
