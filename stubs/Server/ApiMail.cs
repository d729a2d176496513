// Stand-in for the mails' REST requests (MailMenu and its items): taking the attachments of one mail, or of every
// friend's mail. The mails themselves come over TCP (Social.cs).
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        // the new player's welcome mail from the system (sender below 10000): 200 gold, 20 diamonds and a straw hat
        private static readonly int[] WelcomeItems = { 10000, 200, 10001, 20, 31101, 1 };

        private void AddMailHandlers()
        {
            api["api/mail"] = Mail;
        }

        private MailListData WelcomeMail()
        {
            return new MailListData
            {
                id = ++lastMailId,
                type = (byte)MailType.System,
                sender = 1,
                name = "System",
                time = Now(),
                content = "欢迎来到萌萌快跑",
                items = WelcomeItems.ToList(),
            };
        }

        // openOneMail (mailId): that mail's attachments, the mail gone; openAllFriendMail (action=friend, type): the
        // attachments of every friend's mail (sender 10000 and up), those mails gone
        private object Mail(Call call)
        {
            List<MailListData> mails = call.Player.Mails;
            List<MailListData> taken;
            uint mailId;
            if (uint.TryParse(call.Args["mailId"], out mailId))
            {
                taken = mails.Where(m => m.id == mailId).ToList();
            }
            else if (call.Args["action"] == "friend")
            {
                taken = mails.Where(m => m.sender >= 10000).ToList();
            }
            else
            {
                return null;
            }
            if (taken.Count == 0)
            {
                return Refuse("邮件不存在或已领取");
            }
            mails.RemoveAll(taken.Contains);
            // the attachments are pairs of item id, count; friend hp (10008) is also counted in today's friendHp
            List<BagItem> items = taken.SelectMany(m => Enumerable.Range(0, m.items.Count / 2)
                .Select(i => new BagItem { id = m.items[2 * i], quantity = m.items[2 * i + 1] })).ToList();
            call.Player.Data.friendHp += (short)items.Where(i => i.id == 10008).Sum(i => i.quantity);
            return Rewarded(call.Player.Data, items);
        }
    }
}
