using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using RestSharp;
using Spark;
using RalbeTia.Models;

// The race server's calls to the game's REST API (ServerManager, ServerBattleManager): the racers' battle data before
// a race, the entry costs of a race, and a race's results. The API's address comes from ServerManager's +APIPATH.
// A failed call answers false (the callers retry or go on with the racers' own data).
public class URRestServer : SparkSingleton<URRestServer>
{
	public string APIPath = "http://127.0.0.1:8080/RalbeTia/";
	RestClient client;

	public void setAPIPath (string path)
	{
		APIPath = path;
		client = null;
	}

	// the battle data (hero, pet, props, buffs...) of the human racers
	public IEnumerator getCurrentBattleInfos (IEnumerable<AccountWaitInfo> awis, Action<bool, List<CurrentBattleInfo>> callback)
	{
		var req = new RestRequest ("api/battleinfo");
		req.AddParameter ("userIds", SimpleJson.SerializeObject (awis.Select (a => a.id).ToList ()));
		var task = new RestTask<List<CurrentBattleInfo>> (req);
		yield return StartCoroutine (Call (task));
		callback (!task.interrupted, task.interrupted ? null : task.response.Data);
	}

	// takes the race's tickets from the racers; token names this race in its later report
	public IEnumerator costPVPResource (int pvpType, string userIds, string token, Action<bool, CommonResult> callback)
	{
		var req = new RestRequest ("api/pvpcost");
		req.AddParameter ("pvpType", pvpType);
		req.AddParameter ("userIds", userIds);
		req.AddParameter ("token", token);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		callback (!task.interrupted, task.interrupted ? null : task.response.Data);
	}

	// the race's results (MatchData list as JSON), for the rewards the racers fetch from api/rewardlog
	public IEnumerator reportPVPResult (int pvpType, string matchDatas, string token, Action<bool, CommonResult> callback)
	{
		var req = new RestRequest ("api/pvpresult");
		req.AddParameter ("pvpType", pvpType);
		req.AddParameter ("matchDatas", matchDatas);
		req.AddParameter ("token", token);
		var task = new RestTask<CommonResult> (req);
		yield return StartCoroutine (Call (task));
		callback (!task.interrupted, task.interrupted ? null : task.response.Data);
	}

	IEnumerator Call<T> (RestTask<T> task) where T : new()
	{
		if (client == null) {
			client = new RestClient (APIPath);
			client.Timeout = 20000;
		}
		task.client = client;
		task.Run ();
		while (!task.finished) {
			yield return null;
		}
		if (task.response.StatusCode != HttpStatusCode.OK) {
			SparkLog.LogError ("[URRestServer] " + task.response.Request.Resource + ": " + task.response.StatusCode);
			task.interrupted = true;
		}
	}
}
