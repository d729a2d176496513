/*
 * Displays one mail row and handles claiming its rewards. The base setup fills avatar, name,
 * relative time and text, then wires the row's button: friend gift rows claim directly, while
 * other rows open a MailContentMenu that calls back into the claim method. Claiming sends either
 * the daily HP request or the open-mail request, applies gold, diamond, energy, stamina and item
 * rewards to UserData, shows a trophies menu and calls the owner's callback; a failure pops a
 * common menu with the server message. The friend request row replaces setup and uses accept and
 * decline actions.
 */
using UnityEngine;
using System;
using System.Linq;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using Spark;

/// <summary>
/// 好友系统邮件基类 作用及参照daily邮件
/// </summary>
public class UIShowMailItemBase : SparkBehaviour 
{
    public UI2DSprite mUserIcon;
    public UILabel mUserName;
    public UILabel mDes;
    public UILabel mTime;
    //不必改为数组，写死了最大为3
    public UI2DSprite mItemIcon;//邮件中奖励item的icon
    public UILabel rewardNum;
    /// <summary>
    /// Up to three reward slots; each needs an icon sprite as child 0 and a count label as child 1.
    /// </summary>
    public GameObject[] RewardItems;
    /// <summary>
    /// Owner's callback, called with this row after a successful claim, accept or decline.
    /// </summary>
    protected Action<UIShowMailItemBase> OnMaiGet;
    private MailItemData _mailItemData;
    private bool _isDailyHpMail;//标明是否是DailyHp邮件

    public int mailId { get; set; }

    /// <summary>
    /// Must run before any click, since claiming reads the stored mail data and id.
    /// </summary>
    public virtual void InitItem(MailItemData data, Action<UIShowMailItemBase> onMaiGet)
    {
        _mailItemData = data;
        mailId = data.mailId;
        OnMaiGet = onMaiGet;//回调函数 领取邮件奖励
        mUserIcon.sprite2D = data.icon;
        mUserName.text = data.userName;
        mTime.text = GetMessageTime(data.timeSec);
        mDes.text = data.desc;

        //好友系统邮件的按钮  
        if (this is UIShowMailItemFriend || this is UIShowMailItemBeFriend)
        {
            EventDelegate.Add(this.GetComponent<UIButton>().onClick, GetMailItem);
            if(this is UIShowMailItemFriend)
            {
                // One reward shows its icon and count; more than one shows x1 and leaves the icon
                // as is; none leaves both unchanged.
                if(data.itemIcon.Count==1)
                {
                    rewardNum.text = "x" + data.rewardNum[0].ToString();
                    mItemIcon.sprite2D = data.itemIcon[0];
                }
                if(data.itemIcon.Count>1)
                {
                    rewardNum.text = "x1";
                }
            }
        }
        else
        {
            //除开好友系统邮件的其他按钮(Daily,活动等)点击后显示邮件详情
            EventDelegate.Add(this.GetComponent<UIButton>().onClick, ShowMailContent);
            if (data.itemIcon.Count > 0)
            {
                // At most three rewards are shown, one per RewardItems slot; rewardNum needs at
                // least as many entries as are shown.
                int loop = Mathf.Min(3, data.itemIcon.Count);
                for (int i = 0; i < loop; i++)
                {
                    RewardItems[i].transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = data.itemIcon[i];
                    RewardItems[i].transform.GetChild(1).GetComponent<UILabel>().text = data.rewardNum[i].ToString();
                    RewardItems[i].SetActive(true);
                }
            }

            //标明DailyHp 
            if(data.mailId==12306)
            {
                _isDailyHpMail = true;
            }
        }
    }

    /// <summary>
    /// 显示邮件详情
    /// </summary>
    private void ShowMailContent()
    {
        // Opens the detail menu and hands it GetMailItem as its claim callback.
        SparkSingleton<UIManager>.Instance.popMenu<MailContentMenu>("MailContentMenu", true).Init(_mailItemData, GetMailItem);
    }
 
    /// <summary>
    /// 领取邮件 :右向按钮
    /// </summary>
    private void GetMailItem()
    {
        // Daily HP mail and other mail use different server calls but handle the result in the
        // same way.
        if(_isDailyHpMail)
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.getDailyHp(rewardResult =>
                {
                    if (rewardResult.Success)
                    {
                        UserData.Instance.processUpperbarItems(rewardResult.Gold, rewardResult.Diamond, rewardResult.Energy, rewardResult.Stamia);
                        UserData.Instance.processSpecialItems(rewardResult.Rewards, rewardResult.Equips);
                        var script = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
                        script.toSelectLevel = false;
                        script.setTrophies(rewardResult.Rewards, null);
                        if (OnMaiGet != null)
                        {
                            OnMaiGet(this);//调用删除函数并刷新数据
                        }
                    }
                    else
                    {
                        var script = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                        script.setText(rewardResult.Message);
                    }
                }));
        }
        else
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.openOneMail(this.mailId, result =>
                {
                    //如果是领取好友邮箱的hp的话就更新userdata的hp
                    if (this is UIShowMailItemFriend && ((MailItemDataFriend)_mailItemData).mailType == (int)MailData.MailType.Hp)
                    {
                        try
                        {
                            UserData.Instance.friendHp += (short)result.Rewards.First(r => r.id == 10008).quantity;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (result.Success)
                    {
                        UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);

                        UserData.Instance.processSpecialItems(result.Rewards, result.Equips);

                        var script = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
                        script.toSelectLevel = false;
                        script.setTrophies(result.Rewards, null);
                        if (OnMaiGet != null)
                        {
                            OnMaiGet(this);
                        }
                    }
                    else
                    {
                        var script = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                        script.setText(result.Message);
                    }
                }));
        }
    }

    /// <summary>
    /// Turns an age in seconds into the largest whole unit: days, hours, minutes or just now.
    /// Example: 90000 seconds gives 1 day, 7200 gives 2 hours, and 59 gives just now.
    /// </summary>
    protected string GetMessageTime(int timeSec)
    {
        int day = timeSec / (60 * 60 * 24);
        if (day > 0)
        {
            return day + "天前";
        }

        int hour = timeSec / (60 * 60);
        if (hour > 0)
        {
            return hour + "小时前";
        }

        int min = timeSec / 60;
        if (min > 0)
        {
            return min + "分钟前";
        }

        return "刚刚";

    }

}

/// <summary>
/// 好友申请邮件
/// </summary>
public class UIShowMailItemBeFriend : UIShowMailItemBase
{
    /// <summary>
    /// Sets only the shared labels and id and wires no button, so accepting or declining goes
    /// through Agree and Disagree.
    /// </summary>
    public override void InitItem(MailItemData data, Action<UIShowMailItemBase> onMaiGet)
    {
        OnMaiGet = onMaiGet;
        mUserIcon.sprite2D = data.icon;
        mUserName.text = data.userName;
        mTime.text = GetMessageTime(data.timeSec);
        mDes.text = data.desc;
        mailId = data.mailId;
    }

    public void Agree()
    {
        // mailId is passed as the friend id to the accept request and to the relation lookup.
        StartCoroutine(URTCPClient.Instance.acceptFriend((uint)mailId, (suc, result) =>
            {
                FriendRelation relation = UserDataExt.GetFriendRelation((uint)mailId);
                SparkLog.Log("[UIShowMailItemBeFriend],Agree friend,result:" + result);
                // Nothing changes when the request fails or the relation is not in local data;
                // otherwise the relation becomes 1 with the returned data and the owner is
                // notified.
                if (!suc || relation == null)
                {
                    return;
                }
                relation.relation = 1;
                relation.data = result;
                if (OnMaiGet != null)
                {
                    OnMaiGet(this);
                }
            }));
        // Runs alongside the accept request, without waiting for it, to reload the friend ranking
        // list.
        StartCoroutine(PlayerRankManager.Instance.GetFriendRankingList());
    }

    public void Disagree()
    {
        StartCoroutine(URTCPClient.Instance.removeFriend((uint)mailId, (suc, result) =>
            {
                if (result.Success)
                {
                    FriendRelation relation = UserDataExt.GetFriendRelation((uint)mailId);
                    // A successful decline sets the local relation to 3 and notifies the owner.
                    relation.relation = 3;
                    if (OnMaiGet != null)
                    {
                        OnMaiGet(this);
                    }
                }
                else
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                }
            }));
    }
}

/// <summary>
/// 好友赠送邮件
/// </summary>
public class UIShowMailItemFriend : UIShowMailItemBase
{
    public GameObject mImgHp;
    public GameObject mImgBox;

    /// <summary>
    /// An overload, not an override, so it runs only when called with MailItemDataFriend; after the
    /// base setup it shows the HP or box image by mail type.
    /// </summary>
    public void InitItem(MailItemDataFriend data, Action<UIShowMailItemBase> onMaiGet)
    {
        base.InitItem(data, onMaiGet);
        mImgHp.SetActive(data.mailType == (int)MailData.MailType.Hp);
        mImgBox.SetActive(data.mailType == (int)MailData.MailType.Box);
    }
}
