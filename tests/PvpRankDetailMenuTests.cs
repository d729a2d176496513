using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The rank menu after a match: a row's detail button shows that racer's hero, pet and attack.
    [Collection("Engine")]
    public class PvpRankDetailMenuTests
    {
        [Fact]
        public void ARowsDetailButton_ShowsThatRacer()
        {
            using (var lobby = new Lobby())
            {
                // The start menu must close first, or the tutorial is started beneath it.
                Assert.True(Lobby.Until(() => Lobby.Menu<StartMenuLogic>() == null));
                // the player's hero at level 3 in the tutorial match
                UserData.Instance.CurrentHero.level = lobby.Record.CurrentHero.level = 3;
                BlackManGuideTests.Start("Teach_0_1", "小心黑衣人!躲开他,跑到终点");
                BlackManGuideTests.End();
                // the player's own row
                UIShowRankInfoBlack line = Object.FindObjectsOfType<UIShowRankInfoBlack>()
                    .Single(l => l.gameObject.activeInHierarchy && l.m_playerName.text == UserData.Instance.name);
                Lobby.Click("Grid/" + line.name + "/m_btnDetail");
                Assert.True(Lobby.Until(() => Lobby.Menu<PVPRankInfoDetailMenu>() != null), Lobby.Errors());
                PVPRankInfoDetailMenu detail = Lobby.Menu<PVPRankInfoDetailMenu>();
                Assert.Equal("Lv.3", detail.m_heroLv.text);
                // The attack value depends on the hero's stats; only that it is filled in is
                // checked.
                Assert.NotEqual("", detail.m_userAtt.text);
                Lobby.Click("PVPRankDetailMenu/m_bg");
                Assert.True(Lobby.Until(() => Lobby.Menu<PVPRankInfoDetailMenu>() == null));
            }
        }
    }
}
