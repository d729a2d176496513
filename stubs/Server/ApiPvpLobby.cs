// Stand-in for the REST API of PVP from the lobby: the prepare menu's refreshes (PVPPrepareMenu) and the race's result,
// reported by the race server (URRestServer) and fetched by each racer on api/rewardlog (RMDEMO_Client.onPVPResult).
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
        // the ladder points of a 4-racer room by the finishing place; a racer who did not finish loses 20
        private static readonly int[] LadderPoints = { 30, 20, 10, -10 };

        private void AddPvpLobbyHandlers()
        {
            Handler enter = api["api/gamelevel"];
            api["api/gamelevel"] = call => call.Args["pvpType"] != null ? EnterBounty(call, enter) : enter(call);
            api["api/matchprepare"] = MatchPrepare;
            api["api/pvpresult"] = PvpResult;
            // updateUserData (after a PVP race): the resources and the race tickets (10030 ladder, 10031 silver and
            // 10032 gold cup) as the record has them
            api["api/userdata/update"] = call => Resources(call.Player.Data, new PVPResourceResult
            {
                Success = true, Message = string.Empty, ticket = Owned(call.Player.Data, 10030),
                pvp_3_ticket = Owned(call.Player.Data, 10031), pvp_4_ticket = Owned(call.Player.Data, 10032),
            });
            raceServerApi.Add("RalbeTia/api/pvpresult");
        }

        // enterPVP (pvpType) of a bounty race (1-4): its entry cost, the bounty table's cost (10000 gold, 10001
        // diamonds) and costValue, is paid first; a diamond race entered with its ticket (type 3: 10031, type 4: 10032)
        // costs the ticket instead, which the race server takes (api/pvpcost)
        private object EnterBounty(Call call, Handler enter)
        {
            JsonNode bounty = tables.Table("bounty")[call.Args["pvpType"]];
            if (bounty == null)
            {
                return enter(call);
            }
            UserData user = call.Player.Data;
            int item = (int)bounty["cost"], cost = (int)bounty["costValue"], type = int.Parse(call.Args["pvpType"]);
            if (item == 10001 && Owned(user, type == 3 ? 10031 : type == 4 ? 10032 : 0) > 0)
            {
                return enter(call);
            }
            if (Owned(user, item) < cost)
            {
                return new ResourceResult { Success = false, Message = item == 10000 ? "胜利币不足" : "钻石不足" };
            }
            Pay(user, item, cost);
            return enter(call);
        }

        // doRefreshBuffAndProp (type: 0 buffs, 1 props): a new draw of the prepare menu's buffs or props costs 500
        // gold, as the menu counts it
        private object MatchPrepare(Call call)
        {
            UserData user = call.Player.Data;
            if (call.Args["type"] != "0" && call.Args["type"] != "1")
            {
                return null;
            }
            if (user.gold < 500)
            {
                return new ResourceResult { Success = false, Message = "胜利币不足" };
            }
            user.gold -= 500;
            return Resources(user, new ResourceResult { Success = true, Message = string.Empty });
        }

        // reportPVPResult (pvpType, matchDatas: JSON list of {id, finished, finishOrder, dropped, victoryCoin}, token):
        // each player of the race (AI racers come with id 0) gets his line, kept in his reward log under the race's
        // type: a ladder race (0) moves his points (LadderPoints, not below 0) and counts the race; a bounty race
        // (1-4) gives the bounty table's gold by the place; a black-man race (6) counts in his hero's PVP record and
        // gives the victory coins (10006) he gathered; a finished race also gives the loot of the rankReward table's row
        // of the type (Give)
        private object PvpResult(Call call)
        {
            int type;
            JsonArray datas;
            try
            {
                type = int.Parse(call.Args["pvpType"] ?? "");
                datas = JsonNode.Parse(call.Args["matchDatas"] ?? "").AsArray();
            }
            catch (Exception e) when (e is FormatException || e is JsonException)
            {
                return new CommonResult { Success = false, Message = "结果有误" };
            }
            var result = new BountyPVPResult();
            foreach (JsonNode data in datas)
            {
                uint id = (uint)data["id"];
                if (!playersById.ContainsKey(id))
                {
                    continue;
                }
                UserData user = playersById[id].Data;
                bool finished = (bool)data["finished"];
                int order = (int)data["finishOrder"];
                var line = new MatchDataExtra
                {
                    id = (int)id, finished = finished, finishOrder = order, dropped = (bool)data["dropped"],
                    Rewards = new List<BagItem>(),
                };
                if (type == 0)
                {
                    line.pointAdd = finished ? LadderPoints[Math.Min(order, LadderPoints.Length - 1)] : -20;
                    line.point = user.pvpPoint = Math.Max(0, user.pvpPoint + line.pointAdd);
                    user.rankPlayed++;
                }
                else if (type > 0 && type < 5 && finished)
                {
                    JsonArray gold = tables.Table("bounty")[type.ToString()]["rewardValue"].AsArray();
                    int quantity = (int)gold[Math.Min(order, gold.Count - 1)];
                    line.Rewards.Add(Give(user, new BagItem { id = 10000, quantity = quantity }));
                    user.goldPlayed++;
                }
                else if (type == 6)
                {
                    // counted in the hero's PVP record as the client counts it (AddPVPCount)
                    PvPRecord record = user.PvPRecords.FirstOrDefault(r => r.heroCfg == user.CurrentHero.configID);
                    if (record == null)
                    {
                        user.PvPRecords.Add(record = new PvPRecord { heroCfg = user.CurrentHero.configID });
                    }
                    record.black++;
                    if ((int)data["victoryCoin"] > 0)
                    {
                        line.Rewards.Add(Give(user, new BagItem { id = 10006, quantity = (int)data["victoryCoin"] }));
                    }
                }
                if (finished && tables.Table("rankReward").ContainsKey(type.ToString()))
                {
                    string loot = tables.Table("rankReward")[type.ToString()].ToString();
                    line.Rewards.AddRange(Loot(loot).Select(item => Give(user, item)));
                }
                result.matchDatas.Add(line);
            }
            string content = JsonSerializer.Serialize(result, Json);
            foreach (MatchDataExtra line in result.matchDatas)
            {
                playersById[(uint)line.id].Logs.Add(new LogReward { type = type, content = content });
            }
            return new CommonResult { Success = true, Message = string.Empty };
        }
    }
}
