/*
 * Connects LobbyClient's callbacks to game code. Start finds the scene's LobbyClient and installs
 * this object as its listener, so no callback reaches here before Start runs. Some callbacks just
 * invoke public Action fields that other scripts assign. Others act directly on
 * ClientBattleManager, RMDEMO_Client or UIManager. The connect, disconnect and join calls pass
 * straight through to LobbyClient.
 */
using UnityEngine;
using System.Collections;
using System;
using uLobby;
using uLobbyClient;
using System.Net;

public class LobbyClientListener : SparkBehaviour, ILobbyClientListener
{
    private LobbyClient lobbyClient;

    public System.Action onRoomJoined;
    public System.Action onLobbyConnected;
    public System.Action onAllPlayerJoinRoom;
    public System.Action<AccountWaitInfo[]> onRoomPlayerChange;
    public System.Action<IPEndPoint, uint> onStartMatch;

    void Start()
    {
        // Finds no object if the scene has no LobbyClient, and the next line then throws a
        // NullReferenceException.
        lobbyClient = (LobbyClient)GameObject.FindObjectOfType(typeof(LobbyClient));
        lobbyClient.listener = this;
    }

    public IEnumerator startConnect()
    {
        Spark.SparkLog.Log("Connecting to Lobby");
        yield return StartCoroutine(lobbyClient.ConnectToLobby());
    }

    public void DisconnectLobby()
    {
        lobbyClient.DisconnectLobby();
    }

    public void OnJoinedRoom(string[] levelNames)
    {
        if (onRoomJoined != null)
            onRoomJoined();
    }

    public void OnRoomPlayerChange(AccountWaitInfo[] infos)
    {
        Spark.SparkLog.Log("OnRoomPlayerChange,time=" + Time.realtimeSinceStartup);
        // Pushes the player list to the battle manager and marks the connection as Matched before
        // any subscriber sees it.
        SparkSingleton<ClientBattleManager>.Instance.SetPVPHeroInfo(infos);
        RMDEMO_Client.Instance.PVPConnectStatus = RMDEMO_Client.ConnectStatus.Matched;
        if (onRoomPlayerChange != null)
            onRoomPlayerChange(infos);
    }

    public void OnAllPlayerJoinRoom()
    {
        Spark.SparkLog.Log("OnAllPlayerJoinRoom,time=" + Time.realtimeSinceStartup);
        if (onAllPlayerJoinRoom != null)
            onAllPlayerJoinRoom();
    }

    public void OnStopCountDown()
    {
        Spark.SparkLog.Log("OnStopCountDown");
    }

    /// <summary>
    /// Static, so it keeps the level of the most recent match start for other scripts to read.
    /// </summary>
    public static string levelName;

    public void OnStartMatch(string host, int port, string levelName, uint id)
    {
        LobbyClientListener.levelName = levelName;
        // IPAddress.Parse accepts only an IP literal. A host name from the server throws
        // FormatException here.
        var endPoint = new IPEndPoint(IPAddress.Parse(host), port);
		var filePath = "[Lobby RPC]OnStartMatch:" + endPoint;
		Spark.SparkLog.Log (filePath);
		URTCPClient.Instance.SendLog (filePath);

        if (onStartMatch != null)
            onStartMatch(endPoint, id);
    }

    public void OnMapVoteChanged(sbyte[] votes)
    {
    }

    public void OnLogInFailed(AccountError error)
    {
		Spark.SparkLog.Log ("OnLogInFailed,start retry,error="+error);
        // Only InvalidPassword restarts the PVP race. Other errors are just logged.
        if (error == AccountError.InvalidPassword)
            RMDEMO_Client.Instance.StartPVPRace();
    }

    public void OnDisconnect()
    {
        RMDEMO_Client.Instance.OnDisConnectFromLobby();
    }

    public void OnFailedToConnect()
    {
        URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "人太多了，没挤进大厅，稍后再试吧", RMDEMO_Client.Instance.returnToMainMenu);
    }

    public void JoinRoom(int pvpType, bool isFirstTime)
    {
        // Takes the prop and buffs from SeasonTaskMenuLogic2's static selection, not from this
        // object.
        lobbyClient.joinRoom(pvpType, SeasonTaskMenuLogic2.SelectProp, SeasonTaskMenuLogic2.SelectedBuff, isFirstTime);
    }

    public void OnConnectedToLobby()
    {
        if (onLobbyConnected != null)
            onLobbyConnected();
    }
}
