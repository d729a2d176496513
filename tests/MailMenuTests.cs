/*
 * Drives a running lobby by clicking named UI objects and polling with Lobby.Until, then checks
 * the lobby's record, the client's UserData copy and the labels that show them. The first test
 * takes the one starting system mail, then calls openOneMail directly with the same id to show it
 * cannot be taken again. The second test has the lobby's server send a friend request and refuses
 * it from the befriend tab. Each test opens its own Lobby in a using block.
 */
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The mail menu from the main menu: a system mail's attachments taken through its content menu, friend requests
    // answered over TCP; the red mail count on the main menu.
    [Collection("Engine")]
    public class MailMenuTests
    {
        [Fact]
        public void TakingAMailGivesItsAttachmentsOnceAndTheMailIsGone()
        {
            using (var lobby = new Lobby())
            {
                // Gold is read before anything is taken, so later checks compare against the start
                // plus the 200 shown on the reward.
                int gold = lobby.Record.gold;
                // The count label shows only once the main menu has the mail list; "1" means the
                // lobby starts with exactly one mail.
                Assert.True(Lobby.Until(() => Lobby.Active("mMailCount") != null));
                Assert.Equal("1", Lobby.Active("mMailCount").GetComponent<UILabel>().text);
                // The id is kept now because mailList is empty after the take.
                uint mailId = UserData.Instance.mailList[0].id;

                Lobby.Click("btnMail");
                // The menu opens with no system list active, so the tab click below is what shows
                // the system mails.
                Assert.True(Lobby.Until(() => Lobby.Menu<MailMenu>() != null && Lobby.Active("SystemList") == null));
                Lobby.Click("TabSystem");
                Assert.True(Lobby.Until(() => Lobby.Active("SystemMailItem(Clone)") != null));
                Lobby.Click("SystemMailItem(Clone)");
                Assert.True(Lobby.Until(() => Lobby.Menu<MailContentMenu>() != null));
                // The reward's num label must read 200, the same amount expected to be added to
                // gold.
                Assert.Equal("200", Lobby.Active("Grid/btnReward(Clone)/num").GetComponent<UILabel>().text);
                Lobby.Click("btnConfirm");
                // Confirming takes the mail and opens the trophies menu; by then both the record
                // and the upper bar's gold have risen by 200.
                Assert.True(Lobby.Until(() => Lobby.Menu<TrophiesMenuLogic>() != null));
                Assert.Equal(gold + 200, lobby.Record.gold);
                Assert.Equal((gold + 200).ToString(), UpperBarLogic.Instance.TxtGold.text);
                Assert.Empty(UserData.Instance.mailList);

                // taken once: the server has no such mail any more
                RewardResult again = null;
                // The REST call is run as a coroutine and its callback sets again, which Until
                // polls for; a failed result with unchanged gold shows the attachment is not paid
                // twice.
                URRestClient.Instance.StartCoroutine(URRestClient.Instance.openOneMail((int)mailId, r => again = r));
                Assert.True(Lobby.Until(() => again != null));
                Assert.False(again.Success);
                Assert.Equal(gold + 200, lobby.Record.gold);

                // Two confirms are needed before TrophiesMenuLogic is gone.
                Lobby.Click("PveTrophiesMenu/btnConfirm"); // all rewards shown
                Lobby.Click("PveTrophiesMenu/btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Menu<TrophiesMenuLogic>() == null));
                Lobby.Click("btnReturn");
                Assert.True(Lobby.Until(() => Lobby.Menu<MailMenu>() == null && Lobby.Active("mIcon") == null));
            }
        }

        [Fact]
        public void RefusedFriendRequestIsGone()
        {
            using (var lobby = new Lobby())
            {
                // A Guid-based name makes the asker new on every run; the returned id is used
                // below to read the relation.
                uint asker = lobby.Server.AskFriend("asker-" + System.Guid.NewGuid().ToString("N"), UserData.Instance.id);
                // The count rises from 1 to 2: the starting mail plus the new request.
                Assert.True(Lobby.Until(() => Lobby.Active("mMailCount")?.GetComponent<UILabel>().text == "2"));
                Lobby.Click("btnMail");
                Assert.True(Lobby.Until(() => Lobby.Menu<MailMenu>() != null && Lobby.Active("SystemList") == null));
                Lobby.Click("TabBeFriend");
                Assert.True(Lobby.Until(() => Lobby.Active("BeFriendMailItem(Clone)") != null));
                Lobby.Click("btnDisagree");
                // Waits until the asker's relation reads 3 and the request's item has left the
                // list.
                Assert.True(Lobby.Until(() => asker.GetFriendRelation().relation == 3 && Lobby.Active("BeFriendMailItem(Clone)") == null));
                Lobby.Click("btnReturn");
                // With the request gone, the count falls back to the single starting mail.
                Assert.True(Lobby.Until(() => Lobby.Active("mMailCount")?.GetComponent<UILabel>().text == "1"));
            }
        }
    }
}
