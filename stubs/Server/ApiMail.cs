using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;

namespace GameServer
{
    // The mails' REST requests (MailMenu and its items): taking the attachments of one mail, or of every friend's mail.
    // The mails themselves come over TCP (Social.cs).
    public partial class Server
    {
        // the new player's welcome mail from the system (sender below 10000): 200 gold and 20 diamonds
        private static readonly int[] WelcomeItems = { 10000, 200, 10001, 20 };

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
                return new RewardResult { Success = false, Message = "邮件不存在或已领取" };
            }
            mails.RemoveAll(taken.Contains);
            return GiveAttachments(call.Player.Data, taken);
        }

        // the attachments (pairs of item id, count) to the player: gold, diamonds, energy and friend hp (stamina, also
        // counted in today's friendHp) to the resources, any other item to the items
        private static RewardResult GiveAttachments(UserData user, List<MailListData> mails)
        {
            RewardResult result = new RewardResult { Success = true, Rewards = new List<BagItem>(), Equips = new List<EquipData>() };
            foreach (MailListData mail in mails)
            {
                for (int i = 0; i + 1 < mail.items.Count; i += 2)
                {
                    int item = mail.items[i];
                    int count = mail.items[i + 1];
                    if (item == 10000)
                    {
                        user.gold += count;
                    }
                    else if (item == 10001)
                    {
                        user.diamond += count;
                    }
                    else if (item == 10005)
                    {
                        user.energy += count;
                    }
                    else if (item == 10008)
                    {
                        user.hp += count;
                        user.friendHp += (short)count;
                    }
                    else
                    {
                        ItemData owned = user.Items.FirstOrDefault(d => d.itemId == item);
                        if (owned == null)
                        {
                            owned = new ItemData { itemId = item };
                            user.Items.Add(owned);
                        }
                        owned.count += count;
                    }
                    result.Rewards.Add(new BagItem { id = item, quantity = count });
                }
            }
            result.Gold = user.gold;
            result.Diamond = user.diamond;
            result.Energy = user.energy;
            result.Stamia = user.hp;
            return result;
        }
    }
}
