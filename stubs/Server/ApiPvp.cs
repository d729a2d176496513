using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using RalbeTia.Models;

namespace GameServer
{
    // PVP: entering a PVP race (RMDEMO_Client) and the race server's calls (URRestServer), which come without a
    // player's token.
    public partial class Server
    {
        private readonly HashSet<string> raceServerApi = new HashSet<string> { "RalbeTia/api/battleinfo" };

        private void AddPvpHandlers()
        {
            Handler level = api["api/gamelevel"];
            api["api/gamelevel"] = call => call.Args["pvpType"] != null ? EnterPvp(call) : level(call);
            api["api/battleinfo"] = BattleInfo;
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
