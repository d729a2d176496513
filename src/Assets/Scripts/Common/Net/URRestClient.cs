/*
 * Wraps the game's HTTP API as Unity coroutines. Each request method builds a URRestRequest for a
 * path, adds its parameters and wraps it in a RestTask typed to the expected reply. It then yields
 * on one of the Call helpers and passes the reply's Data to the caller's callback only when
 * task.interrupted is still false. Two RestSharp clients are held: centerClient is built in Awake
 * from CenterAPI, and client is built only when SetupRestClient receives the game API base, so
 * SetupRestClient must run before any method that goes through Call or CallWithoutInteractive.
 * Call shows a wait panel and re-sends after the player confirms a failure dialog, ending only on
 * a 200 or a 401; CallWithoutInteractive shows no wait panel and makes one attempt. On a 401 both
 * helpers mark the task interrupted and show a dialog whose OK button logs the player out, so the
 * request methods skip their callbacks.
 */
using RestSharp;
using Spark;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

/// <summary>
/// Request methods run their inner requests with this component's own StartCoroutine, so the nested
/// Call coroutines live on this object rather than on the caller's.
/// </summary>
public class URRestClient : SparkSingleton<URRestClient>
{
	/// <summary>
	/// Awake does not build client from this default; only SetupRestClient creates client, and it
	/// first overwrites this field with the value it is given.
	/// </summary>
	public string APIPath = "http://test.api.example/RalbeTia/";
	/// <summary>
	/// Used only to build centerClient in Awake, so a change made after Awake has no effect on
	/// requests.
	/// </summary>
	public string CenterAPI;
	/// <summary>
	/// Read only in Awake, and only when CenterAPI is empty; it chooses between the two built-in
	/// center addresses.
	/// </summary>
	public bool UseTestCenter;
	/// <summary>
	/// Of the request methods here, only useCDKey reaches this client, through CallCenter;
	/// CallCenterWithoutInteractive also routes to it.
	/// </summary>
	RestClient centerClient;
	/// <summary>
	/// Null until SetupRestClient runs; every task started through Call or CallWithoutInteractive
	/// without an explicit client is handed this one.
	/// </summary>
	RestClient client;

	public void Awake ()
	{
		if (string.IsNullOrEmpty (CenterAPI)) // the scene's value (ClientBoot's +CENTER setting) comes first
			CenterAPI = UseTestCenter ? "http://192.168.10.40/URCenterServer/" : "http://center.example/URCenterServer/";
		// Built once with the resolved address; later edits to CenterAPI do not rebuild it.
		centerClient = new RestClient (CenterAPI);
		// RestSharp's Timeout is in milliseconds, so each center request is given 20 seconds;
		// SetupRestClient gives the game client the same limit.
		centerClient.Timeout = 20000;
	}

	public void SetupRestClient (string API)
	{
		// Replaces any earlier client. A task that is already running keeps the client it was
		// handed, because Call assigns task.client on each attempt just before Run.
		APIPath = API;
		client = new RestClient (APIPath);
		client.Timeout = 20000;
	}

	public IEnumerator doLogin (Action<bool, LoginResult> callback)
	{
		// Sends the lobby passport, the SDK channel id and the client version. When not
		// interrupted, the callback's flag is true even if Data.Success is false, so callers must
		// check Success themselves.
		var req = new URRestRequest ("api/login");
		req.AddParameter ("passport", LobbyClient.Instance.passport);
		req.AddParameter ("channelId", SparkSDKManager.Instance.ChannelId);
		req.AddParameter ("ver", RMDEMO_Manager.Ver);
		var task = new RestTask<LoginResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			// Only a successful login sets the client clock from the server's time field.
			if (task.response.Data.Success) {
				ClientTime.setTime (task.response.Data.time);
			}
			callback (true, task.response.Data);
		}
	}

	public IEnumerator getRankOpenTime (Action<CommonResult> callback)
	{
		// Sends userid 0 to the login path and passes the parsed CommonResult on unchanged.
		var req = new URRestRequest ("api/login");
		req.AddParameter ("userid", 0);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator getServerConfig (Action<Dictionary<string, string>> callback)
	{
		// The reply is parsed twice in effect: the task produces typed Data, but the callback
		// receives a fresh parse of the raw body.
		var req = new URRestRequest ("api/serverconfig");
		var task = new RestTask<Dictionary<string, string>> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			// RestSharp's JsonDeserializer turns task.response.Content into a string-to-string
			// map; task.response.Data is not read here.
			RestSharp.Deserializers.JsonDeserializer deserial = new RestSharp.Deserializers.JsonDeserializer ();
			callback (deserial.Deserialize<Dictionary<string, string>> (task.response.Content));
		}
	}

	public IEnumerator useCDKey (string cdkey, Action<CommonResult> callback)
	{
		// The only request method in this class sent to the center server; it carries the shared
		// URRestRequest.token together with the key.
		var req = new URRestRequest ("cdkey");
		req.AddParameter ("cdkey", cdkey);
		req.AddParameter ("token", URRestRequest.token);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (CallCenter (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator enterLevel (int scene, int level, bool isHard, Action<bool, LevelStartResult> callback)
	{
		// api/gamelevel is shared by enterLevel, reportLevelResult, reportTeachLevelResult and
		// enterPVP, and only their parameter sets differ.
		var req = new URRestRequest ("api/gamelevel");
		req.AddParameter ("scene", scene);
		req.AddParameter ("level", level);
		req.AddParameter ("isHard", isHard);
		var task = new RestTask<LevelStartResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (true, task.response.Data);
		}
	}

	internal IEnumerator refreshDailyTask (Action<List<TaskStatus>> callback)
	{
		// api/dailytask is also the path for buyDailyTask, changeDailyTask, reportTaskStatus,
		// completeDailyTask and getDailyTaskFinalReward; this one sends no parameters and expects
		// a list of TaskStatus.
		var req = new URRestRequest ("api/dailytask");
		var task = new RestTask<List<TaskStatus>> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator PVEFarm (bool isHard, bool farmAll, int level, Action<FarmResult> callback)
	{
		// Shares api/pvefarm with PVEFarmresettimes, which omits farmAll and expects a
		// FarmResttimes reply instead of a FarmResult.
		var req = new URRestRequest ("api/pvefarm");
		req.AddParameter ("isHard", isHard);
		req.AddParameter ("farmAll", farmAll);
		req.AddParameter ("level", level);
		var task = new RestTask<FarmResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	//请求重置次数
	public IEnumerator PVEFarmresettimes (bool isHard, int level, Action<FarmResttimes> callback)
	{
		// Same path as PVEFarm, but without the farmAll parameter.
		var req = new URRestRequest ("api/pvefarm");
		req.AddParameter ("isHard", isHard);
		req.AddParameter ("level", level);
		var task = new RestTask<FarmResttimes> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator getItemCost (int shopType, Action<string> callback)
	{
		// The task is typed as JsonObject only so it can run; the callback receives the raw
		// response body string and does its own parsing.
		var req = new URRestRequest ("api/ShopQuery");
		req.AddParameter ("shopType", shopType);
		var task = new RestTask<JsonObject> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted)
			callback (task.response.Content);
	}

	public IEnumerator moneyPurchase (string itemId, Action<RewardResult> callback)
	{
		var req = new URRestRequest ("api/DiamondPurchase");
		req.AddParameter ("itemId", itemId);
		req.AddParameter ("param", null);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	//钻石商城购买
	public IEnumerator diamondPurchase (string itemId, Action<RewardResult> callback)
	{
		var req = new URRestRequest ("api/DiamondPurchase");
		req.AddParameter ("itemId", itemId);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	public IEnumerator getFirstChargeFragment(Action<RewardResult> callback)
    {
		// UserData.Instance.id is cast to int before it is sent as userid.
		var req = new URRestRequest("api/getfirstchargeframgent");
		req.AddParameter("userid", (int)UserData.Instance.id);
		var task = new RestTask<RewardResult>(req);
		yield return StartCoroutine(Call(task));
		if (!task.interrupted)
		{
			callback(task.response.Data);
		}
	}

	public IEnumerator reportLevelResult (string token, List<LevelConditionStatus> status, int finishTime, Action<bool, LevelCompleteResult> callback)
	{
		// Shares api/gamelevel with enterLevel, but sends the level token, the condition results
		// and the finish time.
		var req = new URRestRequest ("api/gamelevel");
		req.AddParameter ("token", token);
		// The condition list is sent as a single SimpleJson string rather than as separate
		// parameters.
		req.AddParameter ("status", SimpleJson.SerializeObject (status));
		req.AddParameter ("time", finishTime);
		// Pending daily-task changes from DailyTaskManager are sent with the level report, so one
		// request reports both.
		req.AddParameter ("dailyTask", DailyTaskManager.Instance.getChangedTaskStatus ());
		var task = new RestTask<LevelCompleteResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (true, task.response.Data);
		}
	}

	public IEnumerator reportTeachLevelResult (int levelIndex, int victroyCoin, Action<bool, LevelCompleteResult> callback)
	{
		// The tutorial level index is sent as arg together with the coin amount.
		var req = new URRestRequest ("api/gamelevel");
		req.AddParameter ("arg", levelIndex);
		req.AddParameter ("victoryCoin", victroyCoin);
		var task = new RestTask<LevelCompleteResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (true, task.response.Data);
		}
	}

	public IEnumerator enterPVP (int pvpType, Action<ResourceResult> callback)
	{
		// Sends only pvpType on the shared api/gamelevel path and expects a ResourceResult.
		var req = new URRestRequest ("api/gamelevel");
			req.AddParameter ("pvpType", pvpType);
		var task = new RestTask<ResourceResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator reportPVPBountyResult (int pvpType, MatchData[] matchDatas, Action<bool, IEnumerable<PVPBountyRaceResult>> callback)
	{
		// Runs through CallWithoutInteractive, so a failure shows no wait panel or retry dialog.
		var req = new URRestRequest ("api/pvpraceresult");
		// The pvpType argument is not read; the request carries PVPType.Bounty cast to int.
		req.AddParameter ("pvpType", (int)PVPType.Bounty);
		// The whole match array is sent as one SimpleJson string.
		req.AddParameter ("matchDataStr", SimpleJson.SerializeObject (matchDatas));
		var task = new RestTask<List<PVPBountyRaceResult>> (req);
		yield return StartCoroutine (CallWithoutInteractive (task));
		if (!task.interrupted) {
			callback (true, task.response.Data);
		} else {
			// Unlike most methods here, the callback still runs when the task is interrupted, with
			// false and null, so the caller learns that the report did not go through.
			callback (false, null);
		}
	}

	public IEnumerator getUserData (Action<bool, UserData> callback)
	{
		var req = new URRestRequest ("api/userdata");
		var task = new RestTask<UserData> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			// initTaskStatus runs on the fetched UserData before the callback receives it.
			task.response.Data.initTaskStatus ();
			callback (true, task.response.Data);
		}
	}

	public IEnumerator getCfgVersion (Action<CommonResult> callback)
	{
		// Shares api/config with getCfgFile; with no fileName it expects only a CommonResult
		// describing the configuration.
		var req = new URRestRequest ("api/config");
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator getCfgFile (string fileName,Action<CommonResult> callback)
	{
		var req = new URRestRequest ("api/config");
		req.AddParameter ("fileName", fileName);
		var task = new RestTask<CommonResult> (req);
		// Config files are fetched without the wait panel or retry. On a non-200 reply other than
		// 401, only the status is logged and the callback is skipped.
		yield return StartCoroutine (CallWithoutInteractive (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator updateUserData (Action<PVPResourceResult> callback)
	{
		// Takes no parameters and expects a PVPResourceResult.
		var req = new URRestRequest ("api/userdata/update");
		var task = new RestTask<PVPResourceResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator updateUserName (string newName, Action<CommonResult> callback)
	{
		// The new name is sent as newName, and the server's CommonResult is passed on without any
		// check here.
		var req = new URRestRequest ("api/userdata/rename");
		req.AddParameter ("newName", newName);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator doRefreshBuffAndProp (int type, Action<ResourceResult> callback)
	{
		var req = new URRestRequest ("api/matchprepare");
		req.AddParameter ("type", type);
		var task = new RestTask<ResourceResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator upgradeHero (uint heroId, Action<HeroUpgradeResult> callback)
	{
		// The hero requests share api/hero and differ only by the action value: upgrade, toBattle,
		// unlock or evo, each with heroId.
		var req = new URRestRequest ("api/hero");
		req.AddParameter ("action", "upgrade");
		req.AddParameter ("heroId", heroId);
		var task = new RestTask<HeroUpgradeResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator heroToBattle (int heroId, Action<CommonResult> callback)
	{
		// heroId is an int here but a uint in upgradeHero; both are sent under the same parameter
		// name.
		var req = new URRestRequest ("api/hero");
		req.AddParameter ("action", "toBattle");
		req.AddParameter ("heroId", heroId);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator unlockHero (int heroId, Action<HeroEvoResult> callback)
	{
		var req = new URRestRequest ("api/hero");
		req.AddParameter ("action", "unlock");
		req.AddParameter ("heroId", heroId);
		var task = new RestTask<HeroEvoResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator evoHero (int heroCfg, Action<HeroEvoResult> callback)
	{
		var req = new URRestRequest ("api/hero");
		req.AddParameter ("action", "evo");
		req.AddParameter ("heroId", heroCfg);
		var task = new RestTask<HeroEvoResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	internal IEnumerator upgradePet (int petCfgId, Action<PetUpgradeResult> callback)
	{
		// The pet requests share api/pet and differ by action: upgrade, unlock, evolve or
		// toBattle, each with petId.
		var req = new URRestRequest ("api/pet");
		req.AddParameter ("action", "upgrade");
		req.AddParameter ("petId", petCfgId);
		var task = new RestTask<PetUpgradeResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	internal IEnumerator unlockPet (int petCfgId, Action<PetEvoResult> callback)
	{
		var req = new URRestRequest ("api/pet");
		req.AddParameter ("action", "unlock");
		req.AddParameter ("petId", petCfgId);
		var task = new RestTask<PetEvoResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator evolvePet (int petCfgId, Action<PetEvoResult> callback)
	{
		var req = new URRestRequest ("api/pet");
		req.AddParameter ("action", "evolve");
		req.AddParameter ("petId", petCfgId);
		var task = new RestTask<PetEvoResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator toBattlePet (int petCfgId, Action<CommonResult> callback)
	{
			var req = new URRestRequest ("api/pet");
			req.AddParameter ("action", "toBattle");
			req.AddParameter ("petId", petCfgId);
			var task = new RestTask<CommonResult> (req);
			yield return StartCoroutine (Call (task));
			if (!task.interrupted) {
				callback (task.response.Data);
			}
	}

	public IEnumerator toBattleProp (uint propId, Action<CommonResult> callback)
	{
		// The only prop request using a sub-path of its own; propId is a uint here.
		var req = new URRestRequest ("api/prop/toBattle");
		req.AddParameter ("propId", propId);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator unlockProp (int propId, int type, Action<RewardResult> callback)//增加对法宝临时解锁的类型判断
	{
		// propId and type go to the tempUnlock sub-path, and the reply is a RewardResult.
		var req = new URRestRequest ("api/prop/tempUnlock");
		req.AddParameter ("propId", propId);
        req.AddParameter("type", type);
        var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	//关卡宝箱领取
	public IEnumerator openStarTreasureBox (int scene, int boxId, Action<RewardResult> callback)
	{
		// Scene and box are packed into one id here, while the overload below sends the scene
		// alone.
		var req = new URRestRequest ("api/treasurebox");
		// treasureId is scene * 3 + boxId; for example, scene 2 and box 1 give 7. The packing maps
		// each pair to its own id only while boxId stays between 0 and 2.
		req.AddParameter ("treasureId", (scene * 3) + boxId);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator openStarTreasureBox (int scene, Action<RewardResult> callback)
	{
		// Sends scene itself as treasureId, with no scene * 3 + boxId packing.
		var req = new URRestRequest ("api/treasurebox");
		req.AddParameter ("treasureId", (scene));
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

		#region Mail

	public IEnumerator getMailCount (Action<int> callback)
	{
		// getMailCount, getMailList and getDailyHp all send api/mail with no parameters; only the
		// expected reply type (int, list or RewardResult) differs.
		var req = new URRestRequest ("api/mail");
		var task = new RestTask<int> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator getMailList (Action<List<MailListData>> callback)
	{
		var req = new URRestRequest ("api/mail");
		var task = new RestTask<List<MailListData>> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator openOneMail (int mailID, Action<RewardResult> callback)
	{
		// mailId selects the mail, and the reply is the RewardResult of opening it.
		var req = new URRestRequest ("api/mail");
		req.AddParameter ("mailId", mailID);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator openAllFriendMail (Action<RewardResult> callback)
	{
		var req = new URRestRequest ("api/mail");
		// Uses the action and type parameters on api/mail, unlike openOneMail, which sends mailId.
		req.AddParameter ("action", "friend");
		req.AddParameter ("type", 0);//打开所有好友赠送的体力邮件
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
		#endregion
		#region friend
	public IEnumerator getFriendList (Action<List<FriendInfo>> callback)
	{
		// No parameters; the reply is parsed as a list of FriendInfo.
		var req = new URRestRequest ("api/friend");
		var task = new RestTask<List<FriendInfo>> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator addFriend (int friendId, Action<CommonResult> callback)
	{
		var req = new URRestRequest ("api/friend");
		req.AddParameter ("friendId", friendId);
		// action 0 adds the friend; deleteFriend sends action 1 on the same path.
		req.AddParameter ("action", 0);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	public IEnumerator deleteFriend (int friendId, Action<CommonResult> callback)
	{
		var req = new URRestRequest ("api/friend");
		req.AddParameter ("friendId", friendId);
		req.AddParameter ("action", 1);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	public IEnumerator sendHeart (int friendId, Action<CommonResult> callback)
	{
		// Goes to api/mail rather than api/friend, with sendType 1 and the friend's id.
		var req = new URRestRequest ("api/mail");
		req.AddParameter ("friendId", friendId);
		req.AddParameter ("sendType", 1);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
		#endregion
		#region PVP

	public IEnumerator getPvPGroupList (int pvpType, Action<PVPGroupInfo> callback)
	{
		// Rank-group queries run without the wait panel or retry; on failure the callback is
		// skipped.
		var req = new URRestRequest ("api/pvprankgroup/simple");
		req.AddParameter ("pvpType", pvpType);
		var task = new RestTask<PVPGroupInfo> (req);
		yield return StartCoroutine (CallWithoutInteractive (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator getDetailedPVPPlayerInfo (int userid, Action<PVPGroupPlayerInfo> callback)
	{
		// userid is sent as given, with no cast, unlike getFirstChargeFragment.
		var req = new URRestRequest ("api/pvprankgroup/playerinfo");
        req.AddParameter("userid", userid);
		var task = new RestTask<PVPGroupPlayerInfo> (req);
		yield return StartCoroutine (CallWithoutInteractive (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
		#endregion


	#region 签到
	public IEnumerator RequestSignIn (Action<RewardResult> CallBack)
	{
		// The three daily-sign requests use separate sub-paths (sign, refill, bonus), and only
		// bonus takes a parameter.
		var req = new URRestRequest ("api/dailysign/sign");
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			CallBack (task.response.Data);
		}
	}

	public IEnumerator RequestRefillSign (Action<RewardResult> CallBack)
	{
		// No parameters; the reply is a RewardResult for the refill.
		var req = new URRestRequest ("api/dailysign/refill");
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			CallBack (task.response.Data);
		}
	}

	public IEnumerator RequestBonusSignReward (int index, Action<RewardResult> callback)//bonus  领取
	{
		// index is the only parameter sent to the bonus sub-path.
		var req = new URRestRequest ("api/dailysign/bonus");
		req.AddParameter ("index", index);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	//	首周签到查询************************************************************************
	public IEnumerator GetFirstWeekSignData (Action<FirstWeekSignData> CallBack)
	{
		// The first-week requests share the loginpackage base, with sub-paths weeklogin, config,
		// checkpackage and notice.
		var req = new URRestRequest ("api/loginpackage/weeklogin");
		var task = new RestTask<FirstWeekSignData> (req);

		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			CallBack (task.response.Data);
		}
	}

	//	首周签到查询************************************************************************
	public IEnumerator GetFirstWeekRewardConfig (Action<FirstWeekRewardConfig> callback)
	{
		// No parameters; the reply is parsed as a FirstWeekRewardConfig.
		var req = new URRestRequest ("api/loginpackage/config");
		var task = new RestTask<FirstWeekRewardConfig> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	//	首周签到签到************************************************************************
	public IEnumerator SendFirstWeekSignRequest (int id, Action<RewardResult> CallBack)
	{
		var req = new URRestRequest ("api/loginpackage/checkpackage");
		// The id is sent under the capitalized name Id.
		req.AddParameter ("Id", id);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			CallBack (task.response.Data);
		}
	}

	//	活动公告************************************************************************
	public IEnumerator RequestActivityNotice (Action<ActivityNotice> CallBack)
	{
		var req = new URRestRequest ("api/loginpackage/notice");
		var task = new RestTask<ActivityNotice> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			CallBack (task.response.Data);
		}
	}

	#endregion

	public IEnumerator completeGrowthTask (Action<RewardResult> callback)
	{
		yield break;
	}

	//累计充值礼包购买
	public IEnumerator doTokenPurchase (int id, Action<RewardResult> callback)
	{
		// Shares api/tokenpurchase with doTokenLottery; sending id makes it a purchase, and the
		// lottery sends nothing.
		var req = new URRestRequest ("api/tokenpurchase");
		req.AddParameter ("id", id);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	//抽奖
	public IEnumerator doTokenLottery (Action<RewardResult> callback)
	{
		// No parameters on the token path; the reply is a RewardResult.
		var req = new URRestRequest ("api/tokenpurchase");
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	#region daily task related

	//邮件奖励
	public IEnumerator getLoggedRewards (Func<LogRewardResult, IEnumerator> callback)
	{
		// The callback is a coroutine factory: its enumerator is started with StartCoroutine and
		// yielded on, so this coroutine ends only after the callback's own coroutine ends.
		var req = new URRestRequest ("api/rewardlog");
		var task = new RestTask<LogRewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			// A missing response is passed to the callback as null instead of reading Data from
			// it.
			if (task.response == null) {
				yield return StartCoroutine (callback (null));
			} else {
				yield return StartCoroutine (callback (task.response.Data));
			}
		}
	}

	public IEnumerator getLoggedReward (int type, Action<LogRewardResult> callback)
	{
		// Sends type together with the pending daily-task changes from DailyTaskManager.
		var req = new URRestRequest ("api/rewardlog");
		req.AddParameter ("type", type);
		req.AddParameter ("dailyTask", DailyTaskManager.Instance.getChangedTaskStatus ());
		var task = new RestTask<LogRewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator buyDailyTask (Action<DailyTaskPurchaseResult> callback)
	{
		// Sends no parameters on api/dailytask, like refreshDailyTask and getDailyTaskFinalReward,
		// but expects a DailyTaskPurchaseResult.
		var req = new URRestRequest ("api/dailytask");
		var task = new RestTask<DailyTaskPurchaseResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator changeDailyTask (int tid, Action<DailyTaskPurchaseResult> callback)
	{
		var req = new URRestRequest ("api/dailytask");
		// Sends the task id with act 0; completeDailyTask sends the id without act on the same
		// path.
		req.AddParameter ("id", tid);
		req.AddParameter ("act", 0);
		var task = new RestTask<DailyTaskPurchaseResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator reportTaskStatus ()
	{
		// Takes no callback, and the CommonResult reply is not read; the coroutine only waits for
		// Call to end, which includes any retries.
		var req = new URRestRequest ("api/dailytask");
		req.AddParameter ("dailyTask", DailyTaskManager.Instance.getChangedTaskStatus ());
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
	}
		
	public IEnumerator reportGrowthTaskStatus ()
	{
		// Same pattern as reportTaskStatus, for growth-task changes gathered by
		// GrowthTaskManager2.
		var req = new URRestRequest ("api/growthtask");
		req.AddParameter ("growthTask", GrowthTaskManager2.Instance.getChangedTaskStatus ());
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
	}

	public IEnumerator reportActiveTaskStatus ()
	{
		// Same pattern as reportTaskStatus, for active-task changes from ActiveTaskManager.
		var req = new URRestRequest ("api/activetask");
		req.AddParameter ("activetask", ActiveTaskManager.Instance.getChangedTaskStatus ());
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
	}

	// 日常任务激活奖励
	public IEnumerator Request24hourActive (Action<RewardResult> callback)
	{
		// api/activetask with no parameters, expecting a RewardResult.
		var req = new URRestRequest ("api/activetask");
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	// 完成任务领奖
	public IEnumerator completeDailyTask (int tid, Action<RewardResult> callback)
	{
		// Sends only id; changeDailyTask adds act 0 on the same path.
		var req = new URRestRequest ("api/dailytask");
		req.AddParameter ("id", tid);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator completeGrowthTask (int tid, Action<GrowthTaskCompleteResult> callback)
	{
		// Sends id to api/growthtask and expects a GrowthTaskCompleteResult.
		var req = new URRestRequest ("api/growthtask");
		req.AddParameter ("id", tid);
		var task = new RestTask<GrowthTaskCompleteResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	// 完成激活任务
	public IEnumerator completeActiveTask (int tid, Action<RewardResult> callback)
	{
		// Sends id to api/activetask; with no parameters that path is Request24hourActive.
		var req = new URRestRequest ("api/activetask");
		req.AddParameter ("id", tid);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	//宝箱领取
	public IEnumerator getDailyTaskFinalReward (Action<RewardResult> callback)
	{
		// No parameters on api/dailytask, but the reply is read as a RewardResult.
		var req = new URRestRequest ("api/dailytask");
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	#endregion

	#region mist

	public IEnumerator openMist (int stage, int level, Action<MistInfo> callback)
	{
		// Sends stage and level; enterMist uses the same path with no parameters.
		var req = new URRestRequest ("api/mistgame");
		req.AddParameter ("stage", stage);
		req.AddParameter ("level", level);
		var task = new RestTask<MistInfo> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator enterMist (Action<MistInfo> callback)
	{
		// No parameters; the reply is parsed as a MistInfo, as in openMist.
		var req = new URRestRequest ("api/mistgame");
		var task = new RestTask<MistInfo> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator reportMistResult (int order, int distance, int death, int kill, uint friendId, List<LevelConditionStatus> tasks, Action<MistReward> callback)
	{
		// Sends the run's statistics, a friendId typed as uint, and the pending daily-task
		// changes, as reportLevelResult does.
		var req = new URRestRequest ("api/mistgame");
		req.AddParameter ("order", order);
		req.AddParameter ("distance", distance);
		req.AddParameter ("death", death);
		req.AddParameter ("kill", kill);
		req.AddParameter ("friendId", friendId);
		// The task list is sent as one SimpleJson string.
		req.AddParameter ("tasks", SimpleJson.SerializeObject (tasks));
		req.AddParameter ("dailyTask", DailyTaskManager.Instance.getChangedTaskStatus ());
		var task = new RestTask<MistReward> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	#endregion

	#region equip

	public IEnumerator lockEquip (int equipId, bool locked, Action<CommonResult> callback)
	{
		// The equip requests share api/equip and differ by parameter set: id with locked, a POST
		// body of ids, id with act, id alone, id with item lists, or id with hero.
		var req = new URRestRequest ("api/equip");
		req.AddParameter ("id", equipId);
		req.AddParameter ("locked", locked);

		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator breakEquip (List<EquipData> equips, Action<DustResult> callback)
	{
		yield return null;//这个请求已经废弃
	}

	public IEnumerator breakEquip2 (List<EquipData> equips, Action<RewardResult> callback)
	{
		// This equip request explicitly sets the method to POST and sends a JSON body instead of
		// plain parameters.
		var req = new URRestRequest ("api/equip");
		// Set before the body is added, so the request goes out as a POST.
		req.Method = Method.POST;
		req.AddJsonBody (SimpleJson.SerializeObject (equips.Select (e => e.id)));


		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
    public IEnumerator evolveEquip (int equipId, Action<EquipResult> callback)
    {
        yield return null;//这个请求已经废弃
    }

	public IEnumerator resetEquip (int equipId, int attrIndex, Action<EquipResult> callback)
	{
		// Sends the equip id with the attribute index as act, and expects an EquipResult.
		var req = new URRestRequest ("api/equip");
		req.AddParameter ("id", equipId);
		// attrIndex is converted to a string before it is added.
		req.AddParameter ("act", attrIndex.ToString());

		var task = new RestTask<EquipResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator confirmEquip (Action<CommonResult> callback)
	{
		yield return null;
	}

	public IEnumerator confirmEquip (bool confirmNew, Action<CommonResult> callback)
	{
		yield return null;
	}

	public IEnumerator enchantEquip (int equipId, Action<EquipResult> callback)
	{
		yield return null;
	}

	public IEnumerator evoEquip (int equipId, Action<EquipResult> callback)
	{
		// Sends only id, which tells it apart from the other api/equip requests.
		var req = new URRestRequest ("api/equip");
		req.AddParameter ("id", equipId);
		var task = new RestTask<EquipResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator upgradeEquip (int equipId, List<int> itemId, List<int> itemCount, Action<EquipResult> callback)
	{
		// Besides id, sends the item ids and their counts.
		var req = new URRestRequest ("api/equip");
		req.AddParameter ("id", equipId);
		// itemId and itemCount are serialized as two separate SimpleJson arrays, each in the order
		// given.
		req.AddParameter ("itemId", SimpleJson.SerializeObject (itemId));
		req.AddParameter ("itemCount", SimpleJson.SerializeObject (itemCount));
		var task = new RestTask<EquipResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator wearEquip (int equipId, int heroCfg, Action<CommonResult> callback)
	{
		// heroCfg is sent under the name hero.
		var req = new URRestRequest ("api/equip");
		req.AddParameter ("id", equipId);
		req.AddParameter ("hero", heroCfg);

		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	#endregion

	#region rank task
	public IEnumerator reportPVPSeasonTask (int order, int val, Action<RankTaskStatus> callback)
	{
		// token is sent as an empty string together with order and val.
		var req = new URRestRequest ("api/ranktask");
		req.AddParameter ("token", string.Empty);
		req.AddParameter ("order", order);
		req.AddParameter ("val", val);
		var task = new RestTask<RankTaskStatus> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator getPVPSeasonTasks (Action<string> callback)
	{
		yield return null;
	}

	public IEnumerator getPVPSeasonTaskRewards (Action<RewardResult> callback)
	{
		// No parameters on api/ranktask; the reply is a RewardResult.
		var req = new URRestRequest ("api/ranktask");
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	#endregion

	#region Store

	public IEnumerator purchaseLadderStore (int itemId, Action<RewardResult> callback)
	{
		// Each store has its own path, and the item is sent as itemId.
		var req = new URRestRequest ("api/ladderpurchase");
		req.AddParameter ("itemId", itemId);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator purchaseBountyStore (int itemId, Action<RewardResult> callback)
	{
		var req = new URRestRequest ("api/bountyShop");
		req.AddParameter ("itemId", itemId);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

    public IEnumerator purchaseHeroStore(int key, int ratio, Action<RewardResult> callback)//VIP商店购买英雄改为从VIP数据中根据key取得英雄配置id
    {
        // The store path takes key rather than itemId.
        var req = new URRestRequest("api/heroShop");
        req.AddParameter("key", key);
        // ratio is sent under the name count.
        req.AddParameter("count", ratio);
        var task = new RestTask<RewardResult>(req);
        yield return StartCoroutine(Call(task));
        if (!task.interrupted)
        {
            callback(task.response.Data);
        }
    }
	#endregion

	public IEnumerator equipTail (int itemId, Action<CommonResult> callback)
	{
		// itemId is sent under the name tailId.
		var req = new URRestRequest ("api/tail");
		req.AddParameter ("tailId", itemId);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	#region NewGuide
	public IEnumerator unlockScene (int scene, Action<CommonResult> callback)
	{
		// Sends the scene number and expects a CommonResult.
		var req = new URRestRequest ("api/unlockscene");
		req.AddParameter ("scene", scene);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

    public IEnumerator unlockPVELevel(int scene,int level,bool isHard, Action<PVELevelUnlockResult> callback)
    {
        // Sends scene, level and difficulty to the unlockPVELevel sub-path.
        var req = new URRestRequest("api/gamelevel/unlockPVELevel");
        req.AddParameter("scene", scene);
        req.AddParameter("level", level);
        req.AddParameter("isHard", isHard);
        var task = new RestTask<PVELevelUnlockResult>(req);
        yield return StartCoroutine(Call(task));
        if (!task.interrupted)
        {
            callback(task.response.Data);
        }
    }
	#endregion

	public IEnumerator setPlayerName (string name, string avatar, Action<CommonResult> callback)
	{
		// Sends name and avatar to api/createchar and passes the CommonResult on.
		var req = new URRestRequest ("api/createchar");
		req.AddParameter ("name", name);
		req.AddParameter ("avatar", avatar);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator refreshStamina (Action<StaminaResult> callback)
	{
		// Runs without the wait panel or retry dialog; if the refresh fails, the callback is
		// skipped.
		var req = new URRestRequest ("api/stamina");
		var task = new RestTask<StaminaResult> (req);
		yield return StartCoroutine (CallWithoutInteractive (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	//离线玩家宝箱金币钻石通知
	public IEnumerator getLotteryBoxAll (Action<CommonResult> callback)
	{
		// api/lottery with no parameters; GetLotteryBox and GetFragBox use the same path with
		// their own parameters.
		var req = new URRestRequest ("api/lottery");
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
		
	public IEnumerator getWeekCheckAll (Action<CommonResult> callback)
	{
		var req = new URRestRequest ("api/weekcheckin");
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	//执行周卡
	public IEnumerator doWeekCheck (Action<RewardResult> callback)
	{
		var req = new URRestRequest ("api/weekcheckin");
		// The client's current local time, converted by the toUnixtimestamp extension, is sent as
		// timOfAllCheck.
		req.AddParameter ("timOfAllCheck", DateTime.Now.toUnixtimestamp ());
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	//离线玩家获取钻石
	public IEnumerator getDailyCheckAll (Action<CommonResult> callback)
	{
		// The check-in requests share api/dailycheckin and differ only by which time parameter
		// they send: timOfAllCheck, timOfCheckIn or timOfFixCheck.
		var req = new URRestRequest ("api/dailycheckin");
		req.AddParameter ("timOfAllCheck", DateTime.Now.toUnixtimestamp ());
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	//日常签到
	public IEnumerator doDailyCheckIn (Action<RewardResult> callback)
	{
		var req = new URRestRequest ("api/dailycheckin");
		// Sends the local time as timOfCheckIn.
		req.AddParameter ("timOfCheckIn", DateTime.Now.toUnixtimestamp ());
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	//日常补签
	public IEnumerator doFixCheckIn (Action<RewardResult> callback)
	{
		var req = new URRestRequest ("api/dailycheckin");
		// Sends the local time as timOfFixCheck.
		req.AddParameter ("timOfFixCheck", DateTime.Now.toUnixtimestamp ());
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}


	//领取删除邮件
	public IEnumerator getDailyHp (Action<RewardResult> callback)
	{
		// Sends no parameters, so the request matches getMailCount and getMailList except for the
		// expected RewardResult reply.
		var req = new URRestRequest ("api/mail");
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));//接口中已经做了领取并且删除邮件操作
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	//新手引导抽宝箱逻辑

	public IEnumerator GetLotteryBox (LotteryBOX BoxType,bool IsContinuous,Action<LotteryRewardResult> callback)
	{
		var req = new URRestRequest ("api/lottery");
		// type starts at -1 and keeps that value when BoxType matches no case.
		int type = -1;

		//枚举强制转int
		switch (BoxType) {
			// The switch maps GOLDBOX, DIAMONDBOX and MYSTERYBOX to 0, 1 and 2; any other enum
			// value is sent as -1.
			case LotteryBOX.GOLDBOX:
				type = 0;
				break;
			case LotteryBOX.DIAMONDBOX:
				type = 1;
				break;
			case LotteryBOX.MYSTERYBOX:
				type = 2;
				break;
		}

		// The parameter names BoxType and IsContinuous are capitalized here.
		req.AddParameter ("BoxType", type);
		req.AddParameter ("IsContinuous", IsContinuous);

		var task = new RestTask<LotteryRewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator GetFragBox (int itemid,Action<RewardResult> callback)
	{
		// Shares api/lottery but sends only ItemID, which tells it apart from GetLotteryBox.
		var req = new URRestRequest ("api/lottery");
		req.AddParameter ("ItemID", itemid);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}

	public IEnumerator GetTreasureBox (bool IsContinuous,Action<RewardResult> callback)
	{
		// Sends only IsContinuous, to the separate lotterytreasure path.
		var req = new URRestRequest ("api/lotterytreasure");
		req.AddParameter ("IsContinuous", IsContinuous);
		var task = new RestTask<RewardResult> (req);
		yield return StartCoroutine (Call (task));
		if (!task.interrupted) {
			callback (task.response.Data);
		}
	}
	public IEnumerator GetUltimateGameConfig(Action<bool,UltimateGameOpenTime> callback)
	{
		// No parameters; the reply is parsed as an UltimateGameOpenTime.
		var req = new URRestRequest("api/ultimategame");

		var task = new RestTask<UltimateGameOpenTime>(req);
		yield return StartCoroutine(Call(task));

		// The flag is true whenever the callback runs; when interrupted, the callback is not
		// called at all.
		if(!task.interrupted)
			callback(true,task.response.Data);        
	}
	/// <summary>
	/// 增加PVE引导到数据库的未完成引导引导
	/// </summary>
	/// <param name="guide"></param>
	public void AddUnfinishedGuide(int guide)
	{
		// Starts its own coroutine and returns at once, so callers cannot wait for it or see the
		// reply. It uses no wait panel, and failures other than 401 are only logged.
		var req = new URRestRequest ("api/guide");
		req.AddParameter ("unfinished", guide);
		var task = new RestTask<CommonResult> (req);
		StartCoroutine (CallWithoutInteractive (task));
	}
	/// <summary>
	/// 标记PVE引导完成
	/// </summary>
	/// <param name="guide"></param>
	public void MarkGuideFinished(int guide)
	{
		// Same fire-and-forget route as AddUnfinishedGuide, sending finished instead of
		// unfinished.
		var req = new URRestRequest ("api/guide");
		req.AddParameter ("finished", guide);
		var task = new RestTask<CommonResult> (req);
		StartCoroutine (CallWithoutInteractive (task));
	}
	/// <summary>
	/// 强制标记PVE引导完成（包括PVE2和3的STAGE结束引导）
	/// </summary>
	/// <param name="guide"></param>
	public void ForceMarkGuideFinish(int guide)
	{
		var req = new URRestRequest ("api/guide");
		req.AddParameter ("finished", guide);
		// force 1 is the only difference from MarkGuideFinished.
		req.AddParameter ("force",1);
		var task = new RestTask<CommonResult> (req);
		StartCoroutine(CallWithoutInteractive(task));
	}
	/// <summary>
	/// 种公告数据请求.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public IEnumerator GetAnnounce(Action<CommonResult> callback)
	{  
       yield break;
	}

	public IEnumerator CallCenter<T> (RestTask<T> task) where T : new()
	{
		// These wrappers return the inner coroutine without starting it, so the result must be
		// yielded through StartCoroutine, as the request methods do.
		return Call (task, centerClient);
	}

	public IEnumerator Call<T> (RestTask<T> task) where T : new()
	{
		// Binds the game client; the inner Call overwrites task.client, so any client set on the
		// task beforehand is replaced.
		return Call (task, client);
	}

	public IEnumerator CallCenterWithoutInteractive<T>(RestTask<T> task) where T : new()
	{
		// Center counterpart of CallWithoutInteractive: a single attempt with no wait panel,
		// against centerClient.
		return CallWithoutInteractive(task, centerClient);
	}

	public IEnumerator CallWithoutInteractive<T> (RestTask<T> task) where T : new()
	{
		return CallWithoutInteractive (task, client);
	}

	/// <summary>
	/// Because of the loop below, this coroutine ends only after a 200 or a 401 reply; any other
	/// status waits for the player and sends the same task again.
	/// </summary>
	internal IEnumerator Call<T> (RestTask<T> task, RestClient c) where T : new()
    {
		// Starts true so the loop runs once; it is set true again only after the player confirms a
		// non-200, non-401 failure.
		bool retry = true;
		while (retry) {
			retry = false;
			// A modal wait panel is shown for each attempt and removed as soon as the task
			// finishes, before any dialog appears.
			var menu = SparkSingleton<UIManager>.Instance.popMenu<MenuBase> ("WaitPanel", true);
			// Reassigned on every attempt, so Run uses the client chosen by the wrapper.
			task.client = c;
			task.Run ();
			// Checks finished once per frame; this loop adds no timeout of its own beyond the
			// client's Timeout.
			while (!task.finished)
	        {
	            yield return null;
			}

			SparkSingleton<UIManager>.Instance.unpopMenu (menu);
			// A 401 ends the request: interrupted makes the calling method skip its callback, and
			// this coroutine returns without waiting for the dialog.
			if (task.response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
	        {
				task.interrupted = true;
				var panel = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic> ("CommonMenu", true);
				panel.setText ("连接已断开，请重新登陆");
				// The logout happens only when the player presses OK, after the calling method has
				// already moved on.
				panel.onOKClicked = () => SparkSDKManager.Instance.doLogout ();
			} else if (task.response.StatusCode != System.Net.HttpStatusCode.OK)
	        {
				// Any other non-200 status blocks here until OK is pressed; there is no cancel
				// path and no limit on the number of attempts.
				bool clickOK = false;
				var panel = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic> ("CommonMenu", true);
				panel.setText ("连接失败，请检查网络，点击确定重试");
				panel.onOKClicked = ()=>clickOK = true;
				while (!clickOK) {
					yield return null;
				}
				// finished is cleared so that the polling loop waits for the new run instead of
				// passing at once on the old result; interrupted is not touched on this path.
				task.finished = false;
				retry = true;//面对弱网络环境，改成重试而非踢出游戏
			}
		}
	}

	//无交互的service请求
	internal IEnumerator CallWithoutInteractive<T> (RestTask<T> task, RestClient c) where T : new()
	{
		// A single attempt with no wait panel; the caller sees the result only through finished,
		// interrupted and response.
		task.client = c;
		task.Run ();
		while (!task.finished) {
			yield return null;
		}
		// As in Call, a 401 marks the task interrupted, but here this coroutine waits until OK is
		// pressed.
		if (task.response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
			task.interrupted = true;
			var panel = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic> ("CommonMenu", true);
			panel.setText ("连接已断开，请重新登陆");
			bool clickOK = false;
			// A single click both ends the wait and logs out, so the calling coroutine resumes
			// only after logout has been requested.
			panel.onOKClicked = () => {
				clickOK = true;
				SparkSDKManager.Instance.doLogout ();
			};
			while (!clickOK) {
				yield return null;
			}
		}else if (task.response.StatusCode != System.Net.HttpStatusCode.OK) {
			// Any other non-200 reply is logged and marked interrupted, with no dialog or retry,
			// so most callers skip their callback; reportPVPBountyResult reports false instead.
			SparkLog.LogError(task.response.StatusCode);

			task.interrupted = true;
			// finished is cleared as well, so anything that polls this task afterwards sees it as
			// unfinished.
			task.finished = false;
		}
	}
}
