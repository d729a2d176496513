using RalbeTia.Models;

namespace GameServer
{
    // The black-man race (PVP type 6) from the UltimateGame menu's matching (BlackManMatchingMenu): its entry takes a
    // stamina, which that menu asks for before it starts one; its result is api/pvpresult's (ApiPvpLobby.cs).
    public partial class Server
    {
        private void AddBlackRaceHandlers()
        {
            Handler enter = api["api/gamelevel"];
            api["api/gamelevel"] = call => call.Args["pvpType"] == "6" ? EnterBlackRace(call, enter) : enter(call);
        }

        // enterPVP (pvpType = 6): one stamina, refused without; then the answer of any PVP entry, the stamina left
        private object EnterBlackRace(Call call, Handler enter)
        {
            UserData user = call.Player.Data;
            Stamina(call); // the stamina restored since the last count
            if (user.hp < 1)
            {
                return new ResourceResult { Success = false, Message = "体力不足", Stamia = user.hp, Energy = user.energy };
            }
            user.hp--;
            return enter(call);
        }
    }
}
