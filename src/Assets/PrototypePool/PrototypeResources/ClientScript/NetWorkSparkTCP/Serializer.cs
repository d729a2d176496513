using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf.Meta;
using RalbeTia.Models;

// The protobuf model of the TCP social server's messages (URTCPClient: Serialize(Stream, object),
// Deserialize(Stream, object, Type); the generic form is URExtensions.Deserialize<T>). The messages and the data models
// sent over TCP carry no protobuf attributes: this is the one place that numbers them, each type's members by name,
// 1..n in the order listed; both ends of the TCP link number the messages by this list.
public class Serializer
{
    // each type, then its members in field order
    private static readonly Dictionary<Type, string[]> Members = new Dictionary<Type, string[]>
    {
        { typeof(LoginPacket), new[] { "token" } },
        { typeof(LoginResultProto), new[] { "success" } },
        { typeof(AddFriendRequest), new[] { "Owner", "Friend" } },
        { typeof(AcceptFriendRequest), new[] { "friend" } },
        { typeof(RemoveFriendRequest), new[] { "friend", "owner" } },
        { typeof(FriendMessage), new[] { "extra", "message" } },
        { typeof(ChargeResult), new[] { "success", "charge", "message", "price" } },
        { typeof(CommonResult), new[] { "Success", "Message" } },
        { typeof(UserFriendList), new[] { "list" } },
        { typeof(FriendRelation), new[] { "friend", "relation", "time", "last_send", "last_mist", "data" } },
        { typeof(FriendData), new[] { "id", "name", "level", "charm", "hero", "pet", "otherHeroes", "otherPets", "equips",
            "battleProps", "pvpRecords", "pvpPoint", "pvpRank", "pvpGoldTotal", "pvpDiamondTotal", "isOnline" } },
        { typeof(FriendHeroPetInfo), new[] { "configID", "level" } },
        { typeof(HeroData), new[] { "id", "configID", "level", "star", "unlocked", "expireUnlocked", "expire",
            "equip0", "equip1", "equip2", "equip3" } },
        { typeof(PetData), new[] { "configId", "level", "star", "unlocked", "expireUnlocked", "expire" } },
        { typeof(EquipData), new[] { "id", "equip", "enchant", "exp", "evoCount", "attr1", "enchantAttr1", "attr2",
            "enchantAttr2", "hero", "locked" } },
        { typeof(PvPRecord), new[] { "heroCfg", "rank", "rankWin", "MonthlyRank", "MonthlyRankWin", "gold", "goldWin",
            "brawl", "brawlWin", "black" } },
        { typeof(MailListData), new[] { "id", "type", "sender", "name", "time", "title", "content", "items" } },
    };

    private static readonly RuntimeTypeModel model = Build();

    private static RuntimeTypeModel Build()
    {
        RuntimeTypeModel m = RuntimeTypeModel.Create();
        foreach (KeyValuePair<Type, string[]> type in Members)
        {
            m.Add(type.Key, false).Add(type.Value);
        }
        return m;
    }

    public void Serialize(Stream dest, object instance)
    {
        model.Serialize(dest, instance);
    }

    public object Deserialize(Stream source, object value, Type type)
    {
        return model.Deserialize(source, value, type);
    }
}
