// Stand-in for the REST API of the tasks (TaskMenu: TaskMenuLogic2 and its rows TaskMenuItemLogic; the task managers of
// RMDEMO_Manager): the claims of finished daily and growth tasks and the season (black) task of UserData.rankTask,
// whose reward is the loot of its table row. The progress reports (api/dailytask, api/growthtask, api/activetask with
// the changed statuses) are TaskReport in Api.cs.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        private void AddTaskHandlers()
        {
            Handler dailyReport = api["api/dailytask"];
            api["api/dailytask"] = call => call.Args["dailyTask"] == null ? CompleteDailyTask(call) : dailyReport(call);
            Handler growthReport = api["api/growthtask"];
            api["api/growthtask"] = call => call.Args["growthTask"] == null ? CompleteGrowthTask(call) : growthReport(call);
            api["api/ranktask"] = RankTask;
        }

        // completeDailyTask (id): a daily task of the record that reached the param of its dailyTask row gives that
        // row's loot, once
        private object CompleteDailyTask(Call call)
        {
            uint id;
            if (!uint.TryParse(call.Args["id"], out id) || call.Args.Count != 1)
            {
                return null;
            }
            TaskStatus status = call.Player.Data.TaskStatuses.FirstOrDefault(t => t.id == id && t.type == 0);
            JsonNode row = status == null ? null : tables.Table("dailyTask")[status.task.ToString()];
            if (row == null)
            {
                return Refuse("没有这个任务");
            }
            if (status.rewardGot)
            {
                return Refuse("奖励已经领取过了");
            }
            if (status.val < (int)row["param"])
            {
                return Refuse("任务还没有完成");
            }
            status.rewardGot = true;
            return Rewarded(call.Player.Data, Loot(row["loot"].ToString()));
        }

        // completeGrowthTask (id): a growth task of the record that reached the param of its growthTask row gives that
        // row's reward, once; its series then goes on to its next task (the progress kept), or ends
        private object CompleteGrowthTask(Call call)
        {
            uint id;
            if (!uint.TryParse(call.Args["id"], out id) || call.Args.Count != 1)
            {
                return null;
            }
            UserData user = call.Player.Data;
            TaskStatus status = user.TaskStatuses.FirstOrDefault(t => t.id == id && t.type == 1);
            JsonObject table = tables.Table("growthTask");
            JsonNode row = status == null ? null : table[status.task.ToString()];
            if (row == null || status.rewardGot)
            {
                return Refuse(row == null ? "没有这个任务" : "奖励已经领取过了");
            }
            if (status.val < (int)row["param"])
            {
                return Refuse("任务还没有完成");
            }
            RewardResult reward = Rewarded(user, Loot(row["reward"].ToString()));
            user.growthTask++;
            KeyValuePair<string, JsonNode> next = table
                .Where(t => (int)t.Value["series"] == (int)row["series"] && int.Parse(t.Key) > status.task)
                .OrderBy(t => int.Parse(t.Key)).FirstOrDefault();
            if (next.Key == null)
            {
                status.rewardGot = true;
            }
            else
            {
                status.task = uint.Parse(next.Key);
            }
            return new GrowthTaskCompleteResult
            {
                Success = true,
                Message = string.Empty,
                Rewards = reward.Rewards,
                Equips = reward.Equips,
                Gold = reward.Gold,
                Diamond = reward.Diamond,
                Energy = reward.Energy,
                Stamia = reward.Stamia,
            };
        }

        // reportPVPSeasonTask (token, order, val): the progress of the current season task, kept when it is the
        // record's current one; the answer is the record's season task. getPVPSeasonTaskRewards (no parameters): the
        // current task, once its keyValue is reached, gives the loot of its blackTask row and the next task starts at 0
        private object RankTask(Call call)
        {
            RankTaskStatus task = call.Player.Data.rankTask;
            int order, val;
            if (int.TryParse(call.Args["order"], out order) && int.TryParse(call.Args["val"], out val))
            {
                if (order == task.order)
                {
                    task.val = val;
                }
                return task;
            }
            if (call.Args.Count != 0)
            {
                return null;
            }
            JsonNode row = tables.Table("blackTask")[task.order.ToString()];
            if (row == null)
            {
                return Refuse("赛季任务已经全部完成");
            }
            if (task.val < (int)row["keyValue"])
            {
                return Refuse("任务还没有完成");
            }
            task.order++;
            task.val = 0;
            return Rewarded(call.Player.Data, Loot(row["reward"].ToString()));
        }
    }
}
