using System.Net;
using Xunit;

namespace Tests
{
    // A PVP match's connection to the race server over loopback, as MatchMenuLogic makes it, when no race server
    // answers (the match and the race against the race server's process: PvpLobbyTests).
    [Collection("Engine")]
    public class PvpMenuTests
    {
        [Fact]
        public void RaceServerThatDoesNotAnswerShowsTheFailure()
        {
            using (var lobby = new Lobby())
            {
                // One handshake retry makes the failure show within the wait.
                uLink.Network.config.handshakeRetriesMaxCount = 1;
                // A free port has nothing listening, so the handshake can only fail.
                RMDEMO_Client.Instance.ConnectServer(new IPEndPoint(IPAddress.Loopback, GameServer.Server.FreePort()), string.Empty, "hero", 1u);
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(t => t == "无法连接上赛道") != null, 1500));
            }
        }
    }
}
