// Stand-in for the REST API of the black-man mode's tutorial matches (Teach_0_1..3,
// ClientBattleManager.ReportTeachLevel): their result reported on api/gamelevel.
using System.Collections.Generic;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        private void AddTeachHandlers()
        {
            Handler other = api["api/gamelevel"];
            api["api/gamelevel"] = call => call.Args["victoryCoin"] != null && call.Args["token"] == null ? TeachResult(call) : other(call);
        }

        // reportTeachLevelResult (arg = tutorial 1..3, victoryCoin): the victory coins the player won in the scripted
        // match are given (item 10006, as a black-man race's are)
        private object TeachResult(Call call)
        {
            int level, coin;
            if (!int.TryParse(call.Args["arg"], out level) || level < 1 || level > 3
                || !int.TryParse(call.Args["victoryCoin"], out coin) || coin < 0)
            {
                return null;
            }
            var rewards = new List<BagItem> { new BagItem { id = 10006, quantity = coin } };
            return Rewarded(call.Player.Data, rewards, null, new LevelCompleteResult { Message = string.Empty });
        }
    }
}
