using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
    // The box shop (BoxShopMenu: LotteryBoxLogic, TreasureGetLogic, SelectStoneMenuLogic) and the gifts of the first
    // charge (FirstBuyMenu) and of the first day (First24hourMenu). A draw takes a row of the lottery table by its
    // weight and gives the item of that name in the item table, from the row's minimum to its limit. A reward list
    // starts with the price paid (a negative quantity, which the client takes off before it shows the rest); the
    // lottery's starts with an empty place instead (id -1: processSpecialItems passes it, LotteryBoxLogic drops it).
    public partial class Server
    {
        // the lottery's prices (LotteryBoxConfig; no table holds them); the diamond box is free once a day
        private const int BoxGoldCost = 200;
        private const int BoxDiamondCost = 30;
        private const double BoxDiscount = 0.9;
        private const int BoxContinuousTimes = 10;
        private const int BoxFragCost = 10;
        private const int BoxFreeInterval = 24 * 3600;
        // the treasure (TreasureGetLogic.OnceNum, TenthNum) and the key that opens it once for free
        private const int TreasureOnce = 50;
        private const int TreasureTenth = 450;
        private const int TreasureKey = 10033;
        // the first charge gives the pet 灵猴; the first day's gift costs diamonds, needs 24 yuan paid (costRMB in
        // fen) and gives a loot
        private const int FirstChargePet = 16510;
        private const int First24Price = 240;
        private const int First24Paid = 2400;
        private const string First24Loot = "1003";

        private readonly Random boxRandom = new Random();

        private void AddBoxHandlers()
        {
            api["api/lottery"] = Lottery;
            api["api/lotterytreasure"] = LotteryTreasure;
            api["api/getfirstchargeframgent"] = FirstChargeFragment;
            Handler activeTask = api["api/activetask"];
            api["api/activetask"] = call => call.Args.Count == 0 ? First24Gift(call) : activeTask(call);
        }

        // getLotteryBoxAll (no parameters): the prices, the JSON LotteryBoxConfig reads; GetLotteryBox (BoxType 0 gold,
        // 1 diamond; IsContinuous): one draw, free or paid, or ContinuousTimes draws at a discount, each tenth diamond
        // draw from lottery group 1, the others from group 0 (Message: the box's next free time); GetFragBox (ItemID)
        private object Lottery(Call call)
        {
            UserData user = call.Player.Data;
            int itemId, boxType;
            bool continuous;
            if (call.Args.Count == 0)
            {
                Dictionary<string, object> config = new Dictionary<string, object>
                {
                    { "GoldCost", BoxGoldCost }, { "GoldDiscount", BoxDiscount }, { "DiamondCost", BoxDiamondCost },
                    { "DiamondDiscount", BoxDiscount }, { "FragCost", BoxFragCost }, { "ContinuousTimes", BoxContinuousTimes },
                };
                return new CommonResult { Success = true, Message = JsonSerializer.Serialize(config, Json) };
            }
            if (int.TryParse(call.Args["ItemID"], out itemId))
            {
                return StoneBox(user, itemId);
            }
            if (!int.TryParse(call.Args["BoxType"], out boxType) || boxType < 0 || boxType > 1
                || !bool.TryParse(call.Args["IsContinuous"], out continuous))
            {
                return null;
            }
            bool gold = boxType == 0;
            LotteryBoxData box = user.lotteryBoxData;
            int now = Now();
            bool free = !continuous && (gold ? box.gbLastTimes > 0 && box.gbNextTime <= now : box.dbNextTime <= now);
            int cost = gold ? BoxGoldCost : BoxDiamondCost;
            int price = free ? 0 : continuous ? (int)Math.Round(cost * BoxContinuousTimes * BoxDiscount) : cost;
            if ((gold ? user.gold : user.diamond) < price)
            {
                return new LotteryRewardResult { Success = false, Message = gold ? "胜利币不足" : "钻石不足" };
            }
            BoxPay(user, gold ? 10000 : 10001, price);
            List<BagItem> rewards = new List<BagItem> { new BagItem { id = -1 } };
            for (int i = 0; i < (continuous ? BoxContinuousTimes : 1); i++)
            {
                rewards.Add(BoxGive(user, BoxDraw(!gold && ++user.diamondLotteryCount % 10 == 0 ? 1 : 0)));
            }
            if (free && gold)
            {
                box.gbLastTimes--;
                box.gbNextTime = now + BoxFreeInterval;
            }
            else if (free)
            {
                box.dbNextTime = now + BoxFreeInterval;
            }
            LotteryRewardResult result = BoxResult(new LotteryRewardResult(), user, rewards);
            result.DiamondLotteryCount = user.diamondLotteryCount;
            result.Message = (gold ? box.gbNextTime : box.dbNextTime).ToString();
            return result;
        }

        // GetFragBox (ItemID): FragCost fragments of a hero or pet for a draw of lottery group 2
        private object StoneBox(UserData user, int itemId)
        {
            ItemData fragments = user.Items.FirstOrDefault(i => i.itemId == itemId);
            if (fragments == null || fragments.count < BoxFragCost)
            {
                return new RewardResult { Success = false, Message = "斗魂不足" };
            }
            fragments.count -= BoxFragCost;
            return BoxResult(new RewardResult(), user, new List<BagItem> { BoxGive(user, BoxDraw(2)) });
        }

        // GetTreasureBox (IsContinuous): one draw of every lottery group for a key or TreasureOnce diamonds, or ten
        // for TreasureTenth diamonds
        private object LotteryTreasure(Call call)
        {
            UserData user = call.Player.Data;
            bool continuous;
            if (!bool.TryParse(call.Args["IsContinuous"], out continuous))
            {
                return null;
            }
            ItemData key = user.Items.FirstOrDefault(i => i.itemId == TreasureKey && i.count > 0);
            int price = continuous ? TreasureTenth : TreasureOnce;
            if ((continuous || key == null) && user.diamond < price)
            {
                return new RewardResult { Success = false, Message = "钻石不足" };
            }
            List<BagItem> rewards = new List<BagItem>();
            if (!continuous && key != null)
            {
                key.count--;
                rewards.Add(new BagItem { id = TreasureKey, quantity = -1 });
            }
            else
            {
                rewards.Add(BoxPay(user, 10001, price));
            }
            for (int i = 0; i < (continuous ? BoxContinuousTimes : 1); i++)
            {
                rewards.Add(BoxGive(user, BoxDraw(-1)));
            }
            return BoxResult(new RewardResult(), user, rewards);
        }

        // getFirstChargeFragment (userid): once the player has paid, the first charge's pet
        private object FirstChargeFragment(Call call)
        {
            UserData user = call.Player.Data;
            if (user.costRMB == 0)
            {
                return new RewardResult { Success = false, Message = "首次充值后才能领取" };
            }
            int pet = (int)tables.Table("item")[FirstChargePet.ToString()]["detail"];
            if (user.Pets.Any(p => p.configId == pet && p.unlocked))
            {
                return new RewardResult { Success = false, Message = "已经领取过了" };
            }
            BagItem gift = BoxGive(user, new BagItem { id = FirstChargePet, quantity = 1 });
            return BoxResult(new RewardResult(), user, new List<BagItem> { gift });
        }

        // Request24hourActive (no parameters): the first day's gift (the record's task of type First24Reward, val its
        // start), bought with diamonds by a player who has paid 24 yuan
        private object First24Gift(Call call)
        {
            UserData user = call.Player.Data;
            TaskStatus task = user.TaskStatuses.FirstOrDefault(t => t.type == (int)ActiveType.First24Reward);
            if (task == null || task.rewardGot || Now() > task.val + 24 * 3600)
            {
                return new RewardResult { Success = false, Message = "活动已结束" };
            }
            if (user.costRMB < First24Paid)
            {
                return new RewardResult { Success = false, Message = "累计充值24元才能购买该礼包哦" };
            }
            if (user.diamond < First24Price)
            {
                return new RewardResult { Success = false, Message = "钻石不足" };
            }
            List<BagItem> rewards = new List<BagItem> { BoxPay(user, 10001, First24Price) };
            JsonNode loot = tables.Table("loot")[First24Loot];
            for (int i = 0; i < loot["item"].AsArray().Count; i++)
            {
                rewards.Add(BoxGive(user, new BagItem { id = (int)loot["item"][i], quantity = (int)loot["quantity"][i] }));
            }
            task.rewardGot = true;
            return BoxResult(new RewardResult(), user, rewards);
        }

        // a draw from the lottery rows of that group (-1: every row)
        private BagItem BoxDraw(int group)
        {
            List<JsonNode> rows = tables.Table("lottery").Select(r => r.Value)
                .Where(r => group < 0 || (int)r["lotteryGroup"] == group).ToList();
            int pick = boxRandom.Next(rows.Sum(r => (int)r["weight"]));
            JsonNode row = rows.First(r => (pick -= (int)r["weight"]) < 0);
            string id = tables.Table("item").First(i => (string)i.Value["name"] == (string)row["name"]).Key;
            return new BagItem { id = int.Parse(id), quantity = boxRandom.Next((int)row["minimum"], (int)row["limit"] + 1) };
        }

        // the price in gold (10000) or diamonds (10001), taken off
        private static BagItem BoxPay(UserData user, int currency, int price)
        {
            if (currency == 10000)
            {
                user.gold -= price;
            }
            else
            {
                user.diamond -= price;
            }
            return new BagItem { id = currency, quantity = -price };
        }

        // The item given to the record as the client's processSpecialItems counts it: gold and diamonds (item types
        // 1, 2) to the upper bar; a hero or pet (item types 33, 35) unlocked, or its fragments (7, 18 or 30 by its
        // star) when it is unlocked already; anything else to the bag.
        private BagItem BoxGive(UserData user, BagItem item)
        {
            JsonNode config = tables.Table("item")[item.id.ToString()];
            int type = (int)config["type"];
            int detail = (int)config["detail"];
            HeroData hero = user.Heroes.FirstOrDefault(h => h.configID == detail);
            PetData pet = user.Pets.FirstOrDefault(p => p.configId == detail);
            if (type == 1 || type == 2)
            {
                user.gold += type == 1 ? item.quantity : 0;
                user.diamond += type == 2 ? item.quantity : 0;
                return item;
            }
            if ((type == 33 && (hero == null || !hero.unlocked)) || (type == 35 && (pet == null || !pet.unlocked)))
            {
                JsonNode spec = tables.Table(type == 33 ? "Hero" : "pet")[detail.ToString()];
                if (type == 33)
                {
                    user.Heroes.Remove(hero);
                    user.Heroes.Add(new HeroData { id = user.Heroes.Count + 1, configID = detail, level = 1, star = (int)spec["star"],
                        unlocked = true, equip0 = -1, equip1 = -1, equip2 = -1, equip3 = -1 });
                }
                else
                {
                    user.Pets.Remove(pet);
                    user.Pets.Add(new PetData { configId = detail, level = 1, star = (int)spec["star"], unlocked = true });
                }
                return item;
            }
            BagItem given = item;
            if (type == 33 || type == 35)
            {
                int star = type == 33 ? hero.star : pet.star;
                JsonNode spec = tables.Table(type == 33 ? "Hero" : "pet")[detail.ToString()];
                given = new BagItem { id = (int)spec["fragment"], quantity = star == 1 ? 7 : star == 2 ? 18 : 30 };
            }
            ItemData bag = user.Items.FirstOrDefault(i => i.itemId == given.id);
            if (bag == null)
            {
                user.Items.Add(new ItemData { itemId = given.id, count = given.quantity });
            }
            else
            {
                bag.count += given.quantity;
            }
            return item;
        }

        // the reward answer: the player's resources after it and the rewards
        private static T BoxResult<T>(T result, UserData user, List<BagItem> rewards) where T : RewardResult
        {
            result.Success = true;
            result.Message = string.Empty;
            result.Gold = user.gold;
            result.Diamond = user.diamond;
            result.Energy = user.energy;
            result.Stamia = user.hp;
            result.Rewards = rewards;
            result.Equips = new List<EquipData>();
            return result;
        }
    }
}
