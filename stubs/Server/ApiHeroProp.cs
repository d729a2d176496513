// Stand-in for the REST API of the hero menu (HeroMenuLogic: upgrade, evolve, to battle; buying a hero is api/heroShop,
// ApiShop.cs) and the prop menu (PropUnlockMenuLogic: to battle, unlocking for a time through BuyPropConfirmMenu). A
// price is an item and a count as the tables give them: item 10000 is gold, any other is taken from the player's items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        // fragments to evolve a hero or pet of each star (HeroConfigData, PetConfigData.GetEvoFragment; no table holds
        // them)
        private static readonly int[] EvoFragments = { 0, 20, 25, 30, 40 };
        // how long a bought prop stays unlocked (no table holds it)
        private const int PropUnlockDays = 7;

        private void AddHeroPropHandlers()
        {
            api["api/hero"] = Hero;
            api["api/prop/toBattle"] = PropToBattle;
            api["api/prop/tempUnlock"] = PropTempUnlock;
        }

        // upgradeHero (action=upgrade, heroId), evoHero (action=evo, heroId), heroToBattle (action=toBattle, heroId):
        // heroId is the hero's configID
        private object Hero(Call call)
        {
            UserData user = call.Player.Data;
            int heroId;
            int.TryParse(call.Args["heroId"], out heroId);
            HeroData hero = user.Heroes.FirstOrDefault(h => h.configID == heroId);
            switch (call.Args["action"])
            {
                case "upgrade":
                    return UpgradeHero(user, hero);
                case "evo":
                    return EvoHero(user, hero);
                case "toBattle":
                    if (hero == null || !(hero.unlocked || hero.expireUnlocked))
                    {
                        return Refuse("还未解锁");
                    }
                    user.currentHeroCfg = (ushort)heroId;
                    return new CommonResult { Success = true };
            }
            return null;
        }

        // one level up for the price of the next level's heroUpgrade row; refused as HeroMenuLogic.CanHeroEnchant
        // refuses (locked, top level, too little, above the player's level)
        private object UpgradeHero(UserData user, HeroData hero)
        {
            if (hero == null || !hero.unlocked)
            {
                return Refuse("还未解锁");
            }
            JsonObject levels = tables.Table("heroUpgrade")[hero.configID.ToString()].AsObject();
            if (hero.level >= levels.Count)
            {
                return Refuse("已升至顶级");
            }
            JsonNode row = levels[(hero.level + 1).ToString()];
            List<BagItem> cost = Price(row);
            if (cost.Any(c => Owned(user, c.id) < c.quantity))
            {
                return Refuse("资源不足");
            }
            if (user.level + 1 <= hero.level)
            {
                return Refuse("角色等级不能超过队伍等级哦");
            }
            List<BagItem> paid = cost.Select(c => Pay(user, c.id, c.quantity)).Where(c => c.id != 10000).ToList();
            hero.level++;
            return Resources(user, new HeroUpgradeResult { Success = true, currentLevel = hero.level, costItems = paid });
        }

        // one star up for the hero's fragments (costSoul: what was taken, a negative quantity)
        private object EvoHero(UserData user, HeroData hero)
        {
            if (hero == null || !hero.unlocked)
            {
                return Refuse("还未解锁");
            }
            JsonNode config = tables.Table("Hero")[hero.configID.ToString()];
            if (hero.star >= (int)config["limitStar"])
            {
                return Refuse("星级已满");
            }
            int fragment = (int)config["fragment"];
            if (Owned(user, fragment) < EvoFragments[hero.star])
            {
                return Refuse("碎片不足");
            }
            BagItem paid = Pay(user, fragment, EvoFragments[hero.star]);
            hero.star++;
            return Resources(user, new HeroEvoResult { Success = true, costSoul = paid });
        }

        // toBattleProp (propId: the PropData's id): the prop takes the battle slot of its kind (prop0 for 101x ...
        // prop6 for 107x) if it is unlocked, or unlocked for a time that has not run out
        private object PropToBattle(Call call)
        {
            UserData user = call.Player.Data;
            int propId;
            int.TryParse(call.Args["propId"], out propId);
            PropData prop = user.Props.FirstOrDefault(p => p.id == propId);
            if (prop == null || !(prop.unlocked || prop.expireUnlocked && prop.expire > ItemTime()))
            {
                return Refuse("道具还未解锁");
            }
            int[] ids = user.getPropIds();
            ids[prop.propCfg / 10 % 10 - 1] = prop.propCfg;
            user.setPropIds(ids);
            return new CommonResult { Success = true };
        }

        // unlockProp (propId: the prop's config id, type: which of its propUnlock prices is paid): a prop that is
        // bought (unlockType 1) is unlocked for PropUnlockDays more; Message is the new end, in seconds from
        // UserDataExt.startTime, as PropUnlockMenuLogic reads it
        private object PropTempUnlock(Call call)
        {
            UserData user = call.Player.Data;
            int propId, type;
            int.TryParse(call.Args["propId"], out propId);
            int.TryParse(call.Args["type"], out type);
            PropData prop = user.Props.FirstOrDefault(p => p.propCfg == propId);
            JsonNode row = tables.Table("propUnlock")[propId.ToString()];
            if (prop == null || row == null || (int)row["unlockType"] != 1 || type < 0 || type >= row["costType"].AsArray().Count)
            {
                return Refuse("这个道具不能购买");
            }
            int item = (int)row["costType"][type];
            int count = (int)row["costValue"][type];
            if (Owned(user, item) < count)
            {
                return Refuse(item == 10000 ? "金币不足" : "道具不足");
            }
            Pay(user, item, count);
            prop.expire = Math.Max(prop.expire, ItemTime()) + PropUnlockDays * 24 * 3600;
            prop.expireUnlocked = true;
            return Resources(user, new RewardResult { Success = true, Message = prop.expire.ToString() });
        }

        // the price of a heroUpgrade or petUpgrade row: its cost items, costValue of each
        private static List<BagItem> Price(JsonNode row)
        {
            return row["cost"].AsArray().Zip(row["costValue"].AsArray(),
                (id, value) => new BagItem { id = (int)id, quantity = (int)value }).ToList();
        }
    }
}
