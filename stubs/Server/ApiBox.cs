// Stand-in for the REST API of the box shop (BoxShopMenu: LotteryBoxLogic, TreasureGetLogic, SelectStoneMenuLogic) and
// the gifts of the first charge (FirstBuyMenu) and of the first day (First24hourMenu). A draw takes a row of the
// lottery table by its weight and gives the item of that name in the item table, from the row's minimum to its limit. A
// reward list starts with the price paid (a negative quantity, which the client takes off before it shows the rest);
// the lottery's starts with an empty place instead (id -1: processSpecialItems passes it, LotteryBoxLogic drops it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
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
            bool gold = boxType == (int)RalbeTia.GameConfig.LotteryBOX.GOLDBOX;
            LotteryBoxData box = user.lotteryBoxData;
            int now = Now();
            bool free = !continuous && (gold ? box.gbLastTimes > 0 && box.gbNextTime <= now : box.dbNextTime <= now);
            int cost = gold ? BoxGoldCost : BoxDiamondCost;
            int price = free ? 0 : continuous ? (int)Math.Round(cost * BoxContinuousTimes * BoxDiscount) : cost;
            if (Owned(user, gold ? 10000 : 10001) < price)
            {
                return Refuse(gold ? "胜利币不足" : "钻石不足");
            }
            Pay(user, gold ? 10000 : 10001, price);
            List<BagItem> draws = new List<BagItem>();
            for (int i = 0; i < (continuous ? BoxContinuousTimes : 1); i++)
            {
                draws.Add(BoxDraw(!gold && ++user.diamondLotteryCount % 10 == 0 ? 1 : 0));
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
            return Rewarded(user, draws, new BagItem { id = -1 }, new LotteryRewardResult
            {
                DiamondLotteryCount = user.diamondLotteryCount,
                Message = (gold ? box.gbNextTime : box.dbNextTime).ToString(),
            });
        }

        // GetFragBox (ItemID): FragCost fragments of a hero or pet for a draw of lottery group 2
        private object StoneBox(UserData user, int itemId)
        {
            if (Owned(user, itemId) < BoxFragCost)
            {
                return Refuse("斗魂不足");
            }
            Pay(user, itemId, BoxFragCost);
            return Rewarded(user, new[] { BoxDraw(2) });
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
            bool key = !continuous && Owned(user, TreasureKey) > 0;
            int price = continuous ? TreasureTenth : TreasureOnce;
            if (!key && user.diamond < price)
            {
                return Refuse("钻石不足");
            }
            return Rewarded(user, Enumerable.Range(0, continuous ? BoxContinuousTimes : 1).Select(i => BoxDraw(-1)),
                key ? Pay(user, TreasureKey, 1) : Pay(user, 10001, price));
        }

        // getFirstChargeFragment (userid): once the player has paid, the first charge's pet
        private object FirstChargeFragment(Call call)
        {
            UserData user = call.Player.Data;
            if (user.costRMB == 0)
            {
                return Refuse("首次充值后才能领取");
            }
            int pet = (int)tables.Table("item")[FirstChargePet.ToString()]["detail"];
            if (user.Pets.Any(p => p.configId == pet && p.unlocked))
            {
                return Refuse("已经领取过了");
            }
            return Rewarded(user, new[] { new BagItem { id = FirstChargePet, quantity = 1 } });
        }

        // Request24hourActive (no parameters): the first day's gift (the record's task of type First24Reward, val its
        // start), bought with diamonds by a player who has paid 24 yuan
        private object First24Gift(Call call)
        {
            UserData user = call.Player.Data;
            TaskStatus task = user.TaskStatuses.FirstOrDefault(t => t.type == (int)ActiveType.First24Reward);
            if (task == null || task.rewardGot || Now() > task.val + 24 * 3600)
            {
                return Refuse("活动已结束");
            }
            if (user.costRMB < First24Paid)
            {
                return Refuse("累计充值24元才能购买该礼包哦");
            }
            if (user.diamond < First24Price)
            {
                return Refuse("钻石不足");
            }
            task.rewardGot = true;
            return Rewarded(user, Loot(First24Loot), Pay(user, 10001, First24Price));
        }

        // a draw from the lottery rows of that group (-1: every row)
        private BagItem BoxDraw(int group)
        {
            List<JsonNode> rows = tables.Table("lottery").Select(r => r.Value)
                .Where(r => group < 0 || (int)r["lotteryGroup"] == group).ToList();
            int pick = random.Next(rows.Sum(r => (int)r["weight"]));
            JsonNode row = rows.First(r => (pick -= (int)r["weight"]) < 0);
            string id = tables.Table("item").First(i => (string)i.Value["name"] == (string)row["name"]).Key;
            return new BagItem { id = int.Parse(id), quantity = random.Next((int)row["minimum"], (int)row["limit"] + 1) };
        }
    }
}
