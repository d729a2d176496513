// Stand-in for the REST API of the mist challenge (ChampionTaskMenuLogic, "InviteMenu"; its race reported by
// ClientBattleManager): api/mistgame opens a stage, enters its race and takes the race's report.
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
        // the stamina a mist race takes (the client asks for 10 at least)
        private const int MistHp = 10;

        private void AddTaskRaceHandlers()
        {
            api["api/mistgame"] = call => call.Args["stage"] != null ? OpenMist(call)
                : call.Args["order"] != null ? MistResult(call) : EnterMist(call);
        }

        // openMist (stage, level): the stage of the champStage table with its three tasks, as pairs (map code, task)
        private object OpenMist(Call call)
        {
            int stage, level;
            JsonNode rows;
            if (!int.TryParse(call.Args["stage"], out stage) || !int.TryParse(call.Args["level"], out level)
                || (rows = tables.Table("champStage")[stage.ToString()]) == null)
            {
                return null;
            }
            UserData user = call.Player.Data;
            user.MistInfo = new MistInfo
            {
                Success = true,
                Message = string.Empty,
                stage = stage,
                level = level,
                tasks = rows.AsArray().SelectMany(r => new[] { (int)r[0], (int)r[1] }).ToList(),
            };
            return user.MistInfo;
        }

        // enterMist (): the opened stage's race, three a day; it takes MistHp stamina (hp: the change)
        private object EnterMist(Call call)
        {
            UserData user = call.Player.Data;
            if (call.Args.Count != 0 || user.MistInfo.stage == -1)
            {
                return null;
            }
            Stamina(call);
            if (user.mistGamePlayed >= 3)
            {
                return new MistInfo { Success = false, Message = "今日关卡挑战次数已用完", stage = -1 };
            }
            if (user.hp < MistHp)
            {
                return new MistInfo { Success = false, Message = "体力不足", stage = -1 };
            }
            user.hp -= MistHp;
            call.Player.LevelToken = "mist";
            MistInfo info = user.MistInfo;
            return new MistInfo { Success = true, Message = string.Empty, stage = info.stage, level = info.level, tasks = info.tasks, hp = -MistHp };
        }

        // reportMistResult (order, distance, death, kill, friendId, tasks, dailyTask): the race entered, once. order
        // is the finishing place - 1, tasks the measures of the stage's three tasks, judged against the champStage
        // rows (relation, target) as the level conditions are. The rank (0 first, 2 at most) picks the box; the stage's
        // first riftReward loot is given, the second too when all three tasks are done. The stage closes; the friend
        // invited to the race (friendId, 0 for none) keeps the time of this mist race together.
        private object MistResult(Call call)
        {
            Player player = call.Player;
            UserData user = player.Data;
            int order;
            List<LevelConditionStatus> status;
            try
            {
                status = JsonSerializer.Deserialize<List<LevelConditionStatus>>(call.Args["tasks"] ?? "", Json);
            }
            catch (JsonException)
            {
                return null;
            }
            if (!int.TryParse(call.Args["order"], out order) || status == null || user.MistInfo.stage == -1)
            {
                return null;
            }
            if (player.LevelToken != "mist")
            {
                return Refuse("关卡已结束，请重新进入");
            }
            player.LevelToken = null;

            int stage = user.MistInfo.stage;
            JsonArray rows = tables.Table("champStage")[stage.ToString()].AsArray();
            List<bool> tasks = rows.Select((r, i) => status.Count > i && Meets(status[i].Status, (int)r[2], (int)r[3])).ToList();
            JsonArray loots = tables.Table("riftReward")[stage.ToString()].AsArray();
            List<BagItem> rewards = Loot(loots[0].ToString());
            if (tasks.All(t => t))
            {
                rewards.AddRange(Loot(loots[1].ToString()));
            }
            FriendRelation friend;
            uint friendId;
            if (uint.TryParse(call.Args["friendId"], out friendId) && player.Friends.TryGetValue(friendId, out friend))
            {
                friend.last_mist = Now();
            }
            user.mistGamePlayed++;
            user.MistInfo = new MistInfo { Success = true, stage = -1, tasks = new List<int>() };
            MistReward result = (MistReward)Rewarded(user, rewards, null, new MistReward { Message = string.Empty });
            result.rank = Math.Min(Math.Max(order, 0), 2);
            result.tasks = tasks;
            return result;
        }
    }
}
