/*
 * Opens the pet menu from a running lobby after Passed has set the same progress, gold and
 * diamonds on both lobby.Record and UserData.Instance, then clicks its buttons and reads the
 * menu's labels and the record. Open waits until the pet level label is filled, and FloatingText
 * reads the floating message shown when an action is refused. Upgrade, evolve and buy each expect
 * both the record and the labels to change; the refused upgrade expects neither.
 */
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The pet menu from the main menu's btnMounts: locked until the first level is passed; upgrading, evolving,
    // buying and choosing a pet through api/pet and api/heroShop; a skill's information on press.
    [Collection("Engine")]
    public class PetMenuTests
    {
        // the player has passed the first level (and is at team level 2 for upgrades), in both records
        static void Passed(Lobby lobby, int gold = 1000, int diamond = 100)
        {
            // Both copies get the same values so each test starts with them in agreement.
            foreach (UserData user in new[] { lobby.Record, UserData.Instance })
            {
                // bestLevel 0 counts as the first level passed; the locked test uses -1.
                user.bestLevel = 0;
                user.level = 1;
                user.gold = gold;
                user.diamond = diamond;
            }
        }

        static PetMenuLogic Open()
        {
            Lobby.Click("btnMounts");
            // On failure the message lists the engine's errors.
            Assert.True(Lobby.Until(() => Lobby.Menu<PetMenuLogic>() != null && Lobby.Menu<PetMenuLogic>().m_PetLevel.text != ""),
                "no pet menu; errors: " + string.Join(" | ", Engine.Errors));
            // Until with a condition that is never true just runs five frames; its result is
            // ignored.
            Lobby.Until(() => false, 5); // the pet list's toggles start
            return Lobby.Menu<PetMenuLogic>();
        }

        static string FloatingText()
        {
            // Only an active bar counts; null when no floating message is showing.
            FloatingBarMenu bar = Object.FindObjectsOfType<FloatingBarMenu>().FirstOrDefault(b => b.gameObject.activeInHierarchy);
            return bar != null ? bar.contentLabel.text : null;
        }

        [Fact]
        public void LockedBeforeTheFirstLevelIsOpen()
        {
            using (var lobby = new Lobby())
            {
                // With no level passed, Until returning false after 60 frames shows the menu never
                // opened.
                lobby.Record.bestLevel = UserData.Instance.bestLevel = -1;
                Lobby.Click("btnMounts");
                Assert.False(Lobby.Until(() => Lobby.Menu<PetMenuLogic>() != null, 60));
            }
        }

        [Fact]
        public void UpgradeTakesGoldAndEvolveTakesFragments()
        {
            using (var lobby = new Lobby())
            {
                Passed(lobby);
                foreach (UserData user in new[] { lobby.Record, UserData.Instance })
                {
                    // Twenty fragments, exactly the count the evolve below needs.
                    user.Items.Add(new ItemData { itemId = 14501, count = 20 }); // the lion's fragments
                }
                PetMenuLogic menu = Open();
                Assert.Contains("Lv.1", menu.m_PetLevel.text);
                // The upgrade costs 200, so the 1000 gold Passed sets becomes 800.
                Assert.Equal("200", menu.TxtGold.text);
                Lobby.Click("btnEnchant");
                Assert.True(Lobby.Until(() => menu.m_PetLevel.text.Contains("Lv.2")));
                Assert.Equal(800, lobby.Record.gold);
                Assert.Equal(2, lobby.Record.Pets.First(p => p.configId == 550).level);
                Assert.Equal("800", UpperBarLogic.Instance.TxtGold.text);

                // Shown as owned/needed; evolving uses all 20, and the next star needs 25, giving
                // "0/25".
                Assert.Equal("20/20", menu.txtFragment.text);
                Lobby.Click("btnEvo");
                Assert.True(Lobby.Until(() => menu.txtFragment.text == "0/25"));
                Assert.Equal(2, lobby.Record.Pets.First(p => p.configId == 550).star);
                Assert.Equal(0, lobby.Record.Items.First(i => i.itemId == 14501).count);
            }
        }

        [Fact]
        public void PressingASkillShowsIt()
        {
            using (var lobby = new Lobby())
            {
                Passed(lobby);
                Open();
                // OnPress with true is the press going down, which opens the skill's description.
                UICamera.Notify(Lobby.Active("skill1"), "OnPress", true);
                // The title, description and unlock tip must match these fixed texts.
                Assert.Equal("怒吼", Lobby.Active("DescribeBorderMenu/title").GetComponent<UILabel>().text);
                Assert.Equal("让周围对手减速", Lobby.Active("DescribeBorderMenu/describe").GetComponent<UILabel>().text);
                Assert.Equal("五星解锁", Lobby.Active("DescribeBorderMenu/unlockTips").GetComponent<UILabel>().text);
            }
        }

        [Fact]
        public void UpgradeRefusedWithoutEnoughGold()
        {
            using (var lobby = new Lobby())
            {
                // 50 gold is less than the 200 the upgrade costs.
                Passed(lobby, gold: 50);
                PetMenuLogic menu = Open();
                Lobby.Click("btnEnchant");
                Assert.True(Lobby.Until(() => FloatingText() == "资源不足"));
                Assert.Contains("Lv.1", menu.m_PetLevel.text);
                Assert.Equal(1, lobby.Record.Pets.First(p => p.configId == 550).level);
            }
        }

        [Fact]
        public void BuyingUnlocksAPetAndChoosingItSendsItToBattle()
        {
            using (var lobby = new Lobby())
            {
                Passed(lobby, diamond: 500);
                Open();
                // Selecting the locked pet shows its buy button.
                Lobby.Click("m_Grid/3");
                Assert.True(Lobby.Until(() => Lobby.Active("btnBuy") != null));
                Lobby.Click("btnBuy");
                Assert.True(Lobby.Until(() => Lobby.Menu<ConversionMenuBuyHeroLogic>() != null));
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Menu<TrophiesMenuLogic>() != null));
                // 500 diamonds fall to 300, so the pet costs 200.
                Assert.Equal(300, lobby.Record.diamond);
                Assert.True(lobby.Record.Pets.First(p => p.configId == 560).unlocked);
                // Once bought, the pet's Lock child is no longer active.
                Assert.False(Lobby.Active("m_Grid/3/Lock") != null);

                // Selecting another pet and then the bought one chooses it; both records must
                // change to 560.
                Lobby.Click("m_Grid/1");
                Lobby.Click("m_Grid/3");
                Assert.True(Lobby.Until(() => lobby.Record.currentPetCfg == 560 && UserData.Instance.currentPetCfg == 560));
                Assert.NotNull(Lobby.Active("m_Grid/3/imgSelect"));
            }
        }
    }
}
