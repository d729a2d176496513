// Stand-in for the REST API of the activities (ActivityMenu02): the daily sign-in of the dailySign table (SignMenu),
// the login package of the first days (LoginPackageLogic, firstWeekReward table) and the week check-in of the first
// week (MiniActivityMenuLogic, the rewards of the loot table).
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
        // the start of the sign-in period each player's signDataNew belongs to
        private readonly Dictionary<uint, DateTime> signPeriods = new Dictionary<uint, DateTime>();

        private void AddActivityHandlers()
        {
            api["api/dailysign/sign"] = DailySign;
            api["api/dailysign/refill"] = DailySignRefill;
            api["api/dailysign/bonus"] = DailySignBonus;
            api["api/loginpackage/checkpackage"] = LoginPackage;
            api["api/weekcheckin"] = WeekCheckIn;
        }

        // the period of the dailySign table that holds today: its start rolled on by whole periods (one day a
        // loginReward), as SignMenu rolls it
        private DateTime SignPeriodStart()
        {
            DateTime start = DateTime.Parse((string)tables.Table("dailySign")["startTime"]);
            int days = tables.Table("dailySign")["loginReward"].AsArray().Count;
            return start.AddDays(Math.Max(0, (DateTime.UtcNow.Date - start).Days) / days * days);
        }

        // RequestSignIn (no parameters): today's day of the period signed, its loginReward given
        private object DailySign(Call call)
        {
            UserData user = call.Player.Data;
            string sign = SignData(user);
            int today = (DateTime.UtcNow.Date - SignPeriodStart()).Days;
            if (sign[today] == '1')
            {
                return Refuse("今天已经签到过了");
            }
            user.signDataNew = sign.Remove(today, 1).Insert(today, "1");
            JsonNode reward = tables.Table("dailySign")["loginReward"][today];
            return Rewarded(user, new[] { new BagItem { id = (int)reward["item"], quantity = (int)reward["quantity"] } });
        }

        // RequestRefillSign (no parameters): the first day of the period missed before today signed, its loginReward
        // given; once a period (the refill mark after the days and the boxes)
        private object DailySignRefill(Call call)
        {
            UserData user = call.Player.Data;
            string sign = SignData(user);
            int today = (DateTime.UtcNow.Date - SignPeriodStart()).Days;
            int missed = sign.IndexOf('0');
            if (sign[sign.Length - 1] == '1')
            {
                return Refuse("本期已经补签过了");
            }
            if (missed < 0 || missed >= today)
            {
                return Refuse("没有漏签的日子");
            }
            user.signDataNew = sign.Remove(missed, 1).Insert(missed, "1").Remove(sign.Length - 1) + "1";
            JsonNode reward = tables.Table("dailySign")["loginReward"][missed];
            return Rewarded(user, new[] { new BagItem { id = (int)reward["item"], quantity = (int)reward["quantity"] } });
        }

        // RequestBonusSignReward (index): the index-th box opened once the period has that many days signed, its
        // extraReward given
        private object DailySignBonus(Call call)
        {
            UserData user = call.Player.Data;
            string sign = SignData(user);
            JsonArray days = tables.Table("dailySign")["loginReward"].AsArray();
            JsonArray boxes = tables.Table("dailySign")["extraReward"].AsArray();
            int index;
            if (!int.TryParse(call.Args["index"], out index) || index < 0 || index >= boxes.Count)
            {
                return null;
            }
            if (sign[days.Count + index] == '1')
            {
                return Refuse("这个宝箱已经打开过了");
            }
            if (sign.Take(days.Count).Count(c => c == '1') < (int)boxes[index]["total"])
            {
                return Refuse("签到天数不够");
            }
            user.signDataNew = sign.Remove(days.Count + index, 1).Insert(days.Count + index, "1");
            return Rewarded(user, boxes[index]["extraItem"].AsArray()
                .Select((item, i) => new BagItem { id = (int)item, quantity = (int)boxes[index]["extraQuantity"][i] }));
        }

        // SendFirstWeekSignRequest (Id): the login package of today (the Id-th day since registering, Id-1 in the
        // firstWeekReward table), once; its day digit added to checkInData.weekDaysStr
        private object LoginPackage(Call call)
        {
            UserData user = call.Player.Data;
            int day;
            if (!int.TryParse(call.Args["Id"], out day))
            {
                return null;
            }
            JsonNode reward = tables.Table("firstWeekReward")[(day - 1).ToString()];
            if (day != DaysSinceRegister(user) + 1 || reward == null)
            {
                return Refuse("不是今天的礼包");
            }
            if (user.checkInData.weekDaysStr.ToString().Contains(day.ToString()))
            {
                return Refuse("今日已完成签到");
            }
            user.checkInData.weekDaysStr = int.Parse(day.ToString() + user.checkInData.weekDaysStr);
            return Rewarded(user, new[] { new BagItem { id = (int)reward["item"], quantity = (int)reward["quantity"] } });
        }

        // getWeekCheckAll (no parameters): the week's rewards, the JSON WeekRewardConfig reads: day n (1-7) gives the
        // n-th entry of the loot table; doWeekCheck (timOfAllCheck): today's day of the first week checked (its bit of
        // weekCheckData.weekCheckStr), its reward given
        private object WeekCheckIn(Call call)
        {
            List<KeyValuePair<string, JsonNode>> loots = tables.Table("loot").ToList();
            if (call.Args["timOfAllCheck"] == null)
            {
                Dictionary<string, JsonNode> config = Enumerable.Range(1, 7).ToDictionary(d => d.ToString(), d => loots[d - 1].Value);
                return new CommonResult { Success = true, Message = JsonSerializer.Serialize(config, Json) };
            }
            UserData user = call.Player.Data;
            int day = DaysSinceRegister(user) + 1;
            if (day > 7)
            {
                return Refuse("已经错过时间了哦");
            }
            if ((user.weekCheckData.weekCheckStr & (1 << (day - 1))) != 0)
            {
                return Refuse("领取过了哦");
            }
            user.weekCheckData.weekCheckStr |= (byte)(1 << (day - 1));
            return Rewarded(user, Loot(loots[day - 1].Key));
        }

        // whole days (UTC dates) from the player's registering to today
        private static int DaysSinceRegister(UserData user)
        {
            return (DateTime.UtcNow.Date - DateTimeOffset.FromUnixTimeSeconds(user.registerTime).UtcDateTime.Date).Days;
        }
    }
}
