/*
 * Holds a player's record as plain settable properties grouped by topic: currencies and counters,
 * owned heroes, pets, props, equips and items, PVE and PVP progress, tasks, guides, sign-in and
 * lottery state, friends and mail. Nothing here checks or fills the values, and the lists stay
 * null until they are assigned. Only three members compute anything. UserID reads and writes id.
 * CurrentHero and CurrentPet search the owned lists for the entry whose config id equals the
 * selected one.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalbeTia.Models
{
    /// <summary>
    /// The player's record as api/userdata sends it (JSON, members matched by name), kept in Instance after login.
    /// The helpers that read and change it are the UserDataExt extensions (UserData.cs).
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// A single static slot shared by every reader: assigning a new record replaces what all of
        /// them see, and it stays null until something sets it.
        /// </summary>
        public static UserData Instance { get; set; }

        public uint id { get; set; }
        // the same value as id, under the name some callers use
        public uint UserID
        {
            // Reading goes straight to id, so after id = 7 UserID is 7; writing UserID changes id
            // the same way.
            get { return id; }
            set { id = value; }
        }
        public string name { get; set; }
        public bool isRename { get; set; }
        public int registerTime { get; set; }
        public int level { get; set; }
        public int exp { get; set; }

        // upper bar
        public int gold { get; set; }
        public int diamond { get; set; }
        public int energy { get; set; }
        public int hp { get; set; }
        public int maxHp { get; set; }
        public int lastHpRestore { get; set; }
        public int dust { get; set; }
        public int costRMB { get; set; }

        // daily counters
        public int dailyHp { get; set; }
        public bool dailyHp1 { get; set; }
        public bool dailyHp2 { get; set; }
        public bool dailyHp3 { get; set; }
        public short friendHp { get; set; }
        public int dailyTaskNum { get; set; }
        public int diamondLotteryCount { get; set; }

        // heroes, pets, props, equips, items
        public ushort currentHeroCfg { get; set; }
        public ushort currentPetCfg { get; set; }
        public int tail { get; set; }
        public int prop0 { get; set; }
        public int prop1 { get; set; }
        public int prop2 { get; set; }
        public int prop3 { get; set; }
        public int prop4 { get; set; }
        public int prop5 { get; set; }
        public int prop6 { get; set; }
        public List<HeroData> Heroes { get; set; }
        public List<PetData> Pets { get; set; }
        public List<PropData> Props { get; set; }
        public List<EquipData> Equips { get; set; }
        public List<ItemData> Items { get; set; }

        public HeroData CurrentHero
        {
            // Searched again on each read, with no caching. It is null when no hero's configID
            // equals currentHeroCfg, throws InvalidOperationException when two heroes share it,
            // and throws ArgumentNullException while Heroes is null.
            get { return Heroes.SingleOrDefault(h => h.configID == currentHeroCfg); }
        }

        public PetData CurrentPet
        {
            // The same lookup over Pets, matching configId (not configID) against currentPetCfg:
            // null when no pet matches, and an exception on duplicates or a null Pets list.
            get { return Pets.SingleOrDefault(p => p.configId == currentPetCfg); }
        }

        // PVE
        public int bestLevel { get; set; }
        public int starBestLevel { get; set; }
        public int unlockedScene { get; set; }
        public List<LevelData> Levels { get; set; }
        public List<LevelFarm> LevelFarmData { get; set; }
        public List<int> OpenedTreasureBoxes { get; set; }
        public MistInfo MistInfo { get; set; }
        public int mistGamePlayed { get; set; }
        public bool mistGoldPlayed { get; set; }

        // PVP
        public int pvpPoint { get; set; }
        public byte pvpRank { get; set; }
        public uint pvpGoldTotal { get; set; }
        public uint pvpDiamondTotal { get; set; }
        public int bountyScore { get; set; }
        public int rankPlayed { get; set; }
        public int goldPlayed { get; set; }
        public int brawlPlayed { get; set; }
        public List<PvPRecord> PvPRecords { get; set; }

        // tasks: TaskStatuses as the server sends them, split by UserDataExt.initTaskStatus
        public List<TaskStatus> TaskStatuses { get; set; }
        public List<DailyTaskStatus> DailyTaskStatuses { get; set; }
        public List<DailyTaskStatus> GrowthTaskStatuses { get; set; }
        public List<DailyTaskStatus> ActiveTaskStatuses { get; set; }
        public int growthTask { get; set; }
        public RankTaskStatus rankTask { get; set; }

        // guides
        public List<int> finishedGuides { get; set; }
        public List<int> unfinishedGuides { get; set; }

        // sign-in, lottery
        public CheckInData checkInData { get; set; }
        public string signDataNew { get; set; }
        public WeekCheckData weekCheckData { get; set; }
        public LotteryBoxData lotteryBoxData { get; set; }

        // filled from the TCP server after login
        public UserFriendList friendList { get; set; }
        public List<MailListData> mailList { get; set; }
    }
}
