using System;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Friends, ranking and the player's own info from the main menu: a friend request accepted in the mail menu, the
    // rank menu's rows and a heart sent over TCP; renaming in the player menu.
    [Collection("Engine")]
    public class RankMenuTests
    {
        [Fact]
        public void AcceptedFriendIsListedInTheRankMenuAndGetsAHeart()
        {
            using (var lobby = new Lobby())
            {
                PlayerRankManager.rankGroupList = null; // another test's server may have filled it
                // A unique passport makes sure the row name comes from this test's friend only.
                string passport = "friend-" + Guid.NewGuid().ToString("N");
                uint friend = AcceptFriend(lobby, passport);

                Lobby.Click("btnRank");
                // Two rows are expected: the new friend and the player.
                Assert.True(Lobby.Until(() => Rows().Length == 2));
                Assert.Contains(passport, Rows());
                Assert.Contains(UserData.Instance.name, Rows());
                Engine.Frame(1f / 60f); // the rows' start wires their buttons
                Lobby.Click("BtnSendHp");
                // The send counts once the server has recorded it on the friend relation.
                Assert.True(Lobby.Until(() => friend.GetFriendRelation().last_send > ClientTime.Now.toUnixtimestamp()));
                Lobby.Click("BtnSendHp"); // one a day
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "今天已经送过体力了") != null));
            }
        }

        // a friend request from that passport, accepted in the mail menu; back on the main menu. The friend's id.
        internal static uint AcceptFriend(Lobby lobby, string passport)
        {
            uint friend = lobby.Server.AskFriend(passport, UserData.Instance.id);
            // A count of 2 shows the friend request has reached the client's mail counter.
            Assert.True(Lobby.Until(() => Lobby.Active("mMailCount")?.GetComponent<UILabel>().text == "2"));
            Lobby.Click("btnMail");
            // The menu must be open and SystemList gone before the tab is switched.
            Assert.True(Lobby.Until(() => Lobby.Menu<MailMenu>() != null && Lobby.Active("SystemList") == null));
            Lobby.Click("TabBeFriend");
            Assert.True(Lobby.Until(() => Lobby.Active("BeFriendMailItem(Clone)") != null));
            Lobby.Click("btnAgree");
            // Relation 1 and the vanished mail item together show the server accepted the request.
            Assert.True(Lobby.Until(() => friend.GetFriendRelation().relation == 1 && Lobby.Active("BeFriendMailItem(Clone)") == null));
            Lobby.Click("btnReturn");
            Assert.True(Lobby.Until(() => Lobby.Menu<MailMenu>() == null));
            return friend;
        }

        // the names the rank menu's rows show
        static string[] Rows()
        {
            // Rows inactive in the hierarchy are not counted.
            return UnityEngine.Object.FindObjectsOfType<RankMenuItemLogic>().Where(r => r.gameObject.activeInHierarchy)
                .Select(r => r.TxtName.text).ToArray();
        }

        [Fact]
        public void RenameChangesTheNameOnTheRecordAndTheMainMenu()
        {
            using (var lobby = new Lobby())
            {
                OpenRename();
                Lobby.Active("InputName").GetComponent<UIInput>().value = "小跑";
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "修改成功") != null));
                // The new name must reach the server record, the info menu and, after returning,
                // the main menu.
                Assert.Equal("小跑", lobby.Record.name);
                Assert.Equal("小跑", Lobby.Menu<PlayerInfomationLogic>().playerName.text);
                Lobby.Click("btnOK");
                Assert.True(Lobby.Until(() => Lobby.Menu<RenameConfirmMenuLogic>() == null && Lobby.Menu<CommonMenuLogic>() == null));
                Lobby.Click("btnReturn");
                Assert.True(Lobby.Until(() => Lobby.Menu<PlayerInfomationLogic>() == null));
                Assert.Equal("小跑", Lobby.Menu<MainMenuLogic3>().TxtName.text);
            }
        }

        [Fact]
        public void EmptyOrForbiddenNameIsRefused()
        {
            using (var lobby = new Lobby())
            {
                string name = lobby.Record.name;
                OpenRename();
                Lobby.Active("InputName").GetComponent<UIInput>().value = "";
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "名字不能为空") != null));
                Lobby.Click("btnOK");
                Assert.True(Lobby.Until(() => Lobby.Menu<CommonMenuLogic>() == null));
                Lobby.Active("InputName").GetComponent<UIInput>().value = "GM小王";
                Lobby.Click("btnConfirm");
                // No wait here: the forbidden name is refused at once.
                Assert.NotNull(Lobby.CommonMenu(text => text == "用户名无效"));
                // The refused names change neither the server record nor the client.
                Assert.Equal(name, lobby.Record.name);
                Assert.Equal(name, UserData.Instance.name);
            }
        }

        // the main menu's player info, then its rename button
        static void OpenRename()
        {
            Lobby.Click("personalInfo");
            Assert.True(Lobby.Until(() => Lobby.Menu<PlayerInfomationLogic>() != null));
            Engine.Frame(1f / 60f); // its start wires the rename button
            Lobby.Click("BtnRename");
            Assert.True(Lobby.Until(() => Lobby.Menu<RenameConfirmMenuLogic>() != null));
            // A second frame is given to the rename menu before its input is filled.
            Engine.Frame(1f / 60f);
        }
    }
}
