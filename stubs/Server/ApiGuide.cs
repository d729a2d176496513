// Stand-in for the REST API of the naming after the tutorial (SettingNameMenu); the guides' reports (api/guide) are in
// Api.cs.
using System.Linq;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        private void AddGuideHandlers()
        {
            api["api/createchar"] = CreateChar;
        }

        // setPlayerName (name, avatar): a name that is empty, holds a word of the nameForbidden table or is another
        // player's is refused; else the player takes it (the record keeps no avatar: the client keeps its choice)
        private object CreateChar(Call call)
        {
            string name = call.Args["name"];
            if (name == null || call.Args["avatar"] == null)
            {
                return null;
            }
            name = name.Trim();
            string[] forbidden = ((string)tables.Table("nameForbidden")["name"]).ToLower().Split('、');
            if (name.Length == 0 || forbidden.Any(word => name.ToLower().Contains(word)))
            {
                return new CommonResult { Success = false, Message = "用户名无效" };
            }
            if (players.Values.Any(p => p != call.Player && p.Data.name == name))
            {
                return new CommonResult { Success = false, Message = "这个名字已被使用" };
            }
            call.Player.Data.name = name;
            return new CommonResult { Success = true };
        }

        // the record of a passport, signed in as the center does on its first sign-in (for checks that set a player's
        // state before the client signs in)
        public UserData Record(string passport)
        {
            lock (sync)
            {
                return SignIn(passport).Data;
            }
        }
    }
}
