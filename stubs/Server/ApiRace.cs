// Stand-in for the REST API of the end of a PVE race (ClientBattleManager): its result reported on api/gamelevel.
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
        private void AddRaceHandlers()
        {
            Handler enter = api["api/gamelevel"];
            api["api/gamelevel"] = call => call.Args["token"] != null ? LevelResult(call) : enter(call);
        }

        // reportLevelResult (token, status, time, dailyTask): the race of the level entered with that token, once.
        // status holds the measure of each level condition (main condition first, then the hard mode's three tasks),
        // judged against the stage table as the client's conditions judge them (relation 1 >, 2 <, 3 =, 4 >=, 5 <=).
        // A failed main condition is a lost race. Else: normal mode stars as the knock-out condition (type 5) counts
        // them (none 3, one 2, more 1, as the result menu says), hard mode the tasks done (a knock-out task judged by the
        // deaths those stars stand for: 0, 1, 2 for more); the next level opens when it was the newest; the stage's gold
        // and its loot are given (Give), on that first clear also the mode's first-clear loot (mainTask[3], hardMode[3]:
        // the level select's "首次通关"); the daily tasks' statuses are kept.
        private object LevelResult(Call call)
        {
            Player player = call.Player;
            List<LevelConditionStatus> status;
            try
            {
                status = JsonSerializer.Deserialize<List<LevelConditionStatus>>(call.Args["status"] ?? "", Json);
            }
            catch (JsonException)
            {
                return null;
            }
            if (status == null || status.Count == 0)
            {
                return null;
            }
            if (call.Args["token"] != player.LevelToken)
            {
                return new LevelCompleteResult { Success = false, Message = "关卡已结束，请重新进入" };
            }
            player.LevelToken = null;
            TaskReport(call, "dailyTask", false);

            UserData user = player.Data;
            int level = player.Level;
            bool hard = player.LevelHard;
            JsonNode stage = tables.Table("stage")[level.ToString()];
            JsonNode main = stage[hard ? "hardMode" : "mainTask"];
            if (!Meets(status[0].Status, (int)main[1], (int)main[2]))
            {
                return new LevelCompleteResult { Success = false, Message = "未完成关卡任务", IsHard = hard };
            }

            LevelData record = user.Levels.FirstOrDefault(l => l.level == level);
            if (record == null)
            {
                record = new LevelData { level = (ushort)level };
                user.Levels.Add(record);
            }
            int stars = 0;
            List<int> tasks = null;
            bool first = level == (hard ? user.starBestLevel : user.bestLevel);
            if (hard)
            {
                tasks = Enumerable.Range(0, 3).Select(i => status.Count > i + 1
                    && Meets(status[i + 1].Type == 5 ? 3 - status[i + 1].Status : status[i + 1].Status,
                        (int)stage["task" + i][1], (int)stage["task" + i][2]) ? 1 : 0).ToList();
                record.task0 |= tasks[0] == 1;
                record.task1 |= tasks[1] == 1;
                record.task2 |= tasks[2] == 1;
                if (level == user.starBestLevel)
                {
                    user.starBestLevel++;
                }
            }
            else
            {
                stars = Math.Min(Math.Max(status.Where(c => c.Type == 5).Select(c => c.Status).DefaultIfEmpty(1).First(), 1), 3);
                record.easyStar = (byte)Math.Max(record.easyStar, stars);
                if (level == user.bestLevel)
                {
                    user.bestLevel++;
                }
            }

            List<BagItem> rewards = new List<BagItem> { new BagItem { id = 10000, quantity = (int)stage["gold"][hard ? 1 : 0] } };
            JsonArray loots = stage[hard ? "hardReward" : "easyReward"].AsArray();
            JsonArray chances = stage[hard ? "hardProb" : "easyProb"].AsArray();
            for (int i = 0; i < loots.Count; i++)
            {
                if (random.Next(100) < (int)chances[i])
                {
                    rewards.AddRange(Loot(loots[i].ToString()));
                }
            }
            if (first)
            {
                rewards.AddRange(Loot(main[3].ToString()));
            }
            LevelCompleteResult result = (LevelCompleteResult)Rewarded(user, rewards, null, new LevelCompleteResult { Message = string.Empty });
            result.IsHard = hard;
            result.easyStar = stars;
            result.TaskCompleteStatus = tasks;
            result.BestLevel = user.bestLevel;
            result.StarBestLevel = user.starBestLevel;
            return result;
        }

        private static bool Meets(int value, int relation, int target)
        {
            switch (relation)
            {
                case (int)ConditionBase.TaskRelation.Greater: return value > target;
                case (int)ConditionBase.TaskRelation.Less: return value < target;
                case (int)ConditionBase.TaskRelation.Equal: return value == target;
                case (int)ConditionBase.TaskRelation.GreaterOrEqual: return value >= target;
                default: return value <= target;
            }
        }
    }
}
