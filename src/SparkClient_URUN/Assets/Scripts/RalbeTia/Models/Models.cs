using System.Collections.Generic;

namespace RalbeTia.Models
{
    // The parts of the player's record (UserData) and the small data the menus and battles build from them.
    // Members are properties: RestSharp's JsonDeserializer fills properties by name.

    public class HeroData
    {
        public int id { get; set; }
        public int configID { get; set; }
        public int level { get; set; }
        public int star { get; set; }
        public bool unlocked { get; set; }
        // temporary unlock: expire is the end, in seconds from UserDataExt.startTime
        public bool expireUnlocked { get; set; }
        public int expire { get; set; }
        // worn equips (EquipData.id), -1 = none
        public int equip0 { get; set; }
        public int equip1 { get; set; }
        public int equip2 { get; set; }
        public int equip3 { get; set; }

        public int[] getEquipIds()
        {
            return new int[] { equip0, equip1, equip2, equip3 };
        }
    }

    public class PetData
    {
        public int configId { get; set; }
        public int level { get; set; }
        public int star { get; set; }
        public bool unlocked { get; set; }
        public bool expireUnlocked { get; set; }
        public int expire { get; set; }
    }

    public class PropData
    {
        public int id { get; set; }
        public int propCfg { get; set; }
        public bool unlocked { get; set; }
        public bool expireUnlocked { get; set; }
        public int expire { get; set; }
    }

    public class EquipData
    {
        public int id { get; set; }
        public ushort equip { get; set; }
        public byte enchant { get; set; }
        public uint exp { get; set; }
        public byte evoCount { get; set; }
        public ushort attr1 { get; set; }
        public byte enchantAttr1 { get; set; }
        public ushort attr2 { get; set; }
        public byte enchantAttr2 { get; set; }
        // configID of the hero wearing it, 0 = none
        public uint hero { get; set; }
        public bool locked { get; set; }
    }

    public class ItemData
    {
        // the item types of ItemConfig.ItemType that the item tips tell apart
        public enum Type
        {
            Equip = (int)RalbeTia.GameConfig.ItemConfig.ItemType.Equit,
            HeroItem = (int)RalbeTia.GameConfig.ItemConfig.ItemType.SoulHero,
            PetItem = (int)RalbeTia.GameConfig.ItemConfig.ItemType.SoulPet
        }

        public int itemId { get; set; }
        public int count { get; set; }
    }

    // one reward or cost entry of a server result
    public class BagItem
    {
        public int id { get; set; }
        public int quantity { get; set; }
    }

    public class LevelData
    {
        public int level { get; set; }
        public bool task0 { get; set; }
        public bool task1 { get; set; }
        public bool task2 { get; set; }
        public int easyStar { get; set; }
    }

    // farm (sweep) counts of one level: count/reset normal, count2/reset2 hard
    public class LevelFarm
    {
        public ushort level { get; set; }
        public int count { get; set; }
        public int count2 { get; set; }
        public int reset { get; set; }
        public int reset2 { get; set; }
    }

    public class LevelConditionStatus
    {
        public int Type { get; set; }
        public int Status { get; set; }
    }

    public class PvPRecord
    {
        public int heroCfg { get; set; }
        public int rank { get; set; }
        public int rankWin { get; set; }
        public int MonthlyRank { get; set; }
        public int MonthlyRankWin { get; set; }
        public int gold { get; set; }
        public int goldWin { get; set; }
        public int brawl { get; set; }
        public int brawlWin { get; set; }
        public int black { get; set; }
    }

    // a task as the server sends it in UserData.TaskStatuses: type 0 daily, 1 growth, 2..4 active
    public class TaskStatus
    {
        public uint id { get; set; }
        public uint task { get; set; }
        public int val { get; set; }
        public bool rewardGot { get; set; }
        public int type { get; set; }
    }

    // the progress value a task tracker (DailyTaskBase.status) counts
    public class TaskStatusBase
    {
        public int val { get; set; }
    }

    public class DailyTaskStatus : TaskStatusBase
    {
        public int id { get; set; }
        public int task { get; set; }
        public bool rewardGot { get; set; }
        public int type { get; set; }
    }

    // season (black-cat) task: UserData.rankTask and api/ranktask
    public class RankTaskStatus : TaskStatusBase
    {
        public int order { get; set; }
    }

    // api/mistgame (openMist, enterMist), kept in UserData.MistInfo
    public class MistInfo : CommonResult
    {
        public int stage { get; set; }
        public int level { get; set; }
        // pairs of task values
        public List<int> tasks { get; set; }
        public int hp { get; set; }
    }

    public class CheckInData
    {
        public short checkin { get; set; }
        public byte ver { get; set; }
        public long last { get; set; }
        // the days of the first week already signed, as digits
        public int weekDaysStr { get; set; }
    }

    public class WeekCheckData
    {
        // one bit per day
        public byte weekCheckStr { get; set; }
    }

    public class LotteryBoxData
    {
        public int gbLastTimes { get; set; }
        public int gbNextTime { get; set; }
        public int dbNextTime { get; set; }
    }
}
