// Stand-in for the REST API of the PVP races whose entry takes stamina, as their menus show and ask for it: the prop
// battle (type 5, FightingMenu) and the black-man race (type 6, the UltimateGame menu's matching,
// BlackManMatchingMenu); refused without. Their results are api/pvpresult's (ApiPvpLobby.cs).
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        private void AddStaminaRaceHandlers()
        {
            Handler enter = api["api/gamelevel"];
            api["api/gamelevel"] = call => call.Args["pvpType"] == "5" || call.Args["pvpType"] == "6"
                ? EnterStaminaRace(call, enter) : enter(call);
        }

        // enterPVP (pvpType = 5: ten stamina for each of the first three brawls, one after them; 6: one stamina); then
        // the answer of any PVP entry, the stamina left
        private object EnterStaminaRace(Call call, Handler enter)
        {
            UserData user = call.Player.Data;
            Stamina(call); // the stamina restored since the last count
            int cost = call.Args["pvpType"] == "5" && user.brawlPlayed < 3 ? 10 : 1;
            if (user.hp < cost)
            {
                return new ResourceResult { Success = false, Message = "体力不足", Stamia = user.hp, Energy = user.energy };
            }
            user.hp -= cost;
            return enter(call);
        }
    }
}
