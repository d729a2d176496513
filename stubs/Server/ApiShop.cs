using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
    // The shops of the REST API: prices, what diamonds, gold and shop coins buy, the tails worn. Money is not taken
    // here: the goods sold for money go through billing (center "sdk"), which answers unpaid.
    public partial class Server
    {
        // the goods sold for money (ShopMenuLogic, "Diamond<count>"): price in yuan
        private static readonly Dictionary<string, int> MoneyGoods = new Dictionary<string, int>
        {
            { "Diamond60", 6 },
            { "Diamond300", 30 },
            { "Diamond680", 68 },
        };

        // what diamonds buy in DiamondBuyCoinBar (its BUY_* values): price in diamonds, item and count
        private static readonly Dictionary<string, int[]> DiamondGoods = new Dictionary<string, int[]>
        {
            { "Gold", new[] { 50, 10000, 40000 } },
            { "Stamia", new[] { 20, 10008, 8 } },
            { "ticket", new[] { 10, 10030, 1 } },
        };

        private const int DailyHpTimes = 10;
        private readonly Random random = new Random();
        private static readonly DateTime ItemTimeStart = new DateTime(2015, 7, 1, 0, 0, 0, DateTimeKind.Utc);

        private void AddShopHandlers()
        {
            api["api/ShopQuery"] = ShopQuery;
            api["api/DiamondPurchase"] = DiamondPurchase;
            api["api/heroShop"] = HeroShop;
            api["api/ladderpurchase"] = call => CoinShop(call, "ladderStore", 10010, "徽章不足");
            api["api/bountyShop"] = call => CoinShop(call, "bountyStore", 10004, "赏金币不足");
            api["api/tail"] = Tail;
            api["api/tokenpurchase"] = TokenPurchase;
        }

        // getItemCost (shopType): 1 the goods' prices (money goods in yuan, the dresses "Dress<id>" of the dress
        // table in diamonds), 2 the token shop's goods (the bountyStore table, paid in tokens, item 10004), as JSON
        // objects
        private object ShopQuery(Call call)
        {
            if (call.Args["shopType"] == "1")
            {
                Dictionary<string, int> prices = new Dictionary<string, int>(MoneyGoods);
                foreach (KeyValuePair<string, JsonNode> dress in tables.Table("dress"))
                {
                    prices["Dress" + dress.Key] = (int)dress.Value["price"];
                }
                return prices;
            }
            if (call.Args["shopType"] == "2")
            {
                return tables.Table("bountyStore").ToDictionary(row => row.Key, row => new TokenItemData
                {
                    id = int.Parse(row.Key),
                    item = (int)row.Value["item"],
                    quantity = (int)row.Value["quantity"],
                    price = (int)row.Value["price"],
                    discount = 100,
                    column = 1,
                });
            }
            return null;
        }

        // diamondPurchase (itemId): "Gold", "Stamia" (at most 10 a day), "ticket" or a dress "Dress<id>" (its tail for
        // the dress' days), paid in diamonds; the money goods are refused
        private object DiamondPurchase(Call call)
        {
            string itemId = call.Args["itemId"];
            UserData user = call.Player.Data;
            int[] good;
            JsonNode dress = itemId != null && itemId.StartsWith("Dress") ? tables.Table("dress")[itemId.Substring(5)] : null;
            if (dress != null)
            {
                good = new[] { (int)dress["price"], (int)dress["itemId"], (int)dress["time"] };
            }
            else if (itemId == null || !DiamondGoods.TryGetValue(itemId, out good))
            {
                return new RewardResult { Success = false, Message = "该商品需要充值购买" };
            }
            if (itemId == "Stamia" && user.dailyHp >= DailyHpTimes)
            {
                return new RewardResult { Success = false, Message = "已达到今日兑换次数上限" };
            }
            if (user.diamond < good[0])
            {
                return new RewardResult { Success = false, Message = "钻石不足" };
            }
            user.diamond -= good[0];
            if (itemId == "Stamia")
            {
                user.dailyHp++;
            }
            return Bought(user, good[1], good[2], dress != null);
        }

        // purchaseHeroStore (key, count): count times the rftStore row's goods, for its price in gold or diamonds
        private object HeroShop(Call call)
        {
            int count;
            JsonNode row = tables.Table("rftStore")[call.Args["key"] ?? ""];
            if (row == null || !int.TryParse(call.Args["count"], out count) || count < 1 || (int)row["costType"] > 1)
            {
                return new RewardResult { Success = false, Message = "没有这个商品" };
            }
            UserData user = call.Player.Data;
            int cost = (int)row["costValue"] * count;
            if ((int)row["costType"] == 0 ? user.gold < cost : user.diamond < cost)
            {
                return new RewardResult { Success = false, Message = (int)row["costType"] == 0 ? "金币不足" : "钻石不足" };
            }
            if ((int)row["costType"] == 0)
            {
                user.gold -= cost;
            }
            else
            {
                user.diamond -= cost;
            }
            return Bought(user, (int)row["goods"], (int)row["quantity"] * count, false);
        }

        // purchaseLadderStore / purchaseBountyStore (itemId): the shop's row of that item, paid in the shop's coin
        private object CoinShop(Call call, string table, int coin, string notEnough)
        {
            JsonNode row = tables.Table(table).Select(r => r.Value).FirstOrDefault(r => r["item"].ToString() == call.Args["itemId"]);
            return PaidInCoins(call.Player.Data, row, coin, notEnough);
        }

        // a shop row {item, quantity, price} bought with coins; the coins spent are a negative reward
        private RewardResult PaidInCoins(UserData user, JsonNode row, int coin, string notEnough)
        {
            if (row == null)
            {
                return new RewardResult { Success = false, Message = "没有这个商品" };
            }
            ItemData coins = user.Items.FirstOrDefault(i => i.itemId == coin);
            if (coins == null || coins.count < (int)row["price"])
            {
                return new RewardResult { Success = false, Message = notEnough };
            }
            coins.count -= (int)row["price"];
            RewardResult result = Bought(user, (int)row["item"], (int)row["quantity"], false);
            result.Rewards.Add(new BagItem { id = coin, quantity = -(int)row["price"] });
            return result;
        }

        // equipTail (tailId): wears a tail the player has and that has not run out; -1 takes it off
        private object Tail(Call call)
        {
            int tailId;
            if (!int.TryParse(call.Args["tailId"], out tailId))
            {
                return null;
            }
            UserData user = call.Player.Data;
            ItemData tail = user.Items.FirstOrDefault(i => i.itemId == tailId);
            if (tailId != -1 && (tail == null || tail.count <= ItemTimeNow()))
            {
                return new CommonResult { Success = false, Message = "尚未拥有这个尾迹" };
            }
            user.tail = tailId;
            return new CommonResult { Success = true };
        }

        // doTokenPurchase (id): the token shop's good (bountyStore row), paid in tokens (item 10004); doTokenLottery (no
        // parameters): 500 tokens for a random row of the loot table (TokenShopMenuLogic takes the tokens off itself)
        private object TokenPurchase(Call call)
        {
            const int token = 10004;
            const int lotteryPrice = 500;
            UserData user = call.Player.Data;
            if (call.Args["id"] != null)
            {
                return PaidInCoins(user, tables.Table("bountyStore")[call.Args["id"]], token, "徽章不足");
            }
            ItemData tokens = user.Items.FirstOrDefault(i => i.itemId == token);
            if (tokens == null || tokens.count < lotteryPrice)
            {
                return new RewardResult { Success = false, Message = "徽章不足" };
            }
            tokens.count -= lotteryPrice;
            List<JsonNode> loots = tables.Table("loot").Select(l => l.Value).ToList();
            JsonNode loot = loots[random.Next(loots.Count)];
            JsonArray items = loot["item"].AsArray();
            return Rewarded(user, items.Select((item, i) => Give(user, (int)item, (int)loot["quantity"][i], false)).ToList());
        }

        // now, in seconds from the items' time start (UserDataExt.startTime)
        private static int ItemTimeNow()
        {
            return (int)(DateTime.UtcNow - ItemTimeStart).TotalSeconds;
        }

        // Gives a bought item, as UserDataExt.processSpecialItems reads the reward: gold, diamonds, stamina (hp), exp;
        // a hero or pet (item 15000-15499, 16500-16999) unlocked; a timed item for that many days (its count is its
        // end); else more of the item.
        private BagItem Give(UserData user, int item, int quantity, bool timed)
        {
            BagItem reward = new BagItem { id = item, quantity = quantity };
            ItemData owned = user.Items.FirstOrDefault(i => i.itemId == item);
            if (item == 10000)
            {
                user.gold += quantity;
            }
            else if (item == 10001)
            {
                user.diamond += quantity;
            }
            else if (item == 10008)
            {
                user.hp += quantity;
            }
            else if (item == 10007)
            {
                user.exp += quantity;
            }
            else if (item >= 15000 && item < 15500 || item >= 16500 && item < 17000)
            {
                int config = (int)tables.Table("item")[item.ToString()]["detail"];
                if (item < 15500)
                {
                    user.Heroes.Add(new HeroData
                    {
                        id = user.Heroes.Count + 1,
                        configID = config,
                        level = 1,
                        star = (int)tables.Table("Hero")[config.ToString()]["star"],
                        unlocked = true,
                        equip0 = -1,
                        equip1 = -1,
                        equip2 = -1,
                        equip3 = -1,
                    });
                }
                else
                {
                    int star = (int)tables.Table("pet")[config.ToString()]["star"];
                    user.Pets.Add(new PetData { configId = config, level = 1, star = star, unlocked = true });
                }
            }
            else if (timed)
            {
                int end = Math.Max(owned != null ? owned.count : 0, ItemTimeNow()) + quantity * 24 * 3600;
                reward.quantity = end;
                if (owned == null)
                {
                    user.Items.Add(new ItemData { itemId = item, count = end });
                }
                else
                {
                    owned.count = end;
                }
            }
            else if (owned == null)
            {
                user.Items.Add(new ItemData { itemId = item, count = quantity });
            }
            else
            {
                owned.count += quantity;
            }
            return reward;
        }

        // the answer to a purchase: the rewards and the resources after it
        private static RewardResult Rewarded(UserData user, List<BagItem> rewards)
        {
            return new RewardResult
            {
                Success = true,
                Message = string.Empty,
                Gold = user.gold,
                Diamond = user.diamond,
                Energy = user.energy,
                Stamia = user.hp,
                Rewards = rewards,
                Equips = new List<EquipData>(),
            };
        }

        private RewardResult Bought(UserData user, int item, int quantity, bool timed)
        {
            return Rewarded(user, new List<BagItem> { Give(user, item, quantity, timed) });
        }
    }
}
