// Stand-in for the REST API of PVP: entering a PVP race (RMDEMO_Client) and the race server's calls (URRestServer),
// which come without a player's token.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        private readonly HashSet<string> raceServerApi = new HashSet<string> { "RalbeTia/api/battleinfo", "RalbeTia/api/pvpcost" };

        private void AddPvpHandlers()
        {
            Handler level = api["api/gamelevel"];
            api["api/gamelevel"] = call => call.Args["pvpType"] != null ? EnterPvp(call) : level(call);
            api["api/battleinfo"] = BattleInfo;
            api["api/pvpcost"] = PvpCost;
        }

        // enterPVP (pvpType): the race types 0 to 6; the race's tickets are taken by the race server once it starts,
        // so the answer is the player's resources as they are
        private object EnterPvp(Call call)
        {
            int type;
            if (!int.TryParse(call.Args["pvpType"], out type) || type < 0 || type > 6)
            {
                return new ResourceResult { Success = false, Message = "没有这种比赛" };
            }
            UserData user = call.Player.Data;
            Stamina(call);
            return new ResourceResult
            {
                Success = true, Message = string.Empty, Stamia = user.hp, Energy = user.energy, Gold = user.gold, Diamond = user.diamond
            };
        }

        // costPVPResource (pvpType, userIds: JSON list, token): each racer's ticket of the race, as the menus count
        // them: a silver (10031) or gold cup (10032) ticket for types 3 and 4, a rank ticket (10030) for a rank race
        // after the first one
        private object PvpCost(Call call)
        {
            int type = int.Parse(call.Args["pvpType"] ?? "-1");
            int ticket = type == 3 ? 10031 : type == 4 ? 10032 : type == 0 ? 10030 : 0;
            foreach (uint id in JsonSerializer.Deserialize<List<uint>>(call.Args["userIds"] ?? "[]").Where(playersById.ContainsKey))
            {
                UserData user = playersById[id].Data;
                ItemData item = user.Items.FirstOrDefault(i => i.itemId == ticket && i.count > 0);
                if (item != null && (type != 0 || user.rankPlayed > 0))
                {
                    item.count--;
                }
            }
            return new CommonResult { Success = true, Message = string.Empty };
        }

        // getCurrentBattleInfos (userIds: JSON list): each racer's hero, pet, battle props and tail from the records
        private object BattleInfo(Call call)
        {
            List<uint> ids = JsonSerializer.Deserialize<List<uint>>(call.Args["userIds"] ?? "[]");
            return ids.Where(id => playersById.ContainsKey(id)).Select(id =>
            {
                UserData user = playersById[id].Data;
                return new CurrentBattleInfo
                {
                    id = (int)id, Name = user.name, CurrentHeroData = user.CurrentHero, CurrentPetData = user.CurrentPet,
                    AccLevel = user.level, buffs = new List<int> { 0, 0, 0 }, battleProps = user.getPropIds().ToList(), tail = user.tail,
                };
            }).ToList();
        }
    }
}
