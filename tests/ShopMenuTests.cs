/*
 * Drives the lobby's shop flows by clicking named UI objects and checks both the on-screen labels
 * and the server-side record in lobby.Record. Each test opens its own Lobby in a using block so it
 * is disposed at the end. Before asserting, each test waits with Lobby.Until for the UI or the
 * record to reach an expected state. Floating reads the floating bar's current message. Idle
 * reports that no wait panel is open, so a click is not sent while a load request is still
 * pending.
 */
using System.Linq;
using RalbeTia.Models;
using Xunit;

namespace Tests
{
    // The shops from the main menu: the upper bar's counters, ShopMenu20 and ShopMenu (tails), billing.
    [Collection("Engine")]
    public class ShopMenuTests
    {
        static bool Floating(string text)
        {
            // The null check lets this predicate be polled before any floating bar exists, and the
            // match is exact, so a different message keeps the wait going.
            return FloatingBarMenu.me != null && FloatingBarMenu.me.contentLabel.text == text;
        }

        // no request on its way (the wait panel of URRestClient is closed)
        static bool Idle()
        {
            // getMenu returning null means the wait panel is not open. Tests wait on this after
            // opening a shop, before their first buy click.
            return SparkSingleton<UIManager>.Instance.getMenu("WaitPanel") == null;
        }

        [Fact]
        public void UpperBarBuysGoldAndStaminaWithDiamonds()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("UpperBar/gold");
                Assert.True(Lobby.Until(() => Lobby.Menu<DiamondBuyCoinBar>() != null));
                Lobby.Click("sure");
                // Waiting on the label shows that the reply reached the client, and the record is
                // checked afterwards. Diamonds fall to 50 after a gold buy that costs 50, so this
                // record started at 100.
                Assert.True(Lobby.Until(() => UpperBarLogic.Instance.TxtGold.text == "41000"));
                Assert.Equal(41000, lobby.Record.gold);
                Assert.Equal(50, lobby.Record.diamond);
                Assert.Equal("50", UpperBarLogic.Instance.TxtDiamond.text);
                Lobby.Click("cancel");
                // The test waits for the dialog's cancel button to disappear so that the next
                // click on the upper bar opens a fresh purchase dialog.
                Assert.True(Lobby.Until(() => Lobby.Active("cancel") == null));

                Lobby.Click("UpperBar/stamina");
                Assert.True(Lobby.Until(() => Lobby.Menu<DiamondBuyCoinBar>() != null));
                Lobby.Click("sure");
                // The stamina buy takes diamonds from 50 to 30, so it costs 20. It adds 8 to give
                // 16 over a maximum of 8, and dailyHp counts it as the first purchase today.
                Assert.True(Lobby.Until(() => Floating("购买成功，体力+8")));
                Assert.Equal("16/8", UpperBarLogic.Instance.TxtStamina.text);
                Assert.Equal(16, lobby.Record.hp);
                Assert.Equal(1, lobby.Record.dailyHp);
                Assert.Equal(30, lobby.Record.diamond);
                Lobby.Click("cancel");
                Assert.True(Lobby.Until(() => Lobby.Active("cancel") == null));

                // 30 diamonds left, gold costs 50
                Lobby.Click("UpperBar/gold");
                Assert.True(Lobby.Until(() => Lobby.Menu<DiamondBuyCoinBar>() != null));
                Lobby.Click("sure");
                // The purchase is refused, and the record keeps both balances, so nothing was
                // charged.
                Assert.True(Lobby.Until(() => Floating("钻石不足")));
                Assert.Equal(30, lobby.Record.diamond);
                Assert.Equal(41000, lobby.Record.gold);
            }
        }

        [Fact]
        public void ShopMenu20BuysWithDiamondsAndRefusesWhatTheyDoNotPayFor()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnShop");
                // The test needs the hero row and also Idle, so the buy click is not made while
                // the shop's load request is still open.
                Assert.True(Lobby.Until(() => Lobby.Active("HeroGrid/15001/BtnBuy") != null && Idle()));
                Lobby.Click("HeroGrid/15001/BtnBuy");
                // The hero purchase is refused for lack of diamonds, so the test then moves to the
                // material tab.
                Assert.True(Lobby.Until(() => Floating("钻石不足")));

                Lobby.Click("MatShop");
                Assert.True(Lobby.Until(() => Lobby.Active("ItemGrid/10030/BtnBuy") != null));
                Lobby.Click("ItemGrid/10030/BtnBuy");
                Assert.True(Lobby.Until(() => Lobby.Menu<ConversionMenuBuyHeroLogic>() != null));
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => UpperBarLogic.Instance.TxtDiamond.text == "50"));
                Assert.Equal(50, lobby.Record.diamond);
                // Single requires exactly one record entry for item 10030; zero entries or several
                // would throw.
                Assert.Equal(5, lobby.Record.Items.Single(i => i.itemId == 10030).count);
            }
        }

        [Fact]
        public void TailIsBoughtAndWornInShopMenu20()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnShop");
                Assert.True(Lobby.Until(() => Lobby.Active("HeroGrid/15001/BtnBuy") != null && Idle()));
                Lobby.Click("TrailShop");
                Assert.True(Lobby.Until(() => Lobby.Active("buyBtn") != null));
                Lobby.Click("buyBtn");
                // The test waits for both the new-function menu and UserData.tail, so the name and
                // the worn tail are checked after the client has applied the purchase.
                Assert.True(Lobby.Until(() => Lobby.Menu<NewFunctionMenu>() != null && UserData.Instance.tail == 13101));
                Assert.Equal("星光尾迹", Lobby.Menu<NewFunctionMenu>().mName.text);
                Lobby.Click("btnOK");
                // hasSelectBtn appearing marks the tail as worn in its shop row.
                Assert.True(Lobby.Until(() => Lobby.Active("hasSelectBtn") != null));
                Assert.Equal(13101, lobby.Record.tail);
                Assert.Equal(70, lobby.Record.diamond);
                Assert.Equal("70", UpperBarLogic.Instance.TxtDiamond.text);
                // Single requires exactly one record entry for the tail item.
                Assert.True(lobby.Record.Items.Single(i => i.itemId == 13101).count > 0);

                Lobby.Click("btnPreview");
                Assert.True(Lobby.Until(() => Lobby.Menu<TailPreViewMenu>() != null));
                Assert.Equal("星光尾迹", Lobby.Menu<TailPreViewMenu>().mTailName.text);
            }
        }

        [Fact]
        public void ShopMenuSellsTheHeroTailForDiamondsAndDiamondsForMoneyUnpaid()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnTail");
                // Idle is awaited so that the Dress100 click does not happen while the tail shop
                // is still loading.
                Assert.True(Lobby.Until(() => Lobby.Active("ItemGrid/Dress100") != null && Idle()));
                Lobby.Click("ItemGrid/Dress100");
                Assert.True(Lobby.Until(() => Lobby.Active("PveTrophiesMenu/Tips") != null));
                Assert.Equal(70, lobby.Record.diamond);
                Assert.Equal("70", UpperBarLogic.Instance.TxtDiamond.text);
                // This compares the record's count with the client's count instead of a fixed
                // number, so it holds whatever the record owns.
                Assert.Equal(lobby.Record.Items.Single(i => i.itemId == 13101).count, UserData.Instance.GetItemNum(13101));
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Active("btnConfirm") == null));

                Lobby.Click("btnAddDiamond");
                Assert.True(Lobby.Until(() => Lobby.Active("ItemGrid/Diamond60") != null));
                Lobby.Click("ItemGrid/Diamond60");
                // The top-up is refused as unpaid. The unchanged diamonds and a costRMB of 0 show
                // that nothing was credited or billed.
                Assert.True(Lobby.Until(() => Floating("充值失败，未支付")));
                Assert.Equal(70, lobby.Record.diamond);
                Assert.Equal(0, lobby.Record.costRMB);
            }
        }
    }
}
