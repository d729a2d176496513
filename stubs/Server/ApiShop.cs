// Stand-in for the shops of the REST API: prices, what diamonds, gold and shop coins buy, the tails worn. Money is not
// taken here: the goods sold for money go through billing (center "sdk"), which answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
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

        private void AddShopHandlers()
        {
            api["api/ShopQuery"] = ShopQuery;
            api["api/DiamondPurchase"] = DiamondPurchase;
            api["api/heroShop"] = HeroShop;
            api["api/ladderpurchase"] = call => CoinShop(call, "ladderStore", (int)RftItem.HERO_TOKEN, "徽章不足");
            api["api/bountyShop"] = call => CoinShop(call, "bountyStore", (int)RftItem.BOUNTY_COIN, "赏金币不足");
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
                return Refuse("该商品需要充值购买");
            }
            if (itemId == "Stamia" && user.dailyHp >= DailyHpTimes)
            {
                return Refuse("已达到今日兑换次数上限");
            }
            if (user.diamond < good[0])
            {
                return Refuse("钻石不足");
            }
            Pay(user, 10001, good[0]);
            if (itemId == "Stamia")
            {
                user.dailyHp++;
            }
            return Rewarded(user, new[] { new BagItem { id = good[1], quantity = good[2] } });
        }

        // purchaseHeroStore (key, count): count times the rftStore row's goods, for its price in gold or diamonds
        private object HeroShop(Call call)
        {
            int count;
            JsonNode row = tables.Table("rftStore")[call.Args["key"] ?? ""];
            if (row == null || !int.TryParse(call.Args["count"], out count) || count < 1 || (int)row["costType"] > 1)
            {
                return Refuse("没有这个商品");
            }
            UserData user = call.Player.Data;
            int cost = (int)row["costValue"] * count;
            int currency = 10000 + (int)row["costType"];
            if (Owned(user, currency) < cost)
            {
                return Refuse(currency == 10000 ? "金币不足" : "钻石不足");
            }
            Pay(user, currency, cost);
            return Rewarded(user, new[] { new BagItem { id = (int)row["goods"], quantity = (int)row["quantity"] * count } });
        }

        // purchaseLadderStore / purchaseBountyStore (itemId): the shop's row of that item, paid in the shop's coin
        private object CoinShop(Call call, string table, int coin, string notEnough)
        {
            JsonNode row = tables.Table(table).Select(r => r.Value).FirstOrDefault(r => r["item"].ToString() == call.Args["itemId"]);
            return PaidInCoins(call.Player.Data, row, coin, notEnough);
        }

        // a shop row {item, quantity, price} bought with coins; the coins spent are a negative reward
        private object PaidInCoins(UserData user, JsonNode row, int coin, string notEnough)
        {
            if (row == null)
            {
                return Refuse("没有这个商品");
            }
            if (Owned(user, coin) < (int)row["price"])
            {
                return Refuse(notEnough);
            }
            BagItem paid = Pay(user, coin, (int)row["price"]);
            RewardResult result = Rewarded(user, new[] { new BagItem { id = (int)row["item"], quantity = (int)row["quantity"] } });
            result.Rewards.Add(paid);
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
            if (tailId != -1 && Owned(user, tailId) <= ItemTime())
            {
                return Refuse("尚未拥有这个尾迹");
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
            if (Owned(user, token) < lotteryPrice)
            {
                return Refuse("徽章不足");
            }
            Pay(user, token, lotteryPrice);
            JsonObject loots = tables.Table("loot");
            return Rewarded(user, Loot(loots.ElementAt(random.Next(loots.Count)).Key));
        }
    }
}
