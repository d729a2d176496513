/*
 * Defines the shapes of friend lists, mails and ranking groups, all filled by property name from
 * server JSON. A UserFriendList holds FriendRelation entries, and each entry wraps the friend's
 * FriendData profile with hero, pet, equips and PvP records. MailListData is one mail with its
 * attached items. PVPGroupInfo lists the members of one ranking group.
 */
using System.Collections.Generic;

namespace RalbeTia.Models
{
    // Friends, mails and the ranking lists: what the TCP social server and api/pvprankgroup send.

    public class UserFriendList
    {
        public List<FriendRelation> list { get; set; }
    }

    public class FriendRelation
    {
        public uint friend { get; set; }
        // 1 = friend; 0, 2, 3, 5 = the request states the menus tell apart
        public byte relation { get; set; }
        public int time { get; set; }
        public int last_send { get; set; }
        public int last_mist { get; set; }
        public FriendData data { get; set; }
    }

    public class FriendData
    {
        public uint id { get; set; }
        public string name { get; set; }
        public int level { get; set; }
        public int charm { get; set; }
        /// <summary>
        /// hero and pet are the friend's current pair. otherHeroes and otherPets carry only
        /// configID and level.
        /// </summary>
        public HeroData hero { get; set; }
        public PetData pet { get; set; }
        public List<FriendHeroPetInfo> otherHeroes { get; set; }
        public List<FriendHeroPetInfo> otherPets { get; set; }
        public List<EquipData> equips { get; set; }
        public List<int> battleProps { get; set; }
        public List<PvPRecord> pvpRecords { get; set; }
        public int pvpPoint { get; set; }
        public byte pvpRank { get; set; }
        /// <summary>
        /// These totals are uint here but int in PVPGroupPlayerInfo, so the same figure has a
        /// different type depending on which shape carries it.
        /// </summary>
        public uint pvpGoldTotal { get; set; }
        public uint pvpDiamondTotal { get; set; }
        public bool isOnline { get; set; }
    }

    public class FriendHeroPetInfo
    {
        public int configID { get; set; }
        public int level { get; set; }
    }

    // api/friend (getFriendList, no caller)
    public class FriendInfo
    {
    }

    public class MailListData
    {
        public uint id { get; set; }
        public byte type { get; set; }
        // below 10000: a system mail
        public uint sender { get; set; }
        public string name { get; set; }
        public int time { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        // pairs of item id, count
        public List<int> items { get; set; }
    }

    // MailListData.type
    public enum MailType
    {
        /// <summary>
        /// This is the namespace-level MailType. The enum nested in MailData has the same name, so
        /// it must be written as MailData.MailType.
        /// </summary>
        System = 0,
    }

    public class MailData
    {
        // MailListData.type of a friend's mail (10 and 11 both carry hp)
        public enum MailType
        {
            /// <summary>
            /// Casting 11 to this enum gives an unnamed value, not Hp, so a comparison with Hp
            /// alone does not match type 11.
            /// </summary>
            Hp = 10,
            Box = 12,
        }
    }

    // one player of a ranking group (api/pvprankgroup)
    public class PVPGroupPlayerInfo
    {
        public uint id { get; set; }
        public string name { get; set; }
        public int level { get; set; }
        public int charm { get; set; }
        public int heroCfg { get; set; }
        public int heroLv { get; set; }
        public int petCfg { get; set; }
        public int petLv { get; set; }
        public int petStar { get; set; }
        public List<EquipData> equips { get; set; }
        public List<PvPRecord> pvpRecords { get; set; }
        // pairs of configID, level
        public List<int> unlockedHeros { get; set; }
        public List<int> unlockedPets { get; set; }
        public int pvpPoint { get; set; }
        public byte pvpRank { get; set; }
        public int pvpGoldTotal { get; set; }
        public int pvpDiamondTotal { get; set; }
        public int pvpBlackManCoinTotal { get; set; }
    }

    public class PVPGroupInfo
    {
        public List<PVPGroupPlayerInfo> members { get; set; }
    }
}
