using UnityEngine;
using System.Collections.Generic;
using RalbeTia;
using Spark;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System.Linq;

/// <summary>
/// Builds the friend, system and friend-request lists once in onStart from UserData. Only one tab's
/// rows exist in the grids at a time.
/// </summary>
public class MailMenu : URMenuBase
{
    /// <summary>
    /// Values match the MailTab indices. None is the starting state, so the first tab selection
    /// always builds rows.
    /// </summary>
    private enum MailType
    {
        Friend,
        System,
        BeFriend,
        None = 3,
    }

    public UIGrid ItemGridFriend;
    public UIGrid ItemGridSystem;
    public GameObject firendPrefab;
    public GameObject systemPrefab;
    public GameObject beFirendPrefab;
    public UILabel firendMailNum;
    public UILabel systemMailNum;
    public UILabel beFirendMailNum;
    public List<UIToggle> MailTab;
    public UILabel mGetHpCount;

    List<MailItemDataFriend> friendMail = new List<MailItemDataFriend>();
    List<MailItemData> systemMail = new List<MailItemData>();
    List<MailItemData> beFriendMail = new List<MailItemData>();

    MailType CurrentType = MailType.None;

    public override void onStart()
    {
        base.onStart();
        // Must run before the counts are set and before a tab is selected, because both read the
        // lists.
        GetAllMail();
        SetMailCount(firendMailNum, friendMail.Count);
        SetMailCount(systemMailNum,systemMail.Count);
        SetMailCount(beFirendMailNum, beFriendMail.Count);
        MailTab[0].value = true;
    }

    /// <summary>
    /// 设置邮件数量
    /// </summary>
    private void SetMailCount(UILabel mailText, int count)
    {
        // A zero count hides the label. Nothing here shows it again, so it stays hidden if the
        // count later rises. 150 shows "99+".
        if (count <= 0)
        {
            mailText.cachedGameObject.SetActive(false);
        }
        else if(count <= 99)
        {
            mailText.text = count.ToString();
        }
        else
        {
            mailText.text = "99+";
        }
    }

    private void GetAllMail()
    {
        try
        {
            List<MailListData> mails = UserData.Instance.mailList; 
            for (int i = 0; i < mails.Count; i++ )
            {
                int time = (int)ClientTime.Now.DataTime2UnixTime() - mails[i].time;
                // A negative difference, where the server time is ahead of the client, is clamped
                // to 1 second and shows as "刚刚". Friend requests below are not clamped.
                time = time < 0 ? 1 : time;
                //系统邮件
                if (mails[i].sender < 10000)
                {
                    Sprite icon = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon("Judgement");
                    bool isExNum = false;//是否为内购物品，道具图标，不是金币
                    List<Sprite> rewardIcons = new List<Sprite>();
                    List<int> rewardNum = new List<int>();
                    List<int> rewardIds = new List<int>();
                    if (mails[i].items != null)
                    {
                        // items is a flat list of pairs: item id at even indices, quantity at odd
                        // ones. [3, 5, 7, 1] gives ids 3 and 7 with counts 5 and 1.
                        for (int j = 0; j < mails[i].items.Count; j++)
                        {
                            if (j % 2 == 0) //物品奖励图标
                            {
                                rewardIds.Add(mails[i].items[j]);
                                rewardIcons.Add(ItemConfig.Instance.GetItemSprite(mails[i].items[j].ToString(), ref isExNum));
                            }
                            else //数量图标
                            {
                                rewardNum.Add(mails[i].items[j]);
                            }
                        }
                    }
                    systemMail.Add(new MailItemData { mailId = (int)mails[i].id, icon = icon, userName = "萌萌快跑运营团队", timeSec = time, rewardNum = rewardNum, desc = string.IsNullOrEmpty(mails[i].content) ? "祝你一帆风顺，请继续加油" : mails[i].content, itemIcon = rewardIcons, itemId = rewardIds });
                }
                //好友邮件
                else
                {
                    Sprite icon = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon("HeroGrass");
                    bool isExNum = false;//是否为内购物品，道具图标，不是金币
                    List<Sprite> rewardIcons = new List<Sprite>();
                    List<int> rewardNum = new List<int>();
                    if (mails[i].items != null)
                    {
                        for (int j = 0; j < mails[i].items.Count; j++)
                        {
                            if (j % 2 == 0) //物品奖励图标
                            {
                                rewardIcons.Add(ItemConfig.Instance.GetItemSprite(mails[i].items[j].ToString(), ref isExNum));
                            }
                            else //数量图标
                            {
                                rewardNum.Add(mails[i].items[j]);
                            }
                        }
                    }
                    // Types 10 and 11 read rewardNum[0]. Such a mail with no items throws, and the
                    // catch below then skips every later mail and all friend requests.
                    friendMail.Add(new MailItemDataFriend { mailId = (int)mails[i].id, icon = icon, userName = mails[i].name, timeSec = time, rewardNum = rewardNum, desc = (mails[i].type == 10 || mails[i].type == 11) ? System.String.Format("好友送你{0}点体力", rewardNum[0]) : "好友送你一个宝箱", itemIcon = rewardIcons, mailType = mails[i].type });
                }
            }

            List<FriendRelation> incomingFriends = RalbeTia.Models.UserData.Instance.friendList.list;
            if (incomingFriends == null)
            {
                // Throwing here skips only the request list. Mail rows already added are kept.
                throw new System.Exception("friend list is null");
            }
            
            for (int i = 0; i < incomingFriends.Count; i++)
            {
                int time = (int)ClientTime.Now.DataTime2UnixTime() - incomingFriends[i].time;
                Sprite icon = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon("HeroGrass");
                string name = incomingFriends[i].data.name;
                //不是发出去的好友申请则不显示
                if (incomingFriends[i].relation == 0)
                {
                    beFriendMail.Add(new MailItemData() { mailId = (int)incomingFriends[i].friend, icon = icon, userName = name, timeSec = time, desc = "希望与你成为好友" });
                }
            }
        }
        catch (System.Exception e)
        {
            SparkLog.LogError(e.Message + e.StackTrace);
        }
    }

    public void OnMailToggleChange()
    {
        // If no toggle in group 1 is active, the index is -1 and no case matches.
        var index = MailTab.IndexOf(UIToggle.GetActiveToggle(1));
        // Reselecting the shown tab keeps the existing rows.
        if ((int)CurrentType == index)
            return;
        CurrentType = (MailType)index;
        switch (index)
        {
            case (int)MailType.Friend:
                InitFriendMail(friendMail);
                break;
            case (int)MailType.System:
                InitSystemMail(systemMail);
                break;
            case (int)MailType.BeFriend:
                InitBeFriendMail(beFriendMail);
                break;
        }
    }

    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable)
        {
            return;
        }
        base.OnClick(btn);

        switch (btn.name)
        {
            case "btnGetHP":
                OpenAllFriendMail();
                break;
            case "btnGetBox":
                OpenAllFriendMail();
                break;
        }
    }

    private void OpenAllFriendMail()
    {
        if (friendMail.Count == 0)
            return;

        // The claim-all buttons act only while the friend tab is showing.
        if ((int)CurrentType == (int)MailType.Friend)
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.openAllFriendMail((result) =>
            {
                if (result.Success)
                {
                    UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                    TrophiesMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
                    menu.toSelectLevel = false;
                    menu.setTrophies(result.Rewards, result.Equips, 0);
                    friendMail.Clear();
                    // This must stay in step with the sender < 10000 split in GetAllMail, or
                    // claimed friend mail would be rebuilt next time.
                    UserData.Instance.mailList.RemoveAll(m => m.sender >= 10000);
                    SetMailCount(firendMailNum, friendMail.Count);
                    // Clears the rows of both grids, not only the friend grid.
                    RemoveAllChild();
                }
                else
                {
                    CommonMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                    menu.setText(result.Message);
                }
            }));
        }

    }

    private void OnFriendMailOpen(UIShowMailItemBase mailItem)
    {
        DeleteMail(friendMail, mailItem.mailId);
        Object.DestroyObject(mailItem.cachedGameObject);
        SetMailCount(firendMailNum, friendMail.Count);
        ItemGridFriend.repositionNow = true;
        // The label shows the remaining gift stamina, capped at 60. With friendHp 45 it shows 15,
        // and above 60 it shows 0.
        mGetHpCount.text = Mathf.Clamp(60 - UserData.Instance.friendHp, 0, 60).ToString();//最多领取60体力
    }

    private void OnSystemMailOpen(UIShowMailItemBase mailItem)
    {
        DeleteMail(systemMail, mailItem.mailId);
        Object.DestroyObject(mailItem.cachedGameObject);
        SetMailCount(systemMailNum, systemMail.Count);
        ItemGridSystem.repositionNow = true;
    }

    private void OnBeFriendMailOpen(UIShowMailItemBase mailItem)
    {
        DeleteMail(beFriendMail, mailItem.mailId);
        Object.DestroyObject(mailItem.cachedGameObject);
        SetMailCount(beFirendMailNum, beFriendMail.Count);
        // Request rows live in ItemGridSystem, as InitBeFriendMail shows.
        ItemGridSystem.repositionNow = true;
    }

    /// <summary>
    /// Removes only the last entry with a matching id. UserDataExt.RemoveMail is called even when
    /// no entry matches.
    /// </summary>
    private void DeleteMail(List<MailItemData> data, int deleteId)
    {
        int count = -1;
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].mailId == deleteId)
            {
                count = i;
            }
        }
        if (count != -1)
        {
            data.RemoveAt(count);
        }

        UserDataExt.RemoveMail(deleteId);
    }

    /// <summary>
    /// This separate overload is needed because List&lt;MailItemDataFriend&gt; does not convert to
    /// List&lt;MailItemData&gt;.
    /// </summary>
    private void DeleteMail(List<MailItemDataFriend> data, int deleteId)
    {
        int count = -1;
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].mailId == deleteId)
            {
                count = i;
            }
        }
        if (count != -1)
        {
            data.RemoveAt(count);
        }

        UserDataExt.RemoveMail(deleteId);
    }

    private void InitFriendMail(List<MailItemDataFriend> data)
    {
        RemoveAllChild();
        ItemGridFriend.transform.parent.gameObject.SetActive(true);
        ItemGridSystem.transform.parent.gameObject.SetActive(false);

        for (int i = 0; i < data.Count; i++)
        {
            GameObject child = firendPrefab.Clone();
            child.SetActive(true);
            ItemGridFriend.AddChild(child.transform);
            // Resets scale after reparenting so each row keeps unit scale under the grid.
            child.transform.localScale = Vector3.one;
            child.GetComponent<UIShowMailItemFriend>().InitItem(data[i], OnFriendMailOpen);
        }
        if (data.Count > 0)
        {
            ItemGridFriend.repositionNow = true;
            ItemGridFriend.Reposition();
        }
    }

    private void InitSystemMail(List<MailItemData> data)
    {
        RemoveAllChild();
        ItemGridFriend.transform.parent.gameObject.SetActive(false);
        ItemGridSystem.transform.parent.gameObject.SetActive(true);

        for (int i = 0; i < data.Count; i++)
        {
            GameObject child = systemPrefab.Clone();
            child.SetActive(true);
            ItemGridSystem.AddChild(child.transform);
            child.transform.localScale = Vector3.one;
            child.GetComponent<UIShowMailItemBase>().InitItem(data[i], OnSystemMailOpen);
        }

        if (data.Count > 0)
        {
            ItemGridSystem.repositionNow = true;
            ItemGridSystem.Reposition();
        }
    }

    private void InitBeFriendMail(List<MailItemData> data)
    {
        RemoveAllChild();
        ItemGridFriend.transform.parent.gameObject.SetActive(false);
        // The request tab reuses the system grid and its container.
        ItemGridSystem.transform.parent.gameObject.SetActive(true);
        for (int i = 0; i < data.Count; i++)
        {
            GameObject child = beFirendPrefab.Clone();
            child.SetActive(true);
            ItemGridSystem.AddChild(child.transform);
            child.transform.localScale = Vector3.one;
            child.GetComponent<UIShowMailItemBeFriend>().InitItem(data[i], OnBeFriendMailOpen);
        }

        if (data.Count > 0)
        {
            ItemGridSystem.repositionNow = true;
            ItemGridSystem.Reposition();
        }
    }

    private void RemoveAllChild()
    {
        int count = ItemGridFriend.GetChildList().Count;
        for (int i = 0; i < count; i++)
        {
            Transform child = ItemGridFriend.transform.GetChild(i);
            ItemGridFriend.RemoveChild(child);
            Destroy(child.gameObject);
        }
        count = ItemGridSystem.GetChildList().Count;
        for (int i = 0; i < count; i++)
        {
            Transform child = ItemGridSystem.transform.GetChild(i);
            ItemGridSystem.RemoveChild(child);
            Destroy(child.gameObject);
        }
    }
}
