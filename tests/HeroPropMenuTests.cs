/*
 * Drives the hero menu and the prop menu through NGUI clicks, then checks each purchase twice: in
 * the menu's labels and in the server's record. Each test opens a fresh Lobby, which leaves a
 * signed-in player at the main menu. Where a price check must fail, the test edits the record and
 * UserData.Instance together, clicks, and then waits with Lobby.Until before it reads gold,
 * diamonds, levels, stars, item counts or selections. The two hero tests share OpenHeroMenu and
 * ClickHero. Shows finds floating messages by their exact text.
 */
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The hero menu (main menu btnCharacter -> HeroMenu) and the prop menu (btnProp -> PropUnlockMenu) against the
    // server stand-in: what the player pays and gets shows in the menu and in the server's record.
    [Collection("Engine")]
    public class HeroPropMenuTests
    {
        // an active label (a floating bar, a button) showing this text
        static bool Shows(string text)
        {
            // The match is on the whole label text, so a label that holds the message among other
            // words does not count.
            return Object.FindObjectsOfType<UILabel>().Any(l => l.gameObject.activeInHierarchy && l.text == text);
        }

        static HeroMenuLogic OpenHeroMenu()
        {
            Lobby.Click("btnCharacter");
            // The first cloned HeroItem under HeroGrid shows that the hero list has been filled.
            Assert.True(Lobby.Until(() => Lobby.Active("HeroGrid/HeroItem(Clone)") != null));
            // The condition is never true, so this runs exactly two frames, each with its short
            // pause, and the false result is thrown away.
            Lobby.Until(() => false, 2); // the list's toggles start
            return Lobby.Menu<HeroMenuLogic>();
        }

        // a hero of the list (in the Hero table's order: 100 the new player's, 101, 102)
        static void ClickHero(HeroMenuLogic menu, int index)
        {
            // OnClick goes straight to the grid child at that index, so the index follows the
            // children's order: index 1 is hero 101.
            UICamera.Notify(menu.HeroGrid.transform.GetChild(index).gameObject, "OnClick", null);
        }

        [Fact]
        public void UpgradingAndEvolvingAHeroTakeTheirPrice()
        {
            using (var lobby = new Lobby())
            {
                // The fragments go into both the server's record and the client's data, so the
                // server's check and the menu's own display agree.
                lobby.Record.Items.Add(new ItemData { itemId = 14000, count = 20 });
                UserData.Instance.Items.Add(new ItemData { itemId = 14000, count = 20 });
                HeroMenuLogic menu = OpenHeroMenu();
                Assert.EndsWith("Lv.1", menu.m_HeroLevel.text);
                // Before the upgrade, TxtGold holds the price of Lv.1 to Lv.2, which is 200.
                Assert.Equal("200", menu.TxtGold.text);

                // a hero may not pass the player's level (a new player's is the first)
                Lobby.Click("btnEnchant");
                Assert.True(Lobby.Until(() => Shows("角色等级不能超过队伍等级哦")));

                // The chained assignment raises the player's level to 3 on both sides, which lets
                // the hero rise above Lv.1.
                lobby.Record.level = UserData.Instance.level = 3;
                Lobby.Click("btnEnchant");
                Assert.True(Lobby.Until(() => menu.m_HeroLevel.text.EndsWith("Lv.2")));
                // The record drops by the 200 shown, so the player started with 1000 gold.
                Assert.Equal(800, lobby.Record.gold);
                Assert.Equal(2, lobby.Record.Heroes[0].level);
                Assert.Equal("800", UpperBarLogic.Instance.TxtGold.text);
                // The menu now shows the next step's price, 300.
                Assert.Equal("300", menu.TxtGold.text);

                // 299 is one gold below the 300 shown, the smallest shortfall that must still be
                // refused.
                lobby.Record.gold = UserData.Instance.gold = 299;
                Lobby.Click("btnEnchant");
                Assert.True(Lobby.Until(() => Shows("资源不足")));
                // The level stays at 2, so a refused upgrade takes nothing.
                Assert.Equal(2, lobby.Record.Heroes[0].level);

                // evolving takes the hero's fragments (20 for the first star)
                Lobby.Click("btnEvo");
                // 0/25 means all 20 fragments were spent and the next star needs 25.
                Assert.True(Lobby.Until(() => menu.txtFragment.text == "0/25"));
                Assert.Equal(2, lobby.Record.Heroes[0].star);
                // The client was given 20 fragments, so GetItemNum returning 0 shows that the
                // whole stack was consumed.
                Assert.Equal(0, lobby.Record.GetItemNum(14000));
            }
        }

        [Fact]
        public void BuyingAHeroAndPuttingItToBattle()
        {
            using (var lobby = new Lobby())
            {
                HeroMenuLogic menu = OpenHeroMenu();
                // Index 1 is hero 101, which is still locked and so offers btnBuy.
                ClickHero(menu, 1);
                Assert.True(Lobby.Until(() => menu.btnBuy.activeInHierarchy));
                Lobby.Click("btnBuy");
                Assert.True(Lobby.Until(() => Shows("钻石不足")));

                // 350 diamonds before the purchase and 50 after it make the hero's price 300.
                lobby.Record.diamond = UserData.Instance.diamond = 350;
                Lobby.Click("btnBuy");
                // A confirmation box sits between btnBuy and the payment; nothing is charged until
                // its btnConfirm.
                Assert.True(Lobby.Until(() => Lobby.Active("ConversionMenuBuyHero/btnConfirm") != null));
                Lobby.Click("ConversionMenuBuyHero/btnConfirm");
                Assert.True(Lobby.Until(() => menu.m_btnEnchant.activeInHierarchy));
                Assert.Equal(50, lobby.Record.diamond);
                Assert.True(lobby.Record.Heroes.Single(h => h.configID == 101).unlocked);
                // The test checks activeSelf, so the buy button itself is switched off, not just
                // hidden under a closed parent.
                Assert.False(menu.btnBuy.activeSelf);

                // choosing another hero and back puts the bought one to battle
                ClickHero(menu, 0);
                // Hero 100 is clicked first and then 101, so the bought hero is chosen afresh. The
                // test waits on the server and then on the client, because each side changes at
                // its own time.
                ClickHero(menu, 1);
                Assert.True(Lobby.Until(() => lobby.Record.currentHeroCfg == 101));
                Assert.True(Lobby.Until(() => UserData.Instance.currentHeroCfg == 101));
                Assert.True(menu.HeroGrid.transform.GetChild(1).Find("imgSelect").gameObject.activeSelf);
            }
        }

        [Fact]
        public void UnlockingAPropAndPuttingItToBattle()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnProp");
                // The prop grid is filled once GridLeft/1 exists; the two frames that follow let
                // its toggles start before the click.
                Assert.True(Lobby.Until(() => Lobby.Active("GridLeft/1") != null));
                Lobby.Until(() => false, 2);
                Lobby.Click("GridLeft/1"); // the missiles: Lv1 in battle, Lv2 bought for a time (unlockType 1)
                Assert.True(Lobby.Until(() => Lobby.Active("btnEquip01") != null));
                Lobby.Until(() => false, 2);
                Lobby.Click("btnEquip01");
                PropUnlockMenuLogic menu = Lobby.Menu<PropUnlockMenuLogic>();
                UILabel select = menu.BtnSelect.GetComponentInChildren<UILabel>();
                // The level label and the select button's text both have to change before the buy
                // path is tried.
                Assert.True(Lobby.Until(() => menu.TxtName.text == "导弹 Lv2" && select.text == "还未获得"));

                // Only the server's record is lowered here, while the client's gold is left as it
                // was.
                lobby.Record.gold = 299;
                Lobby.Click("BtnBuy");
                Assert.True(Lobby.Until(() => Lobby.Active("OptionGrid/option0") != null));
                Lobby.Click("OptionGrid/option0");
                // This refusal arrives as a message box, not as a floating bar.
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "金币不足") != null));

                lobby.Record.gold = 1000;
                Lobby.Click("BtnBuy");
                Assert.True(Lobby.Until(() => Lobby.Active("OptionGrid/option0") != null));
                Lobby.Click("OptionGrid/option0");
                Assert.True(Lobby.Until(() => select.text == "选择"));
                // 1000 before and 700 after make option0's price 300.
                Assert.Equal(700, lobby.Record.gold);
                Assert.Equal("700", UpperBarLogic.Instance.TxtGold.text);
                Assert.True(lobby.Record.Props.Single(p => p.propCfg == 1011).expireUnlocked);
                // On failure, the timer label's text is given as the message.
                Assert.True(Lobby.Until(() => menu.TxtTime.text.Contains("到期")), menu.TxtTime.text);

                Lobby.Click("BtnSelect");
                Assert.True(Lobby.Until(() => select.text == "已选择"));
                // Selecting the prop writes its id 1011 into slot prop0 on both sides.
                Assert.Equal(1011, lobby.Record.prop0);
                Assert.Equal(1011, UserData.Instance.prop0);
            }
        }
    }
}
