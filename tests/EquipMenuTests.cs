/*
 * Each test seeds the same unworn equipment and materials into both the server's record and the
 * client's UserData, opens the menu and clicks through its tabs. After each server reply it checks
 * the record and the labels. Open must run first, because it waits for the menu to lay out the
 * equipment's buff list before any tab is clicked.
 */
using System.Linq;
using RalbeTia.Models;
using Xunit;

namespace Tests
{
    // The equipment menu from the main menu (btnEquip): wearing, enhancing, evolving and decomposing through api/equip.
    [Collection("Engine")]
    public class EquipMenuTests
    {
        // gives the player (the server's record and the client's copy) an unworn equipment (id 1) and materials
        // (item id, count pairs), then opens the menu on it
        static void Open(Lobby lobby, int equip, byte enchant, params int[] items)
        {
            // The menu reads UserData.Instance, while api/equip answers from lobby.Record, so both
            // receive the same data. The refusal test sets them apart on purpose.
            foreach (UserData user in new[] { lobby.Record, UserData.Instance })
            {
                user.Equips.Add(new EquipData { id = 1, equip = (ushort)equip, enchant = enchant });
                // The materials are read as id and count pairs, so an odd-length list would index
                // past its end. For example, 10016, 3, 10017, 1 gives three of 10016 and one of
                // 10017.
                for (int i = 0; i < items.Length; i += 2)
                {
                    user.Items.Add(new ItemData { itemId = items[i], count = items[i + 1] });
                }
            }
            Lobby.Click("btnEquip");
            Assert.True(Lobby.Until(() => Lobby.Active("Prop/Buffs/item_0") != null));
        }

        static string Text(string path)
        {
            return Lobby.Active(path).GetComponent<UILabel>().text;
        }

        static int Count(UserData user, int itemId)
        {
            // Count adds up every stack with the id, so split stacks are totalled and an item that
            // is absent counts as 0.
            return user.Items.Where(i => i.itemId == itemId).Sum(i => i.count);
        }

        [Fact]
        public void WearingPutsItOnTheCurrentHeroAndTakingOffTakesItOff()
        {
            using (var lobby = new Lobby())
            {
                Open(lobby, 101, 0);
                Lobby.Click("equipDetail/btnEquip");
                // The hero is fetched once. The checks after each click read this same object, so
                // they rely on the server updating the record's hero in place.
                HeroData hero = lobby.Record.Heroes.First(h => h.configID == lobby.Record.currentHeroCfg);
                // The same button toggles between wearing and taking off, and its label shows
                // which action comes next.
                Assert.True(Lobby.Until(() => Text("btnEquip/txt") == "卸 下"));
                Assert.Equal(1, hero.equip0);
                Assert.Equal((uint)hero.configID, lobby.Record.Equips[0].hero);
                Assert.NotNull(Lobby.Active("DetailEquip/HaveEquiped"));

                Lobby.Click("equipDetail/btnEquip");
                Assert.True(Lobby.Until(() => Text("btnEquip/txt") == "装 备"));
                // Taking the equipment off sets the hero's slot to -1 and the equipment's hero to
                // 0.
                Assert.Equal(-1, hero.equip0);
                Assert.Equal(0u, lobby.Record.Equips[0].hero);
            }
        }

        [Fact]
        public void EnhancingTakesMaterialsAndGoldAndRaisesTheLevel()
        {
            using (var lobby = new Lobby())
            {
                // four stones of 5 exp reach the first step of a white equipment (20), for 10 gold an exp point
                Open(lobby, 101, 0, 10011, 4);
                Lobby.Click("Tabs/1");
                for (int i = 0; i < 4; i++)
                {
                    Lobby.Click("Plus_0");
                }
                // Four stones of 5 exp give 20 exp, and 20 × 10 gold gives the 200 shown before
                // the click.
                Assert.Equal("200", Text("btnEnchant/value"));
                int gold = lobby.Record.gold;
                Lobby.Click("btnEnchant");
                Assert.True(Lobby.Until(() => Text("equipSelect/TxtNum") == "+1"));
                Assert.Equal(1, lobby.Record.Equips[0].enchant);
                Assert.Equal(gold - 200, lobby.Record.gold);
                Assert.Equal(0, Count(lobby.Record, 10011));
                // The label shows the stones still held, now 0 because the server consumed all
                // four.
                Assert.Equal("0", Text("item0_have/MaterialAdd/TxtNum"));
            }
        }

        [Fact]
        public void EnhancingIsRefusedWithoutGoldOrMaterials()
        {
            using (var lobby = new Lobby())
            {
                Open(lobby, 101, 0, 10011, 4);
                Lobby.Click("Tabs/1");

                // the menu adds no stone the gold cannot pay for
                UserData.Instance.gold = 40;
                // A stone's 5 exp costs 50 gold at 10 gold a point, which is more than 40. So
                // neither click selects a stone, and all 4 remain held.
                Lobby.Click("Plus_0");
                Assert.True(Lobby.Until(() => FloatingBarMenu.me != null
                    && FloatingBarMenu.me.contentLabel.text.StartsWith("胜利币不足")));
                Lobby.Click("Plus_0");
                Assert.Equal("4", Text("item0_have/MaterialAdd/TxtNum"));

                // the server checks the gold and the stones it keeps
                UserData.Instance.gold = 1000;
                // The client's gold is raised so that the menu lets a stone be added, while 40
                // gold in the record makes the server refuse.
                lobby.Record.gold = 40;
                Lobby.Click("Plus_0");
                Lobby.Click("btnEnchant");
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "金币不足") != null));
                lobby.Record.gold = 1000;
                // With the record's gold restored but its items cleared, the client still shows
                // the stone, so this refusal comes from the server's own material check.
                lobby.Record.Items.Clear();
                Lobby.Click("btnEnchant");
                Assert.True(Lobby.Until(() => Lobby.CommonMenu(text => text == "强化材料不足") != null));
                // Neither refusal raised the enchant level.
                Assert.Equal(0, lobby.Record.Equips[0].enchant);
            }
        }

        [Fact]
        public void EvolvingTakesTheStarStonesAndMakesTheNextOfTheSeries()
        {
            using (var lobby = new Lobby())
            {
                // Three of 10016 and one of 10017 are all consumed by the evolve, which turns
                // equipment 101 into 102.
                Open(lobby, 101, 0, 10016, 3, 10017, 1);
                Lobby.Click("Tabs/2");
                Lobby.Click("starUp/StarUp");
                Assert.True(Lobby.Until(() => Text("DetailEquip/TxtName") == "精致草帽"));
                Assert.Equal(102, lobby.Record.Equips[0].equip);
                Assert.Equal(0, Count(lobby.Record, 10016) + Count(lobby.Record, 10017));
            }
        }

        [Fact]
        public void DecomposingRemovesItAndGivesMaterials()
        {
            using (var lobby = new Lobby())
            {
                // an equipment at +1 holds 20 exp: 200 gold and four small stones, plus a middle stone for its quality
                Open(lobby, 101, 1);
                int gold = lobby.Record.gold;
                Lobby.Click("Tabs/3");
                Lobby.Click("btnDecompose");
                // The result menu must be confirmed before the menu returns to its logo, and only
                // then is the record checked.
                Assert.True(Lobby.Until(() => Lobby.Menu<DecomposeResultMenuLogic>() != null));
                Lobby.Click("btnConfirm");
                Assert.True(Lobby.Until(() => Lobby.Active("EquipmentMenu/logo") != null));
                Assert.Empty(lobby.Record.Equips);
                Assert.Empty(UserData.Instance.Equips);
                Assert.Equal(gold + 200, lobby.Record.gold);
                Assert.Equal(4, Count(lobby.Record, 10011));
                // The middle stone is checked in the client's copy, while the gold and the small
                // stones are checked in the server's record.
                Assert.Equal(1, Count(UserData.Instance, 10012));
            }
        }
    }
}
