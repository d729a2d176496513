/*
 * Drives the lobby from the ladder button through the PVP prepare menu into its bag, seeding one
 * wish and one prop item first. It then picks both and confirms, and checks that they come back to
 * the prepare menu. Each step clicks a named object, then polls with Lobby.Until until the next
 * menu or grid appears.
 */
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The ladder prepare menu's bag (btnBag): the player's wish items and start props, the ones chosen handed back
    // to the prepare menu.
    [Collection("Engine")]
    public class PrepareBagMenuTests
    {
        [Fact]
        public void ChoosesAWishAndAPropFromTheBag_ThePrepareMenuShowsThem()
        {
            using (var lobby = new Lobby())
            {
                // a small attack wish and a start missile in the bag
                foreach (UserData user in new[] { lobby.Record, UserData.Instance })
                {
                    // Both lists get the same items, so whichever copy the menus read holds 2 of
                    // wish 11004 and 1 of prop 12002.
                    user.Items.Add(new ItemData { itemId = 11004, count = 2 });
                    user.Items.Add(new ItemData { itemId = 12002, count = 1 });
                }
                Lobby.Click("btnLadder");
                Assert.True(Lobby.Until(() => Lobby.Active("EnterPVP") != null));
                Lobby.Click("EnterPVP");
                Assert.True(Lobby.Until(() => Lobby.Menu<PVPPrepareMenu>() != null && Lobby.Active("btnStart") != null), Lobby.Errors());
                Lobby.Until(() => false, 30); // the prepare menu's wishes for sale come in one by one
                Lobby.Click("btnBag");
                // The wish grid should hold exactly one row, the 11004 wish; the prop shows only
                // on the props tab.
                Assert.True(Lobby.Until(() => Lobby.Active("PrepareBagMenu/wishGrid") != null
                    && Lobby.Menu<PrepareBagMenuLogic>().wishGrid.GetChildList().Count == 1), Lobby.Errors());
                PrepareBagMenuLogic bag = Lobby.Menu<PrepareBagMenuLogic>();
                UIshowPrepareInfo wish = bag.wishGrid.GetChildList()[0].GetComponent<UIshowPrepareInfo>();
                Assert.Equal("2", wish.itemCount.text);
                Assert.Equal("比赛开始时获得攻击祝福", wish.itemDes.text);

                Lobby.Click("wishGrid/" + wish.name);
                Lobby.Click("props");
                // Only one prop was seeded, so the first props row is the 12002 missile.
                Lobby.Click("propsGrid/" + bag.propsGrid.GetChildList()[0].name);
                Lobby.Click("btnSure");
                Assert.True(Lobby.Until(() => Lobby.Menu<PrepareBagMenuLogic>() == null), Lobby.Errors());
                // The picks come back as the negated item ids: 11004 becomes -11004 and 12002
                // becomes -12002.
                Assert.Equal(new[] { -11004 }, UIShowSelectBuff.SelectedBuff);
                Assert.Equal(-12002, UIShowSelectBuff.SelectProp);
                UIShowSelectBuff shown = Lobby.Menu<PVPPrepareMenu>().m_ShowSelectBuff;
                // Each pick puts exactly one child under its slot sprite, one for the first buff
                // slot and one for the prop slot.
                Assert.Equal(1, shown.mBuffSprite[0].transform.childCount);
                Assert.Equal(1, shown.mPropSprite.transform.childCount);
            }
        }
    }
}
