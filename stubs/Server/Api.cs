// Stand-in for the game's REST API (URRestClient): the requests of the way from sign-in to the main menu. Requests are
// GET with their parameters in the query; a request that this stand-in does not serve (a path, or a form of it, not
// listed here) answers 404.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        private void AddApiHandlers()
        {
            api["api/login"] = Login;
            api["api/userdata"] = call => UserDataOf(call.Player);
            api["api/config"] = Config;
            api["api/serverconfig"] = ServerConfig;
            api["api/rewardlog"] = RewardLog;
            api["api/dailycheckin"] = DailyCheckIn;
            api["api/stamina"] = Stamina;
            api["api/guide"] = Guide;
            api["api/pet"] = Pet;
            api["api/pvprankgroup/simple"] = call => new PVPGroupInfo { members = RankGroup() };
            api["api/pvprankgroup/playerinfo"] = PlayerInfo;
            api["api/dailytask"] = call => TaskReport(call, "dailyTask");
            api["api/growthtask"] = call => TaskReport(call, "growthTask");
            api["api/activetask"] = call => TaskReport(call, "activetask");
            AddBoxHandlers();
            AddEquipHandlers();
            AddMailHandlers();
            AddRankHandlers();
            AddHeroPropHandlers();
            AddLevelSelectHandlers();
            AddShopHandlers();
            AddActivityHandlers();
            AddRaceHandlers();
            AddTaskHandlers();
            AddTaskRaceHandlers();
            AddPvpHandlers();
            AddGuideHandlers();
            AddPvpLobbyHandlers();
            AddTeachHandlers();
            AddUltimateHandlers();
            AddStaminaRaceHandlers();
        }

        // reportTaskStatus / reportGrowthTaskStatus / reportActiveTaskStatus: the task managers' changed statuses
        // (JSON list of {id, val, rewardGot}) are kept in the player's record; alone: the request's only parameter
        private object TaskReport(Call call, string parameter, bool alone = true)
        {
            string text = call.Args[parameter];
            if (text == null || alone && call.Args.Count != 1)
            {
                return null;
            }
            foreach (DailyTaskStatus changed in JsonSerializer.Deserialize<List<DailyTaskStatus>>(text, Json) ?? new List<DailyTaskStatus>())
            {
                TaskStatus status = call.Player.Data.TaskStatuses.FirstOrDefault(t => t.id == changed.id);
                if (status != null)
                {
                    status.val = changed.val;
                    status.rewardGot = changed.rewardGot;
                }
            }
            return new CommonResult { Success = true, Message = string.Empty };
        }

        // doLogin (passport, channelId, ver): the passport must be the one the token was given to
        private object Login(Call call)
        {
            string passport = call.Args["passport"];
            if (passport == null)
            {
                return null;
            }
            if (passport != call.Player.Passport)
            {
                return new LoginResult { Success = false, Message = "账号与登录凭证不符，请重新登陆" };
            }
            return new LoginResult { Success = true, Message = string.Empty, Token = call.Token, time = Now() };
        }

        // getUserData: the record, its sign-in days grown to today
        private object UserDataOf(Player player)
        {
            player.Data.signDataNew = SignData(player.Data);
            return player.Data;
        }

        // getCfgVersion (no parameters): the version of each table, JSON {table: version}, as ConfigFileManager reads
        // it; getCfgFile (fileName): the table's text
        private object Config(Call call)
        {
            string fileName = call.Args["fileName"];
            if (fileName == null)
            {
                Dictionary<string, string> versions = tables.Names.ToDictionary(name => name, tables.Version);
                return new CommonResult { Success = true, Message = JsonSerializer.Serialize(versions, Json) };
            }
            string text = tables.Text(fileName);
            return text != null
                ? new CommonResult { Success = true, Message = text }
                : new CommonResult { Success = false, Message = "没有这个配置表: " + fileName };
        }

        // getServerConfig: the server's switches (RMDEMO_Manager): no WeChat icon; the ranked races open all day (hours
        // a-b and c-d, SeasonTaskMenuLogic)
        private object ServerConfig(Call call)
        {
            return new Dictionary<string, string>
            {
                { "ShowWXIcon", "0" },
                { "RankTime", "0,24,0,24" },
            };
        }

        // getLoggedRewards (no parameters) / getLoggedReward (type, dailyTask): the rewards logged for the player (of
        // that type), handed over once
        private object RewardLog(Call call)
        {
            string type = call.Args["type"];
            List<LogReward> logs = call.Player.Logs.Where(l => type == null || l.type.ToString() == type).ToList();
            call.Player.Logs.RemoveAll(logs.Contains);
            return new LogRewardResult { Success = true, logs = logs };
        }

        // getDailyCheckAll (timOfAllCheck): this month's sign-in rewards, the JSON LoginRewardConfig reads: day n gives
        // the n-th entry of the loot table (over again when the table is shorter than the month)
        private object DailyCheckIn(Call call)
        {
            if (call.Args["timOfAllCheck"] == null)
            {
                return null;
            }
            DateTime today = DateTime.Now.Date;
            DateTime start = new DateTime(today.Year, today.Month, 1);
            DateTime end = start.AddMonths(1).AddDays(-1);
            List<string> loots = tables.Table("loot").Select(l => l.Key).ToList();
            Dictionary<string, List<int>> reward = new Dictionary<string, List<int>>();
            for (int day = 1; day <= end.Day; day++)
            {
                reward[day.ToString()] = new List<int> { int.Parse(loots[(day - 1) % loots.Count]), 0 };
            }
            Dictionary<string, object> config = new Dictionary<string, object>
            {
                { "reward", reward },
                { "start", start },
                { "end", end },
                { "ver", 1 },
            };
            return new CommonResult { Success = true, Message = JsonSerializer.Serialize(config, Json) };
        }

        // refreshStamina: hp restores one point each 10 minutes (DisStamiaTime) up to maxHp
        private object Stamina(Call call)
        {
            const int interval = 10 * 60;
            UserData user = call.Player.Data;
            int now = Now();
            if (user.hp >= user.maxHp)
            {
                user.lastHpRestore = now;
            }
            else
            {
                int restored = Math.Min((now - user.lastHpRestore) / interval, user.maxHp - user.hp);
                user.hp += restored;
                user.lastHpRestore = user.hp >= user.maxHp ? now : user.lastHpRestore + restored * interval;
            }
            return new StaminaResult { Success = true, Stamia = user.hp, lastRestore = user.lastHpRestore };
        }

        // AddUnfinishedGuide (unfinished), MarkGuideFinished (finished), ForceMarkGuideFinish (finished, force)
        private object Guide(Call call)
        {
            UserData user = call.Player.Data;
            int guide;
            if (int.TryParse(call.Args["unfinished"], out guide))
            {
                if (!user.unfinishedGuides.Contains(guide) && !user.finishedGuides.Contains(guide))
                {
                    user.unfinishedGuides.Add(guide);
                }
            }
            else if (int.TryParse(call.Args["finished"], out guide))
            {
                user.unfinishedGuides.Remove(guide);
                if (!user.finishedGuides.Contains(guide))
                {
                    user.finishedGuides.Add(guide);
                }
            }
            else
            {
                return null;
            }
            return new CommonResult { Success = true };
        }

        // getPvPGroupList (pvpType): one ranking group of every player, by points
        private List<PVPGroupPlayerInfo> RankGroup()
        {
            return players.Values.OrderByDescending(p => p.Data.pvpPoint).ThenBy(p => p.Data.id)
                .Select(GroupPlayerInfoOf).ToList();
        }

        // getDetailedPVPPlayerInfo (userid)
        private object PlayerInfo(Call call)
        {
            uint id;
            Player player;
            if (!uint.TryParse(call.Args["userid"], out id) || !playersById.TryGetValue(id, out player))
            {
                return null;
            }
            return GroupPlayerInfoOf(player);
        }
    }
}
