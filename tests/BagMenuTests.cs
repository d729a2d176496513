using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The bag from the main menu's btnBag: the player's growth items and goods, and the chosen one's information.
    [Collection("Engine")]
    public class BagMenuTests
    {
        [Fact]
        public void ListsTheItemsByKindAndShowsTheChosenOne()
        {
            using (var lobby = new Lobby())
            {
                // a pet fragment (growth tab), an upgrade stone and a hero stone (goods tab), and gold (not in the bag)
                foreach (UserData user in new[] { lobby.Record, UserData.Instance })
                {
                    user.Items = new List<ItemData>
                    {
                        new ItemData { itemId = 14501, count = 7 }, new ItemData { itemId = 10011, count = 3 },
                        new ItemData { itemId = 10040, count = 2 }, new ItemData { itemId = 10000, count = 5 },
                    };
                }
                Lobby.Click("btnBag");
                // Three entries, not four: gold (10000) is not listed in the bag.
                Assert.True(Lobby.Until(() => Lobby.Menu<KnapsackMenuLogic>() != null
                    && Lobby.Menu<KnapsackMenuLogic>().RightGrid.GetChildList().Count == 3),
                    "no bag; errors: " + string.Join(" | ", Engine.Errors));
                // The condition never holds. This only lets the listed items run their start
                // before they are read, and the result is ignored.
                Lobby.Until(() => false, 5); // the items start
                KnapsackMenuLogic bag = Lobby.Menu<KnapsackMenuLogic>();
                Assert.Equal(new[] { "10011", "10040", "14501" }, bag.RightGrid.GetChildList().Select(t => t.name));
                // The detail first shows the first listed item, the upgrade stone, with its count
                // of 3.
                Assert.Contains("初级强化石", bag.DetailItem.TxtName.text);
                Assert.Equal("3", bag.DetailItem.TxtNum.text);

                Lobby.Click("RightGrid/14501");
                Assert.Contains("狮王碎片", bag.DetailItem.TxtName.text);
                Assert.Equal("7", bag.DetailItem.TxtNum.text);
                Assert.Equal("集齐可以升星", bag.DetailItem.TxtDesc.text);

                // the goods tab marks its first hero stone
                Lobby.Click("tabs/1");
                Assert.True(Lobby.Until(() => Lobby.Active("RightGrid/10040/Bg") != null && Lobby.Active("RightGrid/10040/Bg").GetComponent<UI2DSprite>().enabled));

                // and the growth tab again its first, the pet fragment
                Lobby.Click("tabs/0");
                Assert.True(Lobby.Until(() => Marked("14501")), Lobby.Errors());
                Assert.False(Marked("10040"));
            }
        }

        [Fact]
        public void TheGoodsTabOpensOnTheFirstItemThePlayerHoldsThere()
        {
            using (var lobby = new Lobby())
            {
                // an upgrade stone and a sweep ticket, no hero stone (the tab's first kind)
                foreach (UserData user in new[] { lobby.Record, UserData.Instance })
                {
                    user.Items = new List<ItemData> { new ItemData { itemId = 10012, count = 1 }, new ItemData { itemId = 10030, count = 5 } };
                }
                Lobby.Click("btnBag");
                Assert.True(Lobby.Until(() => Lobby.Active("RightGrid/10030") != null), "no bag; errors: " + string.Join(" | ", Engine.Errors));
                Lobby.Until(() => false, 5); // the items start
                // 10030 is chosen first, so switching tabs must move the mark off it onto 10012.
                Lobby.Click("RightGrid/10030");

                Lobby.Click("tabs/1");
                Assert.True(Lobby.Until(() => Marked("10012")), "errors: " + string.Join(" | ", Engine.Errors));
                Assert.False(Marked("10030"));
            }
        }

        static bool Marked(string item)
        {
            return Lobby.Active("RightGrid/" + item + "/Bg").GetComponent<UI2DSprite>().enabled;
        }

        [Fact]
        public void TellsWhenTheBagIsEmpty()
        {
            using (var lobby = new Lobby())
            {
                Lobby.Click("btnBag");
                Assert.True(Lobby.Until(() => Lobby.Active("txtTip") != null));
                Assert.Equal("尚未获得任何物品", Lobby.Active("txtTip").GetComponent<UILabel>().text);
            }
        }
    }
}
