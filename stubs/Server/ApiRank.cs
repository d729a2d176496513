// Stand-in for the player-info REST requests (PlayerInfomationLogic and its menus); the ranking lists and the player
// details are in Api.cs, the friends and hearts over TCP (Social.cs).
using System.Linq;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        // a rename after the first costs this many diamonds (RenameConfirmMenuLogic)
        private const int RenameDiamonds = 50;

        private void AddRankHandlers()
        {
            api["api/userdata/rename"] = Rename;
        }

        // updateUserName (newName): an empty name, or one holding a word of the nameForbidden table, is refused; the
        // first rename is free, a later one takes its diamonds
        private object Rename(Call call)
        {
            string name = call.Args["newName"];
            if (name == null)
            {
                return null;
            }
            UserData user = call.Player.Data;
            string[] forbidden = ((string)tables.Table("nameForbidden")["name"]).ToLower().Split('、');
            if (name.Trim().Length == 0)
            {
                return Refuse("名字不能为空");
            }
            if (forbidden.Any(word => name.ToLower().Contains(word)))
            {
                return Refuse("用户名无效");
            }
            if (user.isRename && user.diamond < RenameDiamonds)
            {
                return Refuse("钻石不足");
            }
            if (user.isRename)
            {
                Pay(user, 10001, RenameDiamonds);
            }
            user.name = name;
            user.isRename = true;
            return new CommonResult { Success = true };
        }
    }
}
