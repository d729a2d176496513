/*
 * Tests the UserDataExt methods that apply server results to a UserData. processSpecialItems turns
 * item rewards into heroes, fragments, bag items and equips; processUpperbarItems sets the upper
 * bar values; the PvP counters sum per-hero records. Every test builds its player with NewPlayer,
 * which also installs it as UserData.Instance, because some calls go through that instance the way
 * the menus make them. The constructor resets the engine and stores every JSON table from the test
 * output's Config folder in the config folder, reloading each one, so ItemConfig and
 * HeroConfigData read the real tables. Dispose clears the instance and restores the real clock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    // UserDataExt's rules for what the server hands out (processSpecialItems) and for the upper bar's values
    // (processUpperbarItems), called as the menus call them on a REST result. The config tables are the game's own
    // data, stored where ConfigFileManager stores them at login.
    [Collection("Engine")]
    public class UserDataExtTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so the reset and the table copy
        /// run before every test.
        /// </summary>
        public UserDataExtTests()
        {
            Engine.Reset();
            StoreConfigTables();
        }

        public void Dispose()
        {
            // Clearing the shared instance keeps one test's player from leaking into the next test
            // in the collection.
            UserData.Instance = null;
            ClientTime.setTime(DateTime.UtcNow.toUnixtimestamp());
        }

        // What ConfigFileManager.CheckAllFiles leaves after login: every table under cfg, the loaded ones reloaded.
        static void StoreConfigTables()
        {
            Directory.CreateDirectory(ConfigFileManager.CfgFolder);
            // Only .json files are copied, and each file name without its extension is the table
            // name; passing true lets the copy overwrite a table that an earlier test stored.
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Config"), "*.json"))
            {
                string table = Path.GetFileNameWithoutExtension(file);
                File.Copy(file, ConfigFileManager.CfgFilePath(table), true);
                // Each table is reloaded only after its file has been written to the config
                // folder.
                ConfigTool.Reload(table);
            }
        }

        // The ids of the items table in [from, to) whose hero is in the heroes table.
        static List<int> HeroItems(int from, int to)
        {
            var ids = new List<int>();
            foreach (string key in ItemConfig.Instance.Keys)
            {
                int id;
                // Keys that aren't integers are skipped; an item qualifies only if the heroes
                // table knows the hero named by its detail field.
                if (int.TryParse(key, out id) && id >= from && id < to
                    && HeroConfigData.Instance.GetOneHeroSpecData(ItemConfig.Instance.GetItemData(id).detail) != null)
                {
                    ids.Add(id);
                }
            }
            // Sorting makes the first id the lowest one, whatever the key order of the table;
            // NewPlayer and OtherHeroItem rely on this.
            ids.Sort();
            return ids;
        }

        static int HeroOf(int itemId)
        {
            // A hero item's detail field holds the hero config id.
            return ItemConfig.Instance.GetItemData(itemId).detail;
        }

        // A player as api/userdata gives one: playing the hero of the first hero item.
        static UserData NewPlayer()
        {
            // The player plays the hero of the lowest hero item id in [15000, 15500); indexing [0]
            // throws if the range has no hero item.
            int heroCfg = HeroOf(HeroItems(15000, 15500)[0]);
            var player = new UserData
            {
                id = 10001,
                name = "10001",
                level = 12,
                gold = 1000,
                diamond = 50,
                energy = 5,
                hp = 8,
                maxHp = 8,
                currentHeroCfg = (ushort)heroCfg,
                Heroes = new List<HeroData>
                {
                    new HeroData { configID = heroCfg, level = 3, star = 1, unlocked = true, equip0 = -1, equip1 = -1, equip2 = -1, equip3 = -1 },
                },
                Pets = new List<PetData>(),
                Props = new List<PropData>(),
                Equips = new List<EquipData>(),
                Items = new List<ItemData>(),
                PvPRecords = new List<PvPRecord>(),
            };
            // Installing the player is needed because some tests call the methods through
            // UserData.Instance instead of the local variable.
            UserData.Instance = player;
            return player;
        }

        // a hero item of another hero than the one played
        static int OtherHeroItem(UserData player)
        {
            // First throws if every hero item in the range belongs to the hero being played.
            return HeroItems(15000, 15500).First(id => HeroOf(id) != player.currentHeroCfg);
        }

        [Fact]
        public void HeroItem_UnlocksTheHero_WhenNotOwned()
        {
            var player = NewPlayer();
            int itemId = OtherHeroItem(player);
            int heroCfg = HeroOf(itemId);
            var rewards = new List<BagItem> { new BagItem { id = itemId, quantity = 1 } };

            // A null equip list is passed here, and the test expects the call to accept it.
            player.processSpecialItems(rewards, null);

            HeroData hero = player.Heroes.Single(h => h.configID == heroCfg);
            Assert.True(hero.unlocked);
            // A newly given hero starts at level 1 with the star from its spec and all four equip
            // slots at -1.
            Assert.Equal(1, hero.level);
            Assert.Equal(HeroConfigData.Instance.GetOneHeroSpecData(heroCfg).star, hero.star);
            Assert.Equal(new[] { -1, -1, -1, -1 }, hero.getEquipIds());
            // For a hero that is not owned, the reward entry keeps the hero item's id.
            Assert.Equal(itemId, rewards[0].id);
        }

        [Fact]
        public void HeroItem_UnlocksALockedHero_AtLevelOne()
        {
            var player = NewPlayer();
            int itemId = OtherHeroItem(player);
            int heroCfg = HeroOf(itemId);
            // The locked hero starts at level 7 with 0 stars; the reward is expected to reset it
            // to level 1 and the spec's star.
            player.Heroes.Add(new HeroData { configID = heroCfg, level = 7, star = 0, unlocked = false, equip0 = -1, equip1 = -1, equip2 = -1, equip3 = -1 });

            // Called in static form on UserData.Instance, which is the same object as player.
            UserDataExt.processSpecialItems(UserData.Instance, new List<BagItem> { new BagItem { id = itemId, quantity = 1 } }, null);

            HeroData hero = player.Heroes.Single(h => h.configID == heroCfg);
            Assert.True(hero.unlocked);
            Assert.Equal(1, hero.level);
            Assert.Equal(HeroConfigData.Instance.GetOneHeroSpecData(heroCfg).star, hero.star);
        }

        [Fact]
        public void HeroItem_OfAnOwnedHero_BecomesItsFragments()
        {
            var player = NewPlayer();
            int itemId = HeroItems(15000, 15500).First(id => HeroOf(id) == player.currentHeroCfg);
            OneHeroSpecData spec = HeroConfigData.Instance.GetOneHeroSpecData(player.currentHeroCfg);
            // The fragment count for a duplicate hero comes from its spec's star through
            // GetFragmentByStar.
            int fragments = HeroConfigData.Instance.GetFragmentByStar(spec.star);
            // Two fragments are already owned, showing that the reward adds to the stack instead
            // of replacing it.
            player.Items.Add(new ItemData { itemId = spec.fragment, count = 2 });
            var rewards = new List<BagItem> { new BagItem { id = itemId, quantity = 1 } };

            // The equip argument is left at its default here.
            player.processSpecialItems(rewards);

            // No second hero is added, and the owned hero keeps its level 3.
            Assert.Single(player.Heroes);
            Assert.Equal(3, player.CurrentHero.level);
            // the reward list now shows the fragments it gave
            Assert.Equal(spec.fragment, rewards[0].id);
            Assert.Equal(fragments, rewards[0].quantity);
            Assert.Equal(2 + fragments, player.GetItemNum(spec.fragment));
        }

        [Fact]
        public void TimedHeroItem_UnlocksTheHeroUntilTheGivenTime_AndShowsTheDays()
        {
            var player = NewPlayer();
            int itemId = HeroItems(15500, 16500).First(id => HeroOf(id) != player.currentHeroCfg);
            int heroCfg = HeroOf(itemId);
            DateTime now = new DateTime(2016, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            // Fixing the client clock makes the day count below the same on every run.
            ClientTime.setTime(now.toUnixtimestamp());
            // the quantity of a timed item is its end, in seconds from UserDataExt.startTime
            int end = (int)(now.AddDays(3) - UserDataExt.startTime).TotalSeconds;
            // The end is exactly three days after the fixed clock, so processing is expected to
            // rewrite the quantity to 3 days.
            var rewards = new List<BagItem> { new BagItem { id = itemId, quantity = end } };

            player.processSpecialItems(rewards, new List<EquipData>());

            HeroData hero = player.Heroes.Single(h => h.configID == heroCfg);
            // A timed hero is not unlocked for good: expireUnlocked is set, expire holds the end
            // in seconds, and the level follows the player's level, 12 here.
            Assert.False(hero.unlocked);
            Assert.True(hero.expireUnlocked);
            Assert.Equal(end, hero.expire);
            Assert.Equal(player.level, hero.level);
            Assert.Equal(3, rewards[0].quantity);

            // a second one while the first runs adds its days to the end
            int laterEnd = end + 5 * 24 * 3600;
            var more = new List<BagItem> { new BagItem { id = itemId, quantity = laterEnd } };
            player.processSpecialItems(more);

            // The same hero entry is kept, and no second entry is added.
            Assert.Single(player.Heroes, h => h.configID == heroCfg);
            // The expected expire is the later end itself, five days past the first end, and the
            // shown quantity becomes those 5 days.
            Assert.Equal(laterEnd, hero.expire);
            Assert.Equal(5, more[0].quantity);
        }

        [Fact]
        public void RewardResult_SetsTheUpperBarValues_AndAddsItsItems()
        {
            var player = NewPlayer();
            // The RewardResult carries the success flag, the upper bar values and the item and
            // equip lists the way a server reply would.
            var result = new RewardResult
            {
                Success = true,
                Gold = 1500,
                Diamond = 40,
                Energy = 9,
                Stamia = 6,
                Rewards = new List<BagItem> { new BagItem { id = 10030, quantity = 2 } },
                Equips = new List<EquipData> { new EquipData { id = 77, equip = 101 } },
            };

            // as the shops call it
            UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
            // The upper bar is set first and the items are added after it; the values replace the
            // old ones, so gold goes from 1000 to 1500, not to 2500.
            UserData.Instance.processSpecialItems(result.Rewards, result.Equips);

            Assert.Equal(1500, player.gold);
            Assert.Equal(40, player.diamond);
            Assert.Equal(9, player.energy);
            // The Stamia value lands in hp: 6 replaces the starting 8.
            Assert.Equal(6, player.hp);
            Assert.Equal(2, player.GetItemNum(10030));
            // Assert.Same checks that the equip object itself is stored, not an equal copy.
            Assert.Same(result.Equips[0], player.GetEquipData(77));
        }

        [Fact]
        public void PvpCounters_InTheCallersForms_CountEveryHero()
        {
            var player = NewPlayer();
            // Across both records, the bounty count sums gold (3+1=4) and the black count sums
            // black (1+3=4); with true, the ladder count sums rankWin (1+2=3) and the chaos count
            // sums brawlWin (2+1=3).
            player.PvPRecords.Add(new PvPRecord { heroCfg = 100, rank = 4, rankWin = 1, gold = 3, goldWin = 2, brawl = 5, brawlWin = 2, black = 1 });
            player.PvPRecords.Add(new PvPRecord { heroCfg = 101, rank = 2, rankWin = 2, gold = 1, goldWin = 0, brawl = 1, brawlWin = 1, black = 3 });

            // LobbyClient.JoinRoom
            Assert.Equal(4, player.GetPVPBountyCount());
            // The black count is also read without arguments, as JoinRoom reads it.
            Assert.Equal(4, player.GetPVPBlackCount());
            // PlayerInfomationLogic
            Assert.Equal(3, player.PvPRecords.GetPVPLadderCount(true));
            // FightingMenuLoigc
            Assert.Equal(3, UserDataExt.GetPVPChaosCount(UserData.Instance, true));
            // SeasonTaskMenuLogic
            Assert.Equal(0, UserDataExt.GetPVPLadderCountMonthly(UserData.Instance, true));
            // one hero
            Assert.Equal(2, player.GetPVPBountyCount(true, 100));
        }
    }
}
