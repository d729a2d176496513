/*
 * Checks that the game-data tables load and that their ids resolve into one another. The
 * race-server test deletes the client's stored copies so that the tables come from the Config
 * folder. The client tests instead write tables into the cfg folder through Store and reload them.
 * Tests that replace a table with test data restore the shipped text in a finally block, so later
 * tests in the shared Engine collection read the real data.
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
    // The game-data tables of the Config folder read through their config classes: by the race server straight from
    // the folder (ConfigTool.GetConfigText), by the client from where ConfigFileManager stored them at login.
    [Collection("Engine")]
    public class GameConfigTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Engine.Reset runs before every test.
        /// </summary>
        public GameConfigTests() { Engine.Reset(); }

        static string DataText(string table)
        {
            // The shipped tables are read from the Config folder next to the test assembly.
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config", table + ".json"));
        }

        // What ConfigFileManager.CheckAllFiles does with a fetched table: store it under cfg, reload the loaded configs.
        static void Store(string table, string text)
        {
            // CreateDirectory does nothing when the folder already exists. WriteAllText needs the
            // folder to be there.
            Directory.CreateDirectory(ConfigFileManager.CfgFolder);
            File.WriteAllText(ConfigFileManager.CfgFilePath(table), text);
            ConfigTool.Reload(table);
        }

        static void StoreAll()
        {
            // Every json file is stored under its own file name, so the cfg folder ends up
            // mirroring the Config folder.
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Config"), "*.json"))
            {
                string table = Path.GetFileNameWithoutExtension(file);
                Store(table, File.ReadAllText(file));
            }
        }

        [Fact]
        public void RaceServer_ReadsTheConfigFolder_EquipAttributesAndAIEquipsResolve()
        {
            // File.Delete does not throw for a missing file, but it does throw for a missing
            // folder, hence the folder is created first.
            Directory.CreateDirectory(ConfigFileManager.CfgFolder);
            foreach (string table in new[] { "buffProperty", "equipment_new", "aiEquip" })
            {
                File.Delete(ConfigFileManager.CfgFilePath(table));
            }
            // Initializing the server makes SparkNetwork.isServer true, which is what sends the
            // config classes to the Config folder.
            uLink.Network.InitializeServer(8, 7100);
            Assert.True(SparkNetwork.isServer);

            // loaded (or reloaded when an earlier test loaded them) with nothing stored for the client
            var buffs = BuffPropertyConfig.Instance;
            var equips = EquipConfig.Instance;
            var ai = AIEquipConfig.Instance;
            ConfigTool.Reload("buffProperty");
            ConfigTool.Reload("equipment_new");
            ConfigTool.Reload("aiEquip");

            Assert.NotEmpty(BuffPropertyConfig.Instance);
            Assert.NotEmpty(EquipConfig.Instance);
            // Every id in an equipment's attrs and ultAttrs must resolve to a buff whose own id
            // equals that key.
            foreach (OneEquipConfig equip in EquipConfig.Instance.Values)
            {
                foreach (int attr in equip.attrs.Concat(equip.ultAttrs))
                {
                    BuffProperty buff = BuffPropertyConfig.Instance.get(attr);
                    Assert.NotNull(buff);
                    Assert.Equal(attr, buff.id);
                }
            }
            Assert.NotNull(BuffPropertyConfig.Instance.get((int)ERandomAttr.EPA_ADD_ALL_ATTACK));
            Assert.NotNull(BuffPropertyConfig.Instance.get(BuffPropertyConfig.EVO_EQUIP_KEY));
            Assert.NotNull(BuffPropertyConfig.Instance.get(BuffPropertyConfig.REST_ATTR_KEY));
            // An unknown id such as -5 returns null rather than throwing.
            Assert.Null(BuffPropertyConfig.Instance.get(-5));

            // an AI of any level gets the equips of the highest row not above its level: pairs of equip id, enchant
            List<int> low = AIEquipConfig.Instance.GetAIEquips(1);
            // A level of 999 is above any row, so it gets the highest row, which holds at least as
            // many entries as level 1's row.
            List<int> high = AIEquipConfig.Instance.GetAIEquips(999);
            Assert.NotNull(low);
            Assert.True(high.Count >= low.Count);
            // The list holds equip id and enchant pairs, so its length is even and only the even
            // indices are checked as equipment ids.
            Assert.Equal(0, high.Count % 2);
            for (int i = 0; i < high.Count; i += 2)
            {
                Assert.NotNull(EquipConfig.Instance.get(high[i]));
            }
            // A level below every row gets null.
            Assert.Null(AIEquipConfig.Instance.GetAIEquips(-1));
        }

        [Fact]
        public void Client_ReadsTheStoredTable_AndTheNewerOneAfterAReload()
        {
            // No server was initialized since the reset, so the config classes read the cfg
            // folder.
            Assert.False(SparkNetwork.isServer);
            Store("accountLevel", DataText("accountLevel"));

            AccountLevelConfig levels = AccountLevelConfig.Instance;
            Assert.Equal(0, levels.GetExp(-1));
            Assert.True(levels.GetLevelUpExp(0) > 0);
            for (int level = 0; level < levels.Count; level++)
            {
                // GetExp is cumulative: GetExp(n) equals GetExp(n - 1) plus GetLevelUpExp(n),
                // starting from GetExp(-1) = 0.
                Assert.Equal(levels.GetExp(level - 1) + levels.GetLevelUpExp(level), levels.GetExp(level));
            }

            // a newer table fetched at the next login replaces the loaded one
            Store("accountLevel", "{\"0\":7,\"1\":9}");
            try
            {
                // With the table {0:7, 1:9}, level 0 needs 7, GetExp(1) is 7 + 9 = 16, and the
                // missing level 2 gives 0.
                Assert.Equal(7, AccountLevelConfig.Instance.GetLevelUpExp(0));
                Assert.Equal(16, AccountLevelConfig.Instance.GetExp(1));
                Assert.Equal(0, AccountLevelConfig.Instance.GetLevelUpExp(2));
            }
            finally
            {
                // The shipped table is put back even when an assertion fails.
                Store("accountLevel", DataText("accountLevel"));
            }
        }

        [Fact]
        public void DataFolder_EveryTableLoads_TheirIdsReferToEachOther()
        {
            StoreAll();

            // rewards, shops and sign-in hand out items of the items table
            foreach (OneLootConfig loot in LootConfig.Instance.Values)
            {
                Assert.All(loot.item, id => Assert.NotNull(ItemConfig.Instance.GetItemData(id)));
            }
            Assert.All(DailySignConfig.Instance.loginReward, r => Assert.NotNull(ItemConfig.Instance.GetItemData(r.item)));
            Assert.All(DailySignConfig.Instance.extraReward.SelectMany(r => r.extraItem), id => Assert.NotNull(ItemConfig.Instance.GetItemData(id)));
            for (int i = 0; i < BountyStoreConfig.Instance.Count; i++)
            {
                Assert.NotNull(ItemConfig.Instance.GetItemData(BountyStoreConfig.Instance.Get(i).item));
            }

            // hero and pet items name heroes and pets of their tables, with their fragments
            foreach (KeyValuePair<string, OneItem> item in ItemConfig.Instance)
            {
                int id = int.Parse(item.Key);
                // Item ids from 15000 to 16499 are hero items whose detail names a hero, and ids
                // from 16500 to 17999 are pet items.
                if (id >= 15000 && id < 16500)
                {
                    OneHeroSpecData hero = HeroConfigData.Instance.GetOneHeroSpecData(item.Value.detail);
                    Assert.NotNull(hero);
                    Assert.NotNull(ItemConfig.Instance.GetItemData(hero.fragment));
                }
                if (id >= 16500 && id < 18000)
                {
                    OnePetSpecData pet = PetConfigData.Instance.GetOnePetSpecData(item.Value.detail);
                    Assert.NotNull(pet);
                    Assert.NotNull(ItemConfig.Instance.GetItemData(pet.fragment));
                }
            }

            // stages: first-clear loot and tasks of the quest table; each chapter has its name, unlock and star box
            foreach (KeyValuePair<int, OneStageConfig> stage in StageConfig.Instance)
            {
                // mainTask[3] holds the first-clear loot id and task0[0] the quest key. The
                // chapter is the stage key divided by 10, so stage 23 belongs to chapter 2.
                Assert.NotEmpty(LootConfig.Instance.GetLootItem(stage.Value.mainTask[3]));
                Assert.NotNull(Quest4stage.Instance.get(stage.Value.task0[0].ToString()));
                Assert.NotNull(StageNameConfig.Instance.get(stage.Key / 10));
                Assert.NotEqual(0, StarBoxConfig.Instance.starBoxRewardId(stage.Key / 10));
            }

            // tasks and guides
            Assert.All(DailyTaskConfig.Instance.Values, t => Assert.NotEmpty(LootConfig.Instance.GetLootItem(t.loot)));
            List<BlackTaskConfig.OneBlackTaskConfig> season = BlackTaskConfig.Instance.getAllTasks();
            // The season's tasks come back in order, with taskOder running from 0 to Count - 1.
            Assert.Equal(Enumerable.Range(0, BlackTaskConfig.Instance.Count), season.Select(t => t.taskOder));
            Assert.Same(season[0], BlackTaskConfig.Instance.getConfig(0));
            foreach (GuideEntry guide in GuideEntryConfig.Instance.Values)
            {
                Assert.Same(guide, GuideEntryConfig.Instance.getGuide(guide.id));
                // A targetRouteId of -1 means the guide has no route, and any other value must
                // resolve to one.
                Assert.True(guide.targetRouteId == -1 || guide.TargetRoute != null);
            }
            Assert.Null(GuideEntryConfig.Instance.getGuide(-1));
            Assert.All(GuideConfig.Instance.Values, g => Assert.NotEmpty(g.Data));

            // broadcast keys name contents; level ranks fall as the best level rises
            Assert.All(BroadcastConfig.Instance.Values.SelectMany(l => l), c => Assert.True(BroadcastContent.Instance.ContainsKey(c.ToString())));
            // The rank for level -1 must not be lower than the rank for the highest stage level.
            Assert.True(LevelRankConfig.Instance.getLevelRank(-1) >= LevelRankConfig.Instance.getLevelRank(StageConfig.Instance.MaxLevel));
        }

        [Fact]
        public void ChampStage_GivesTheCompareTypeAndTargetOfAMistTask()
        {
            Store("champStage", "{\"2\":[[1,100,5,120],[3,105,4,3]]}");
            try
            {
                // The first two values of a row select it, and the rest of the row is returned. So
                // stage 2 with 1 and 100 gives 5 and 120, while an unmatched pair or an unknown
                // stage such as 9 gives null.
                Assert.Equal(new List<int> { 5, 120 }, ChampStage.Instance.GetTaskValue(2, 1, 100));
                Assert.Equal(new List<int> { 4, 3 }, ChampStage.Instance.GetTaskValue(2, 3, 105));
                Assert.Null(ChampStage.Instance.GetTaskValue(2, 1, 105));
                Assert.Null(ChampStage.Instance.GetTaskValue(9, 1, 100));
            }
            finally
            {
                Store("champStage", DataText("champStage"));
            }
        }
    }
}
