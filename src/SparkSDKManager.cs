/*
 * Singleton that loads the SDK prefab, wires its login, logout, charge and exit callbacks to the
 * handlers here, and forwards login, logout and charge requests to it. A successful login stores
 * the passport and token for the lobby and REST clients, then starts the room-server login. Logout
 * clears the token, stops the TCP client, closes menus and reloads an empty scene. SparkSDK is the
 * abstract per-channel base: subclasses implement the platform calls and use its coroutines to
 * authenticate with the central server and to fetch order data.
 */
using System;
using UnityEngine;
using URProtoData;
using RalbeTia.Models;

public class SparkSDKManager : SparkSingleton<SparkSDKManager>
{
	public SparkSDK sdk;

	public string ChannelUserName {
		get;
		set;
	}

	public void Awake()
	{
		var obj = SparkExtensions.Clone(Resources.Load<GameObject>("SDK/SDK"));
		obj.name = "SDK";
		obj.setParent(transform, 1f);

		sdk = obj.GetComponent<SparkSDK>();
		// Callbacks are assigned before sdk.init() so that a callback raised during init already
		// reaches these handlers.
		sdk.loginCallback = onLogin;
        sdk.logoutCallback = onLogout;
		sdk.chargeCallback = onCharge;
		sdk.exitCallback = onExitGame;
		sdk.promptExitCallback = onPromptExit;

		ChannelUserName = string.Empty;

		sdk.init();
	}

	public void SendMessageToSDK(string method, object value = null) {
		// DontRequireReceiver means an unknown method name is silently ignored.
		sdk.SendMessage (method, value, SendMessageOptions.DontRequireReceiver);
	}

	public void doCharge(string goodType)
	{
		sdk.charge(goodType);
	}

    public void doLogin() {
        sdk.login();
    }

    public void doLogout()
    {
        sdk.logout();
    }

	public void close() {
		sdk.release ();
	}

    public string ChannelId
    {
        get { return sdk.channelID; }
    }

    /// <summary>
    /// Takes the amount from the text after the first seven characters, e.g. "ABCDEFG600" gives 600
    /// when it is a ShopConfig key; an unknown key, a shorter string or a non-numeric suffix all
    /// return 5000.
    /// </summary>
    public int getAmountFromType(string goodType) {
        if (ShopMenuLogic.ShopConfig.ContainsKey(goodType))
        {
            try
            {
                return int.Parse(goodType.Substring(7));
            }
            catch (Exception) {
                return 5000;
            }
        }

        return 5000;
    }

    public int getPriceFromType(string goodType) {
        // The configured value is converted and scaled by 100, e.g. 6 gives 600; there is no catch
        // here, so a value Convert.ToInt32 rejects throws to the caller.
        if (ShopMenuLogic.ShopConfig.ContainsKey(goodType))
        {
            return Convert.ToInt32(ShopMenuLogic.ShopConfig[goodType])*100;
        }

        return 50000;
    }

    public void OnChargeFinished(bool success, int diamondNow, string msg)
    {
        // On success the diamond count is overwritten with the server total and the upper bar is
        // refreshed only if that menu is currently open; on failure msg is shown.
        if (success)
        {
            UserData.Instance.diamond = diamondNow;
            UpperBarLogic upper = SparkSingleton<UIManager>.Instance.getMenu<UpperBarLogic>();
            if (upper != null)
            {
                upper.updateValues();
            }
        }
        else
        {
			SparkSingleton<UIManager>.Instance.PopCommonMenu(msg, null);
        }
    }

	private void onCharge(bool success, string msg) {
        // The SDK charge callback only logs; the balance changes through OnChargeFinished.
        if (success)
        {
            Debug.Log("充值将在2分钟左右到帐，请耐心等待");
        }
        else
        {
			Debug.Log ("用户取消充值");
        }
	}

    private void onLogout(string msg)
    {
        Log4NetHelper.log("SDK logout");
        // The token is cleared and TCP stopped before the scene change, and the RMDEMO_Manager
        // start is called last, after the scene load is requested.
        URRestRequest.token = null;
        URTCPClient.Instance.Stop();
        SparkSingleton<UIManager>.Instance.unpopAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Client_Empty");
        if (UpperBarLogic.Instance != null)
        {
            GameObject.Destroy(UpperBarLogic.Instance.gameObject);
        }
        SparkSingleton<RMDEMO_Manager>.Instance.Start();
    }

	private void onLogin(bool success, string passport, string token) {
		// On failure the third argument carries the error text, which is shown instead of being
		// used as a token.
		if (success) {
            Log4NetHelper.log("SDK Login " + success + " " + passport);

            SparkSingleton<LobbyClient>.Instance.passport = passport;
            SparkSingleton<LobbyClient>.Instance.password = token;
			URRestRequest.token = token;
            // login to room server
            SparkSingleton<RMDEMO_Manager>.Instance.doLogin();
        }
        else
        {
            // The callback passed with the message re-enables the login button if that menu is
            // open.
            SparkSingleton<UIManager>.Instance.PopCommonMenu(token, ()
                => {
                    StartCheckLogintMenu login = SparkSingleton<UIManager>.Instance.getMenu<StartCheckLogintMenu>();
                                         if (login != null)
                                         {
                                             login.setLoginBtnActive(true);
                                         }
                });
        }
	}

    private void onExitGame() {
		Application.Quit();
    }

    private void onPromptExit()
    {
        // Asks for confirmation; the game quits only when the choice is true.
        SparkSingleton<UIManager>.Instance.PopChooseMenu("是否要退出游戏？", delegate(bool choose)
        {
            if (choose)
            {
                Application.Quit();
            }
        });
    }
}

public abstract class SparkSDK : SparkBehaviour {
    public abstract string channelID { get; }

	public Action<bool, string, string> loginCallback;
    public Action<string> logoutCallback;
    public Action<bool, string> chargeCallback;
	public Action exitCallback;
    public Action promptExitCallback;

    public abstract void init();
    public abstract void release();

    public abstract void login();
    public abstract void logout();
    public abstract void charge(string goodType);

    /// <summary>
    /// Sends channel, passport, token and version to "auth" and waits on the central call. If it is
    /// interrupted the callback is never invoked. On success the returned TCP server, lobby host
    /// and API address are applied before the callback runs.
    /// </summary>
    protected System.Collections.IEnumerator checkLoginWithServer(string passport, string token, Action<CommonResult> callback)
    {
        var req = new RestSharp.RestRequest("auth");
        req.AddParameter("channelId", channelID);
        req.AddParameter("passport", passport);
        req.AddParameter("token", token);
        req.AddParameter("ver", RMDEMO_Manager.Ver);

        var task = new RestTask<CenterLoginResult>(req);
		yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.CallCenter(task));
        if (!task.interrupted)
        {
            var result = task.response.Data;
            if (result.Success) {
                URTCPClient.Instance.server = result.TCP;
                SparkSingleton<LobbyClient>.Instance.lobbyHost = result.Lobby;
                SparkSingleton<URRestClient>.Instance.SetupRestClient(result.API);
            }

			var ret = new CommonResult ();
			ret.Success = result.Success;
            // On success Message carries the server token, not a message.
            ret.Message = result.Success ? result.Token : result.Message;
            callback(ret);
        }
    }

    /// <summary>
    /// Uses the stored URRestRequest.token, so it depends on a prior login; the callback runs only
    /// when the request is not interrupted.
    /// </summary>
    public System.Collections.IEnumerator getOrderData(string goodType, Action<OrderData> callback)
    {
        var req = new URRestRequest("sdk");
        req.AddParameter("channelId", channelID);
        req.AddParameter("token", URRestRequest.token);
        req.AddParameter("goodType", goodType);

        var task = new RestTask<OrderData>(req);
        yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.CallCenterWithoutInteractive(task));
        
        if (!task.interrupted)
        {
            callback(task.response.Data);
        }
    }

    public class CenterLoginResult
    {
        public bool Success { get; set; }
        public string Passport { get; set; }
        public string Message { get; set; }
        public string Lobby { get; set; }
        public string API { get; set; }
        public string TCP { get; set; }
		public string Token { get; set; }
    }
}
