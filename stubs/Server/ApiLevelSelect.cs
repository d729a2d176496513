// Stand-in for the REST API of the level select (LevelSelectMenuLogic, "GatesMenu"): entering a PVE level and the star
// box of a map.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        private void AddLevelSelectHandlers()
        {
            api["api/gamelevel"] = EnterLevel;
            api["api/treasurebox"] = TreasureBox;
        }

        // enterLevel (scene, level, isHard): the level (stage scene * 10 + level) must be open to the player, as the
        // level select shows it (normal: up to bestLevel; hard: a map whose normal levels are all passed, up to
        // starBestLevel); a race takes one stamina (the client refuses below 1) and gets a token
        private object EnterLevel(Call call)
        {
            int scene, level;
            bool isHard;
            if (!int.TryParse(call.Args["scene"], out scene) || !int.TryParse(call.Args["level"], out level)
                || !bool.TryParse(call.Args["isHard"], out isHard))
            {
                return null;
            }
            UserData user = call.Player.Data;
            JsonObject stages = tables.Table("stage");
            int key = scene * 10 + level;
            int maxLevel = stages.Max(s => int.Parse(s.Key)) + 1;
            int passedMaps = user.bestLevel >= maxLevel
                ? stages.Select(s => int.Parse(s.Key) / 10).Distinct().Count()
                : user.bestLevel / 10;
            bool open = isHard ? scene < passedMaps && key <= user.starBestLevel : key <= user.bestLevel;
            if (stages[key.ToString()] == null || !open)
            {
                return Refuse("关卡未解锁");
            }
            Stamina(call); // the stamina restored since the last count
            if (user.hp < 1)
            {
                return new LevelStartResult { Success = false, Message = "体力不足", Stamia = user.hp, Energy = user.energy };
            }
            user.hp--;
            call.Player.LevelToken = Guid.NewGuid().ToString();
            call.Player.Level = key;
            call.Player.LevelHard = isHard;
            return new LevelStartResult
            {
                Success = true,
                Message = string.Empty,
                Token = call.Player.LevelToken,
                Stamia = user.hp,
                lastRestore = user.lastHpRestore,
                Energy = user.energy,
            };
        }

        // openStarTreasureBox (treasureId = map): once, when the player's levels of that map hold all 15 stars (the
        // three tasks of each level); gives the starBox table's loot
        private object TreasureBox(Call call)
        {
            int map;
            JsonNode loot;
            if (!int.TryParse(call.Args["treasureId"], out map) || (loot = tables.Table("starBox")[map.ToString()]) == null)
            {
                return null;
            }
            UserData user = call.Player.Data;
            if (user.OpenedTreasureBoxes.Contains(map))
            {
                return Refuse("宝箱已领取");
            }
            int stars = user.Levels.Where(l => l.level / 10 == map)
                .Sum(l => (l.task0 ? 1 : 0) + (l.task1 ? 1 : 0) + (l.task2 ? 1 : 0));
            if (stars < 15)
            {
                return Refuse("星星不足15颗，无法领取宝箱");
            }
            user.OpenedTreasureBoxes.Add(map);
            return Rewarded(user, Loot(loot.ToString()));
        }
    }
}
