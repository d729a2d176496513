using System.Collections.Generic;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The prop-battle race's matching (FightingMenu, PVP type 5), reached from the bag: a stone's "大乱斗获得".
    [Collection("Engine")]
    public class FightingMenuTests
    {
        // level 13 (the bag's gate), the stone whose gains lead to the brawl, and the stamina given
        static void Open(Lobby lobby, int hp)
        {
            // The client's lobby port points at the test server, whose lobby holds the type-5
            // room.
            SparkSingleton<LobbyClient>.Instance.lobbyPort = lobby.Server.LobbyPort;
            foreach (UserData user in new[] { lobby.Record, UserData.Instance })
            {
                user.level = 13;
                user.hp = hp;
                // Replacing the items with the one stone leaves the bag's LeftGrid with exactly
                // the rows checked below.
                user.Items = new List<ItemData> { new ItemData { itemId = 10012, count = 1 } };
            }
            Lobby.Click("btnBag");
            Assert.True(Lobby.Until(() => Lobby.Active("LeftGrid") != null && Lobby.Active("LeftGrid").transform.childCount == 2
                && Lobby.Active("LeftGrid").transform.GetChild(1).Find("TxtDesc").GetComponent<UILabel>().text == "2.大乱斗获得(3/3)"), Lobby.Errors());
            // OnClick is sent straight to the btnGoto of the second row, the one for "2.大乱斗获得".
            UICamera.Notify(Lobby.Active("LeftGrid").transform.GetChild(1).Find("btnGoto").gameObject, "OnClick", null);
            Assert.True(Lobby.Until(() => Lobby.Menu<FightingMenuLoigc>()?.brwwlPvPCount.text == "3/3"), Lobby.Errors());
            // Going to FightingMenu closes the bag.
            Assert.Null(Lobby.Active("KnapsackMenu"));
            Assert.Equal("x10", Lobby.Menu<FightingMenuLoigc>().costStamiaLabel.text);
        }

        // the match takes ten stamina and joins the lobby's room of type 5; with no race server the track is full and
        // the message leads back to FightingMenu
        [Fact]
        public void FromTheBag_TheMatchJoinsTheRoom_AFullTrackLeadsBack()
        {
            using (var lobby = new Lobby())
            {
                Open(lobby, 20);
                Lobby.Click("btnFighting");
                // The cancel button shows at once, before the match is made.
                Assert.True(Lobby.Active("CancelFight") != null);
                Assert.True(Lobby.Until(() => RMDEMO_Client.Instance.PVPConnectStatus == RMDEMO_Client.ConnectStatus.Matched, 3000), Lobby.Errors());
                Assert.Equal(5, PVPPrepareMenu.selectedPVPType);
                // Ten of the 20 stamina are taken on the server, leaving 10.
                Assert.Equal(10, lobby.Record.hp);
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(t => t == "赛道人满为患啦，稍后再来吧") != null, 3000), Lobby.Errors());
                Lobby.Click("btnOK");
                Assert.True(Lobby.Until(() => Lobby.Menu<FightingMenuLoigc>() != null && Lobby.Active("EnterFight") != null), Lobby.Errors());
            }
        }

        // a player left with less than ten stamina after entering may still cancel, and gets the ten back
        [Fact]
        public void CancellingTheMatchGivesTheStaminaBack()
        {
            using (var lobby = new Lobby())
            {
                Open(lobby, 15);
                Lobby.Click("btnFighting");
                Assert.True(Lobby.Active("CancelFight") != null);
                // The client takes the ten on entering (15 - 10 = 5); pressing the same button
                // again cancels and gives them back.
                Assert.Equal(5, UserData.Instance.hp);
                Lobby.Click("btnFighting");
                Assert.True(Lobby.Active("EnterFight") != null);
                Assert.Equal(15, UserData.Instance.hp);
            }
        }

        [Fact]
        public void WithoutTenStaminaTheMatchIsRefused()
        {
            using (var lobby = new Lobby())
            {
                // Five stamina is fewer than the ten needed, so the match is refused and the
                // record keeps 5.
                Open(lobby, 5);
                Lobby.Click("btnFighting");
                Assert.True(Lobby.Until(() => Lobby.Active("contentLabel")?.GetComponent<UILabel>().text == "体力不足"));
                Assert.True(Lobby.Active("EnterFight") != null);
                Assert.Equal(5, lobby.Record.hp);
            }
        }
    }
}
