using RalbeTia.Models;

namespace GameServer
{
    // The prop-battle race (PVP type 5) from FightingMenu's matching: its entry takes the stamina that menu shows and
    // takes itself, refused without; its result is api/pvpresult's (ApiPvpLobby.cs).
    public partial class Server
    {
        private void AddFightingHandlers()
        {
            Handler enter = api["api/gamelevel"];
            api["api/gamelevel"] = call => call.Args["pvpType"] == "5" ? EnterFighting(call, enter) : enter(call);
        }

        // enterPVP (pvpType = 5): ten stamina for each of the first three brawls, one after them; then the answer of
        // any PVP entry, the stamina left
        private object EnterFighting(Call call, Handler enter)
        {
            UserData user = call.Player.Data;
            Stamina(call); // the stamina restored since the last count
            int cost = user.brawlPlayed < 3 ? 10 : 1;
            if (user.hp < cost)
            {
                return new ResourceResult { Success = false, Message = "体力不足", Stamia = user.hp, Energy = user.energy };
            }
            user.hp -= cost;
            return enter(call);
        }
    }
}
