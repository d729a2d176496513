using uLobbyClient;

// What LobbyClient reports to the lobby's listener (LobbyClientListener) when the lobby calls it.
public interface ILobbyClientListener
{
    void OnJoinedRoom(string[] levelNames);
    void OnRoomPlayerChange(AccountWaitInfo[] infos);
    void OnAllPlayerJoinRoom();
    void OnStopCountDown();
    void OnStartMatch(string host, int port, string levelName, uint id);
    void OnMapVoteChanged(sbyte[] votes);
    void OnLogInFailed(AccountError error);
    void OnDisconnect();
    void OnFailedToConnect();
    void OnConnectedToLobby();
}
