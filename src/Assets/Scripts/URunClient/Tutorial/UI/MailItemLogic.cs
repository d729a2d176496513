/*
 * Renders one mail row (sender icon, name, description, relative time and one reward preview) and
 * handles its buttons. Init fills the UI and wires clicks by mail kind: friend-request mails use
 * accept/refuse, friend mails claim directly, and system mails open a content menu that calls back
 * into the claim path. Claiming goes to the REST client and friend actions to the TCP client.
 * After a successful claim, accept or refuse, the owner's callback receives this row.
 */
using UnityEngine;
using System.Linq;
using RalbeTia.Models;
using Spark;
using RalbeTia;

/// <summary>
/// Init must run before any click handler, because the handlers read _mailId, MailItemData and
/// _onMailOpen.
/// </summary>
public class MailItemLogic : MonoBehaviour
{
    public UI2DSprite ImgHead;
    public UI2DSprite ImgHP;
    public UILabel TxtName;
    public UILabel TxtDesc;
    public UILabel TxtTime;
    public BoxCollider BtnAccept;
    public BoxCollider BtnRefuse;
    public BoxCollider BtnItem;

    [HideInInspector]
    public MailItemData MailItemData;

    private int _mailId;
    /// <summary>
    /// Owner callback, invoked with this row only after a successful claim, accept or refuse; it is
    /// never invoked on failure.
    /// </summary>
    private System.Action<MailItemLogic> _onMailOpen;
    /// <summary>
    /// Chooses the daily-stamina endpoint instead of openOneMail in GetMailItem.
    /// </summary>
    private bool _isDailyHpMail = false;

    public void Init(MailItemData data, System.Action<MailItemLogic> onMailOpen)
    {
        MailItemData = data;
        _mailId = data.mailId;
        _onMailOpen = onMailOpen;
        // BtnAccept gates both listeners, so prefabs that have BtnAccept are expected to also have
        // BtnRefuse.
        if (BtnAccept != null)
        {
            UIEventListener.Get(BtnAccept.gameObject).onClick = BtnAcceptClicked;
            UIEventListener.Get(BtnRefuse.gameObject).onClick = BtnRefuseClicked;
        }
        ImgHead.sprite2D = data.icon; 
        TxtName.text = data.userName;
        // Ids below 10000 build the description from type and title; other ids show desc as is.
        if (data.mailId < 10000)
        {
            switch (data.type)
            {
                case 1://排位赛
                    TxtDesc.text = "排位赛奖励";
                    break;
                case 2: //带标题的通用邮件
                    TxtDesc.text = data.title;
                    break;
                default:
                    TxtDesc.text = data.title == null ? "祝你一帆风顺，请继续加油跑酷" : data.title;
                    break;
            }
        }
        else
        {
            TxtDesc.text = data.desc;
        }

        TxtTime.text = GetMessageTime(data.timeSec);

        if (data.mailId == 12306)//体力邮件固定ID
        {
            _isDailyHpMail = true;
        }
        // MailItemDataBeFriend rows only get the accept/refuse wiring above; only
        // MailItemDataFriend gets a claim click and a reward preview.
        if (data is MailItemDataFriend || data is MailItemDataBeFriend)
        {
            if (data is MailItemDataFriend)
            {
                if (BtnItem)
                {
                    UIEventListener.Get(BtnItem.gameObject).onClick = (btn) => { GetMailItem(); };
                }
                // The reward count label is the first child of ImgHP, for example "x5" when
                // rewardNum[0] is 5.
                ImgHP.transform.GetChild(0).GetComponent<UILabel>().text = "x" + data.rewardNum[0].ToString();
                ImgHP.sprite2D = data.itemIcon[0];
            }
        }
        // 系统消息
        else
        {
            //最多显示1个
            UIEventListener.Get(BtnItem.gameObject).onClick = ShowMailContent;
            if (data.itemIcon.Count > 0)
            {
                // The loop bound is capped at 1, so only the first icon and count are shown even
                // when there are several rewards.
                for (int i = 0, loop = Mathf.Min(1, data.itemIcon.Count); i < loop; i++)
                {
                    ImgHP.sprite2D = data.itemIcon[i];
                    ImgHP.transform.GetChild(0).GetComponent<UILabel>().text = "x" + data.rewardNum[i].ToString();
                }
            }

            if (data.mailId == 12306)//体力邮件固定ID
            {
                _isDailyHpMail = true;
            }
        }
    }

    /// <summary>
    /// 显示邮件内容
    /// </summary>
    private void ShowMailContent(GameObject btn)
    {
        MailContentMenu menu = SparkSingleton<UIManager>.Instance.popMenu<MailContentMenu>("MailContentMenu", true);
        menu.Init(MailItemData, GetMailItem);
    }

    /// <summary>
    /// 领取邮件物品
    /// </summary>
    private void GetMailItem()
    {
        if (_isDailyHpMail)
        {
            // The daily-stamina request takes no mail id; the fixed id only selects this branch.
            StartCoroutine(SparkSingleton<URRestClient>.Instance.getDailyHp((result) =>
            {
                if (result.Success)
                {
                    // Currencies and special items are applied to UserData before the trophies
                    // menu opens.
                    UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                    UserData.Instance.processSpecialItems(result.Rewards, result.Equips);

                    TrophiesMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
                    menu.toSelectLevel = false;
                    menu.setTrophies(result.Rewards, result.Equips, 0);
                    if (_onMailOpen != null)
                    {
                        _onMailOpen(this);
                    }
                }
                else
                {
                    CommonMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                    menu.setText(result.Message);
                }
            }));
        }
        else
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.openOneMail(_mailId, (result) =>
            {
                // This friend-stamina update runs before result.Success is checked. First throws
                // when no reward has id 10008, and the empty catch leaves friendHp unchanged in
                // that case.
                if (this.MailItemData is MailItemDataFriend && (this.MailItemData as MailItemDataFriend).mailType == 10)//好友赠送体力
                {
                    try
                    {
                        UserData.Instance.friendHp += (short)result.Rewards.First(r => r.id == 10008).quantity;
                    }
                    catch (System.Exception)
                    {
                    }
                }
                if (result.Success)
                {
                    UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                    UserData.Instance.processSpecialItems(result.Rewards, result.Equips);

                    TrophiesMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
                    menu.toSelectLevel = false;
                    menu.setTrophies(result.Rewards, result.Equips, 0);

                    if (_onMailOpen != null)
                    {
                        _onMailOpen(this);
                    }
                }
                else
                {
                    CommonMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                    menu.setText(result.Message);
                }
            }));
        }
    }

    private void BtnAcceptClicked(GameObject btn)
    {
        // The mail id is passed as the friend's uint id, and the same id is used to look up the
        // local relation.
        StartCoroutine(URTCPClient.Instance.acceptFriend((uint)_mailId, (suc, result) =>
            {
                FriendRelation friendData = UserDataExt.GetFriendRelation((uint)_mailId);
                SparkLog.Log("[UIShowMailItemBeFriend],Agree friend,result:" + result);
                // If the request fails or no local relation exists, nothing changes and the owner
                // is not notified.
                if (!suc || friendData == null)
                {
                    return;
                }
                // A relation value of 1 is written on accept, along with the returned data.
                friendData.relation = 1;
                friendData.data = result;

                //发送委托事件
                if (_onMailOpen != null)
                {
                    _onMailOpen(this);
                }
            }));
        // The ranking refresh starts right away and does not wait for the accept to finish.
        StartCoroutine(PlayerRankManager.Instance.GetFriendRankingList());
    }

    private void BtnRefuseClicked(GameObject btn)
    {
        StartCoroutine(URTCPClient.Instance.removeFriend((uint)_mailId, (suc, result) =>
            {
                if (result.Success)
                {
                    FriendRelation friendData = UserDataExt.GetFriendRelation((uint)_mailId);
                    // A relation value of 3 is written on refuse.
                    friendData.relation = 3;

                    if (_onMailOpen != null)
                    {
                        _onMailOpen(this);
                    }
                }
                else
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                }
            }));
    }

    //显示邮件时间
    private string GetMessageTime(int timeSec)
    {
        // Integer division truncates, so 86399 seconds is 0 days and drops to the hours check,
        // giving 23 hours.
        int days = timeSec / 86400;
        if (days > 0)
        {
            return days.ToString() + "天前";
        }
        int hours = timeSec / 3600;
        if (hours > 0)
        {
            return hours.ToString() + "小时前";
        }
        int minutes = timeSec / 60;
        if (minutes > 0)
        {
            return minutes.ToString() + "分钟前";
        }

        // Zero and negative inputs also end here, because every quotient is then 0 or below.
        return "刚刚";
    }
}
