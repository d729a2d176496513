// Stand-in for the game server's player store: the config tables, one record per player (made at the first sign-in,
// kept in memory), and the items, rewards and prices given to or taken from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
    // The config tables: the folder of <table>.json files the client downloads through api/config.
    internal class Tables
    {
        public readonly string Folder;

        public Tables(string folder)
        {
            Folder = folder;
        }

        // the Config folder beside the program, else the repository's src/Config above it
        public static string DefaultFolder()
        {
            string beside = Path.Combine(AppContext.BaseDirectory, "Config");
            if (Directory.Exists(beside))
            {
                return beside;
            }
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string repository = Path.Combine(dir.FullName, "src", "Config");
                if (Directory.Exists(repository))
                {
                    return repository;
                }
            }
            return beside;
        }

        public IEnumerable<string> Names
        {
            get
            {
                return Directory.GetFiles(Folder, "*.json").Select(Path.GetFileNameWithoutExtension)
                    .OrderBy(n => n, StringComparer.Ordinal);
            }
        }

        // null if there is no such table
        public string Text(string name)
        {
            return Names.Contains(name) ? File.ReadAllText(Path.Combine(Folder, name + ".json"), Encoding.UTF8) : null;
        }

        // changes when the table's text changes
        public string Version(string name)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Text(name)))).Substring(0, 8);
        }

        public JsonObject Table(string name)
        {
            return JsonNode.Parse(Text(name)).AsObject();
        }
    }

    // One player: the record api/userdata sends, and what the social server keeps of it.
    internal class Player
    {
        public string Passport;
        public UserData Data;
        // this player's side of each friendship or request, by the other player's id
        public Dictionary<uint, FriendRelation> Friends = new Dictionary<uint, FriendRelation>();
        public List<MailListData> Mails = new List<MailListData>();
        // rewards logged for api/rewardlog (PVP results)
        public List<LogReward> Logs = new List<LogReward>();
        public Server.Connection Connection;
        // the PVE level entered (api/gamelevel) and its token, until its result is reported
        public string LevelToken;
        public int Level;
        public bool LevelHard;
    }

    public partial class Server
    {
        // the new player's resources (no table holds them); hp is the stamina, UserDataExt.MAX_HP at most
        private const int NewGold = 1000;
        private const int NewDiamond = 100;
        private const int NewEnergy = 100;
        private const int MaxHp = 8;

        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        private readonly Dictionary<uint, Player> playersById = new Dictionary<uint, Player>();
        private readonly Dictionary<string, Player> tokens = new Dictionary<string, Player>();
        private uint lastUserId = 10000; // ids below 10000 are the system's (mail senders)

        private static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        // the record of a player (for checks that read what the server keeps)
        public UserData Record(uint id)
        {
            lock (sync)
            {
                Player player;
                return playersById.TryGetValue(id, out player) ? player.Data : null;
            }
        }

        private Player PlayerOfToken(string token)
        {
            Guid guid;
            Player player;
            return Guid.TryParse(token, out guid) && tokens.TryGetValue(guid.ToString(), out player) ? player : null;
        }

        private Player SignIn(string passport)
        {
            Player player;
            if (!players.TryGetValue(passport, out player))
            {
                player = new Player { Passport = passport, Data = NewUser(++lastUserId, passport) };
                player.Mails.Add(WelcomeMail());
                players[passport] = player;
                playersById[player.Data.id] = player;
            }
            return player;
        }

        // A new player, as the tutorial and the naming leave one (they are not played here: RMDEMO_Manager sends a
        // player still named by its id, with bestLevel 0, to them): named after its passport, the first level open
        // (bestLevel 0), with the heroes, pets and props that cost nothing in the tables, today's daily tasks and the
        // first growth task of each series.
        private UserData NewUser(uint id, string passport)
        {
            UserData user = new UserData
            {
                id = id,
                name = passport,
                bestLevel = 0,
                registerTime = Now(),
                gold = NewGold,
                diamond = NewDiamond,
                energy = NewEnergy,
                hp = MaxHp,
                maxHp = MaxHp,
                lastHpRestore = Now(),
                tail = -1,
                Heroes = new List<HeroData>(),
                Pets = new List<PetData>(),
                Props = new List<PropData>(),
                Equips = new List<EquipData>(),
                Items = new List<ItemData>(),
                Levels = new List<LevelData>(),
                LevelFarmData = new List<LevelFarm>(),
                OpenedTreasureBoxes = new List<int>(),
                MistInfo = new MistInfo { Success = true, stage = -1, tasks = new List<int>() },
                PvPRecords = new List<PvPRecord>(),
                TaskStatuses = new List<TaskStatus>(),
                rankTask = new RankTaskStatus(),
                finishedGuides = new List<int>(),
                unfinishedGuides = new List<int>(),
                checkInData = new CheckInData(),
                weekCheckData = new WeekCheckData(),
                lotteryBoxData = new LotteryBoxData(),
            };

            foreach (KeyValuePair<string, JsonNode> hero in tables.Table("Hero"))
            {
                if ((int)hero.Value["costValue"] == 0)
                {
                    Unlock(user, true, int.Parse(hero.Key));
                }
            }
            foreach (KeyValuePair<string, JsonNode> pet in tables.Table("petUnlock"))
            {
                if ((int)pet.Value == 0)
                {
                    Unlock(user, false, int.Parse(pet.Key));
                }
            }
            // every prop, locked unless it costs nothing (the prop menu looks each one up)
            foreach (KeyValuePair<string, JsonNode> prop in tables.Table("propUnlock"))
            {
                bool free = (int)prop.Value["value"] == 0 && prop.Value["costValue"].AsArray().All(c => (int)c == 0);
                user.Props.Add(new PropData { id = user.Props.Count + 1, propCfg = int.Parse(prop.Key), unlocked = free });
            }
            user.currentHeroCfg = (ushort)user.Heroes[0].configID;
            user.currentPetCfg = (ushort)user.Pets[0].configId;
            user.prop0 = user.Props[0].propCfg;

            foreach (KeyValuePair<string, JsonNode> task in tables.Table("dailyTask"))
            {
                AddTask(user, task.Key, 0);
            }
            HashSet<int> series = new HashSet<int>();
            foreach (KeyValuePair<string, JsonNode> task in tables.Table("growthTask"))
            {
                if (series.Add((int)task.Value["series"]))
                {
                    AddTask(user, task.Key, 1);
                }
            }
            // the first day's activity (ActiveType.First24Reward), from the registration on
            user.TaskStatuses.Add(new TaskStatus { id = (uint)user.TaskStatuses.Count + 1, type = (int)ActiveType.First24Reward, val = user.registerTime });
            return user;
        }

        // a task status (TaskStatus.type: 0 daily, 1 growth), numbered in the player's list
        private static void AddTask(UserData user, string task, int type)
        {
            user.TaskStatuses.Add(new TaskStatus { id = (uint)user.TaskStatuses.Count + 1, task = uint.Parse(task), type = type });
        }

        // a hero or pet (of the Hero or pet table) unlocked at level 1 with the table's star, in place of a locked one
        private void Unlock(UserData user, bool hero, int config)
        {
            int star = (int)tables.Table(hero ? "Hero" : "pet")[config.ToString()]["star"];
            if (hero)
            {
                user.Heroes.RemoveAll(h => h.configID == config);
                user.Heroes.Add(new HeroData { id = user.Heroes.Count + 1, configID = config, level = 1, star = star, unlocked = true,
                    equip0 = -1, equip1 = -1, equip2 = -1, equip3 = -1 });
            }
            else
            {
                user.Pets.RemoveAll(p => p.configId == config);
                user.Pets.Add(new PetData { configId = config, level = 1, star = star, unlocked = true });
            }
        }

        // The item given to the record as UserDataExt.processSpecialItems counts it: gold, diamonds, energy, stamina
        // (hp), exp (the level raised as ExpManager counts it from the accountLevel table); a hero or pet (items
        // 15000-15499, 16500-16999) unlocked, or its fragments (as many as its star gives, GetFragmentByStar) when it
        // is already; a timed item (13000-13999) for that many days more (its count, and the answer's quantity, is its
        // end: ItemTime); any other item counted in the bag.
        private BagItem Give(UserData user, BagItem item)
        {
            int id = item.id;
            bool hero = id >= 15000 && id < 15500;
            if (id == 10000)
            {
                user.gold += item.quantity;
            }
            else if (id == 10001)
            {
                user.diamond += item.quantity;
            }
            else if (id == 10005)
            {
                user.energy += item.quantity;
            }
            else if (id == 10008)
            {
                user.hp += item.quantity;
            }
            else if (id == 10007)
            {
                user.exp += item.quantity;
                JsonObject levels = tables.Table("accountLevel");
                while (levels.ContainsKey(user.level.ToString())
                    && user.exp >= levels.Where(l => int.Parse(l.Key) <= user.level).Sum(l => (int)l.Value))
                {
                    user.level++;
                }
            }
            else if (hero || id >= 16500 && id < 17000)
            {
                int config = (int)tables.Table("item")[id.ToString()]["detail"];
                JsonNode spec = tables.Table(hero ? "Hero" : "pet")[config.ToString()];
                int star = (int)spec["star"];
                if (hero ? user.Heroes.Any(h => h.configID == config && h.unlocked)
                    : user.Pets.Any(p => p.configId == config && p.unlocked))
                {
                    Item(user, (int)spec["fragment"]).count += star == 1 ? 7 : star == 2 ? 18 : 30;
                }
                else
                {
                    Unlock(user, hero, config);
                }
            }
            else if (id >= 13000 && id < 14000)
            {
                ItemData timed = Item(user, id);
                item.quantity = timed.count = Math.Max(timed.count, ItemTime()) + item.quantity * 24 * 3600;
            }
            else
            {
                Item(user, id).count += item.quantity;
            }
            return item;
        }

        // the player's item of that id, added at 0 when there is none
        private static ItemData Item(UserData user, int id)
        {
            ItemData item = user.Items.FirstOrDefault(i => i.itemId == id);
            if (item == null)
            {
                item = new ItemData { itemId = id };
                user.Items.Add(item);
            }
            return item;
        }

        // now, in seconds from UserDataExt.startTime (the time a timed item, a tail or an unlock ends)
        private static int ItemTime()
        {
            return (int)(DateTime.UtcNow - UserDataExt.startTime).TotalSeconds;
        }

        // how much the player has of a price's item: gold (10000), diamonds (10001) or an item
        private static int Owned(UserData user, int item)
        {
            return item == 10000 ? user.gold : item == 10001 ? user.diamond : user.GetItemNum(item);
        }

        // takes a price off; the answer lists it as a negative quantity, as the client takes it off
        private static BagItem Pay(UserData user, int item, int count)
        {
            if (item == 10000)
            {
                user.gold -= count;
            }
            else if (item == 10001)
            {
                user.diamond -= count;
            }
            else
            {
                user.Items.First(i => i.itemId == item).count -= count;
            }
            return new BagItem { id = item, quantity = -count };
        }

        // a row of the loot table (by its id): the items it gives
        private List<BagItem> Loot(string id)
        {
            JsonNode row = tables.Table("loot")[id];
            return row["item"].AsArray()
                .Select((item, i) => new BagItem { id = (int)item, quantity = (int)row["quantity"][i] }).ToList();
        }

        // the answer to a refused request, its message shown by the client
        private static CommonResult Refuse(string message)
        {
            return new CommonResult { Success = false, Message = message };
        }

        // the player's resources after the request, as the client's processUpperbarItems takes them
        private static T Resources<T>(UserData user, T result) where T : ResourceResult
        {
            result.Gold = user.gold;
            result.Diamond = user.diamond;
            result.Energy = user.energy;
            result.Stamia = user.hp;
            return result;
        }

        // the answer to a reward: the price paid, if any, first, then the items given to the record (Give), an
        // equipment item (item type 9) as a new equipment of the player's (its Equips, as processSpecialItems takes
        // them); the resources after them
        private RewardResult Rewarded(UserData user, IEnumerable<BagItem> items, BagItem paid = null, RewardResult result = null)
        {
            result = result ?? new RewardResult { Message = string.Empty };
            result.Success = true;
            result.Equips = new List<EquipData>();
            result.Rewards = new List<BagItem>();
            foreach (BagItem item in items)
            {
                JsonNode config = tables.Table("item")[item.id.ToString()];
                for (int i = 0; config != null && (int)config["type"] == 9 && i < item.quantity; i++)
                {
                    EquipData equip = new EquipData { id = user.Equips.Select(e => e.id).DefaultIfEmpty(0).Max() + 1, equip = (ushort)(int)config["detail"] };
                    user.Equips.Add(equip);
                    result.Equips.Add(equip);
                }
                if (config == null || (int)config["type"] != 9)
                {
                    result.Rewards.Add(Give(user, item));
                }
            }
            if (paid != null)
            {
                result.Rewards.Insert(0, paid);
            }
            return Resources(user, result);
        }

        // the sign-in of this period of the dailySign table (SignMenu, RMDEMO_Manager.IsNeedSignIn): one '0' (not
        // signed) or '1' for each day of the period, each extraReward box and the refill; a new period starts over
        private string SignData(UserData user)
        {
            int length = tables.Table("dailySign")["loginReward"].AsArray().Count
                + tables.Table("dailySign")["extraReward"].AsArray().Count + 1;
            DateTime period;
            if (!signPeriods.TryGetValue(user.id, out period) || period != SignPeriodStart() || user.signDataNew == null)
            {
                signPeriods[user.id] = SignPeriodStart();
                user.signDataNew = new string('0', length);
            }
            return user.signDataNew;
        }

        // what the friends list and the pushes show of a player
        private FriendData FriendDataOf(Player player)
        {
            UserData user = player.Data;
            HeroData hero = user.Heroes.FirstOrDefault(h => h.configID == user.currentHeroCfg);
            return new FriendData
            {
                id = user.id,
                name = user.name,
                level = user.level,
                hero = hero,
                pet = user.Pets.FirstOrDefault(p => p.configId == user.currentPetCfg),
                otherHeroes = user.Heroes.Where(h => h != hero)
                    .Select(h => new FriendHeroPetInfo { configID = h.configID, level = h.level }).ToList(),
                otherPets = user.Pets.Where(p => p.configId != user.currentPetCfg)
                    .Select(p => new FriendHeroPetInfo { configID = p.configId, level = p.level }).ToList(),
                equips = user.Equips.Where(e => hero != null && e.hero == hero.configID).ToList(),
                battleProps = new List<int> { user.prop0, user.prop1, user.prop2, user.prop3, user.prop4, user.prop5, user.prop6 },
                pvpRecords = user.PvPRecords,
                pvpPoint = user.pvpPoint,
                pvpRank = user.pvpRank,
                pvpGoldTotal = user.pvpGoldTotal,
                pvpDiamondTotal = user.pvpDiamondTotal,
                isOnline = player.Connection != null,
            };
        }

        // what a ranking list shows of a player
        private PVPGroupPlayerInfo GroupPlayerInfoOf(Player player)
        {
            FriendData data = FriendDataOf(player);
            return new PVPGroupPlayerInfo
            {
                id = data.id,
                name = data.name,
                level = data.level,
                heroCfg = data.hero.configID,
                heroLv = data.hero.level,
                petCfg = data.pet != null ? data.pet.configId : 0,
                petLv = data.pet != null ? data.pet.level : 0,
                petStar = data.pet != null ? data.pet.star : 0,
                equips = data.equips,
                pvpRecords = data.pvpRecords,
                unlockedHeros = player.Data.Heroes.Where(h => h.unlocked)
                    .SelectMany(h => new[] { h.configID, h.level }).ToList(),
                unlockedPets = player.Data.Pets.Where(p => p.unlocked)
                    .SelectMany(p => new[] { p.configId, p.level }).ToList(),
                pvpPoint = data.pvpPoint,
                pvpRank = data.pvpRank,
                pvpGoldTotal = (int)data.pvpGoldTotal,
                pvpDiamondTotal = (int)data.pvpDiamondTotal,
            };
        }
    }
}
