/*
 * Each test drives the box shop and the two gift menus with clicks on a fresh Lobby, disposed by
 * its using block, and checks both the on-screen labels and the server's record. The draw test
 * first tries both ten-draw buttons, which the starting funds cannot cover, and checks that
 * nothing was taken. It then makes one gold draw and checks the shown trophy against the record.
 */
using System;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The box shop (btnBox: lottery boxes through api/lottery, OpenBox), the first-charge gift (btnFirstBuy) and the
    // first day's gift (btn24hourActivity), from the main menu of a new player (1000 gold, 100 diamonds).
    [Collection("Engine")]
    public class BoxShopMenuTests
    {
        /// <summary>
        /// The refused ten-draw clicks come before the single draw, so the record still holds
        /// exactly the starting gold and diamonds when it is checked.
        /// </summary>
        [Fact]
        public void GoldBoxTakesItsPriceAndShowsTheDrawInOpenBox_TenDrawsWithoutEnoughAreRefused()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnBox");
                // The wait ends only once LotteryBoxLogic exists and its ten-draw diamond price
                // label reads 270, which marks the shop as filled in before any button is clicked.
                Assert.True(Lobby.Until(() => UnityEngine.Object.FindObjectOfType<LotteryBoxLogic>() != null
                    && UnityEngine.Object.FindObjectOfType<LotteryBoxLogic>().DiamondCostTxt2.text == "270"));

                Lobby.Click("gold_btn2"); // 10 draws: 1800 gold
                // The popup must be closed with btnOK before the next button can be found, which
                // is why each refusal is followed by a click and a wait for the next button.
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(t => t == "胜利币不足") != null));
                Lobby.Click("btnOK");
                Assert.True(Lobby.Until(() => Lobby.Active("diamond_btn2") != null));
                Lobby.Click("diamond_btn2"); // 10 draws: 270 diamonds
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(t => t == "钻石不足") != null));
                // Both refusals leave the record unchanged, since 1800 gold is more than 1000 and
                // 270 diamonds are more than 100.
                Assert.Equal(1000, lobby.Record.gold);
                Assert.Equal(100, lobby.Record.diamond);
                Lobby.Click("btnOK");
                Assert.True(Lobby.Until(() => Lobby.Active("gold_btn") != null));

                Lobby.Click("gold_btn"); // one draw: 200 gold, gold or fire fragments
                Assert.True(Lobby.Until(() => Lobby.Active("OpenBox/Container/TrophyPref(Clone)/name") != null));
                string name = Lobby.Active("TrophyPref(Clone)/name").GetComponent<UILabel>().text;
                int quantity = int.Parse(Lobby.Active("TrophyPref(Clone)/txt").GetComponent<UILabel>().text);
                ItemData fragments = lobby.Record.Items.SingleOrDefault(i => i.itemId == 14000);
                // One draw costs 200, so 1000 gold becomes 800. If the draw was gold with quantity
                // q, gold is 800 + q and no item 14000 exists. Otherwise gold stays 800 and the
                // fragment count equals the shown quantity, for example 5.
                Assert.Equal(name == "金币" ? 800 + quantity : 800, lobby.Record.gold);
                Assert.Equal(name == "金币" ? 0 : quantity, fragments == null ? 0 : fragments.count);
                // The draw is random, so this assertion accepts either of the two reward names.
                Assert.Contains(name, new[] { "金币", "火焰碎片" });
            }
        }

        // a player who has paid nothing is offered the charge, not the gift
        [Fact]
        public void FirstBuyMenuOffersTheCharge()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnFirstBuy");
                Assert.True(Lobby.Until(() => Lobby.Active("FirstBuyMenu/btnBuy") != null));
                // The absence of btnGetFragment is checked only after btnBuy has appeared, so the
                // test cannot pass just because the menu is still loading.
                Assert.Null(Lobby.Active("btnGetFragment"));
            }
        }

        [Fact]
        public void First24hourMenuShowsTheTimeLeftOfTheFirstDay()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btn24hourActivity");
                // The label is read only once it is non-empty, because TimeSpan.Parse would throw
                // on an empty string.
                Assert.True(Lobby.Until(() => Lobby.Menu<First24hourMenu>() != null
                    && Lobby.Menu<First24hourMenu>().timeLable.text != ""));
                TimeSpan left = TimeSpan.Parse(Lobby.Menu<First24hourMenu>().timeLable.text);
                Assert.InRange(left, TimeSpan.FromHours(23), TimeSpan.FromHours(24));
                Assert.True(Lobby.Menu<First24hourMenu>().gameObject.activeInHierarchy);
            }
        }
    }
}
