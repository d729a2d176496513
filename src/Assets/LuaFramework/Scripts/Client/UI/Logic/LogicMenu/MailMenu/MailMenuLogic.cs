/*
 * Builds a three-tab mail menu. Tab 0 holds system mails, tab 1 holds mails from other players
 * that carry items, and tab 2 holds pending friend requests. onStart hides the row templates,
 * fills _mailDataList from UserData through GetAllMail, sets the count badges and shows tab 0.
 * OnClick either switches tabs or claims every tab-1 mail, and ShowMailItem moves the selected
 * tab's rows into its grid. Opening one mail or claiming all removes each affected mail from
 * UserData, from _mailDataList and from _mailItemList, which keeps the data and row lists for a
 * tab in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using Event = UnityEngine.Event;
using Spark;

public class MailMenuLogic : URMenuBase
{
    /// <summary>
    /// Indexed by tab. The selected tab's background is hidden, and the first child of each
    /// background's parent is the tab label that UpdateTabText recolours and OnClick moves.
    /// </summary>
    public UI2DSprite[] TabBgs;
    /// <summary>
    /// Count badges, one per tab and in the same order as _mailDataList; the first child of each
    /// badge holds the UILabel that onStart collects into _msgNumList.
    /// </summary>
    public GameObject[] MsgNums;
    public UIScrollView ScrollViewBig;
    public UIScrollView ScrollViewSmall;
    public UIGrid GridBig;
    public UIGrid GridSmall;
    /// <summary>
    /// Row templates indexed by tab. They are hidden in onStart and cloned by ShowMailItem.
    /// </summary>
    public MailItemLogic[] MailItemPrefs;
    public UIButton BtnGetHP;
    public UIButton BtnGetBox;
    /// <summary>
    /// Local X of a tab label when its tab is not selected; PosXSelect is used for the selected
    /// tab.
    /// </summary>
    public float PosXUnSelect;
    public float PosXSelect;

    /// <summary>
    /// Starts at 0, the tab shown by onStart, so a first click on tab 0 returns early in OnClick.
    /// </summary>
    private int _lastSelectIndex;
    private List<UILabel> _msgNumList = new List<UILabel>();

    /// <summary>
    /// Mail data per tab: 0 system mails, 1 player mails, 2 friend requests.
    /// </summary>
    private List<List<MailItemData>> _mailDataList = new List<List<MailItemData>>()
    {
        new List<MailItemData>(), new List<MailItemData>(), new List<MailItemData>()
    };
    /// <summary>
    /// Rows created for each tab, filled by ShowMailItem and trimmed by OnMailOpen and
    /// OpenAllFriendMail.
    /// </summary>
    private List<List<MailItemLogic>> _mailItemList = new List<List<MailItemLogic>>()
    {
        new List<MailItemLogic>(), new List<MailItemLogic>(), new List<MailItemLogic>()
    }; 

    public override void onStart()
    {
        base.onStart();

        foreach (var mailItemLogic in MailItemPrefs)
        {
            mailItemLogic.gameObject.SetActive(false);
        }
        GetAllMail();
        foreach (var obj in MsgNums)
        {
            _msgNumList.Add(obj.transform.GetChild(0).GetComponent<UILabel>());
            // After the Add, Count-1 is the index of the current badge, so badge i shows the size
            // of _mailDataList[i]. A fourth entry in MsgNums would index past the three lists.
            var num = _mailDataList[_msgNumList.Count-1].Count;
            _msgNumList[_msgNumList.Count-1].text = num.ToString();
            // The first badge is always hidden because tab 0 starts selected; the other badges
            // show only when their tab has mail.
            if (_msgNumList.Count > 1)
            {
                if (num > 0)
                {
                    obj.SetActive(true);
                }
                else
                {
                    obj.SetActive(false);
                }
            }
            else
            {
                obj.SetActive(false);
            }
        }
        // _lastSelectIndex is also 0 here, so the same label is reset and then highlighted.
        UpdateTabText(0);

        ShowMailItem(0);
        // The parent of the claim buttons is shown only while tab 1 is selected.
        BtnGetHP.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mails whose sender is below 10000 go to tab 0 and all others go to tab 1; friend relations
    /// with relation 0 then go to tab 2. An exception is logged and stops filling any lists not yet
    /// reached.
    /// </summary>
    private void GetAllMail()
    {
        try
        {
            var mailList = UserData.Instance.mailList;

            Sprite icon;
            List<Sprite> sprites = new List<Sprite>();
            for (int i = 0; i < mailList.Count; i++)
            {
                // Age in seconds since the mail's time. A negative result (mail time ahead of the
                // client clock) is clamped to 1.
                int unixTime = (int)ClientTime.Now.DataTime2UnixTime() - mailList[i].time;
                unixTime = unixTime < 0 ? 1 : unixTime;
                //系统邮件
                if (mailList[i].sender < 10000)
                {
                    icon = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon("Judgement");
                    bool isHero = false;
                    sprites = new List<Sprite>();
                    var numList = new List<int>();
                    var itemList = new List<int>();
                    if (mailList[i].items != null)
                    {
                        // items is a flat list of pairs: even indexes are item ids and odd indexes
                        // are counts. For example, [1001, 5, 2002, 1] gives itemList [1001, 2002],
                        // one sprite for each id, and numList [5, 1].
                        for (var j = 0; j < mailList[i].items.Count; j++)
                        {
                            if (j % 2 == 0)
                            {
                                itemList.Add(mailList[i].items[j]);
                                sprites.Add(ItemConfig.Instance.GetItemSprite(mailList[i].items[j].ToString(), ref isHero));
                            }
                            else
                            {
                                numList.Add(mailList[i].items[j]);
                            }
                        }
                    }

                    // type only chooses the sender name and stored type. Types other than 1 and 2
                    // fall to default and are stored as type 0, and the type 1 entry sets no
                    // title.
                    switch (mailList[i].type)
                    {
                        default:
                            _mailDataList[0].Add(new MailItemData
                            {
                                mailId =(int)mailList[i].id,
                                icon = icon,
                                userName = "精卫",
                                timeSec = unixTime,
                                itemId = itemList,
                                itemIcon = sprites,
                                rewardNum = numList,
                                title = mailList[i].title,
                                desc =
                                    string.IsNullOrEmpty(mailList[i].content) ? "祝你一帆风顺，请继续加油" : mailList[i].content,
                                type = 0
                            });
                            break;
                        case 1:
                            _mailDataList[0].Add(new MailItemData
                            {
                                mailId = (int)mailList[i].id,
                                icon = icon,
                                userName = "全员加速中排位赛管理组",
                                timeSec = unixTime,
                                itemId = itemList,
                                itemIcon = sprites,
                                rewardNum = numList,
                                desc =
                                    string.IsNullOrEmpty(mailList[i].content) ? "祝你一帆风顺，请继续加油" : mailList[i].content,
                                type = 1
                            });
                            break;
                        case 2:
                            _mailDataList[0].Add(new MailItemData
                            {
                                mailId = (int)mailList[i].id,
                                icon = icon,
                                userName = "全员加速中运营团队",
                                timeSec = unixTime,
                                itemId = itemList,
                                itemIcon = sprites,
                                rewardNum = numList,
                                title = mailList[i].title,
                                desc =
                                    string.IsNullOrEmpty(mailList[i].content) ? "祝你一帆风顺，请继续加油" : mailList[i].content,
                                type = 2
                            });
                            break;
                    }
                }
                else
                {
                    // Player mails keep counts and sprites but no item id list.
                    icon = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon("HeroGrass");
                    bool isHero = false;
                    sprites = new List<Sprite>();
                    var numList = new List<int>();
                    if (mailList[i].items != null)
                    {
                        for (var j = 0; j < mailList[i].items.Count; j++)
                        {
                            if (j % 2 == 0)
                            {
                                sprites.Add(ItemConfig.Instance.GetItemSprite(mailList[i].items[j].ToString(), ref isHero));
                            }
                            else
                            {
                                numList.Add(mailList[i].items[j]);
                            }
                        }
                    }

                    // For types 10 and 11 the text uses numList[0], so these mails need at least
                    // one item pair; without one, the exception goes to the catch below and
                    // loading stops.
                    _mailDataList[1].Add(new MailItemDataFriend
                    {
                        mailId = (int)mailList[i].id,
                        icon = icon,
                        userName = mailList[i].name,
                        timeSec = unixTime,
                        rewardNum = numList,
                        desc = mailList[i].type == 10 || mailList[i].type == 11
                            ? string.Format("好友送你{0}点体力", numList[0])
                            : "好友送你一个宝箱",
                        itemIcon = sprites,
                        mailType = mailList[i].type
                    });
                }
            }

            List<FriendRelation>  friendList= UserData.Instance.friendList.list;
            // With no friend list, tab 2 stays empty while tabs 0 and 1 are already filled.
            if (friendList == null)
            {
                Debug.Log("friend list is null");
                return;
            }

            //好友请求
            for (var i = 0; i < friendList.Count; i++)
            {
                // Only relation 0 entries become requests. Their mailId is the friend id, and
                // OnMailOpen passes it to RemoveMail.
                if (friendList[i].relation == 0)
                {
                    var unixTime = (int)ClientTime.Now.DataTime2UnixTime() - friendList[i].time;
                    icon = URExtensions.GetPlayerFace((int) friendList[i].friend);
                    var userName = friendList[i].data.name;

                    _mailDataList[2].Add(new MailItemDataBeFriend()
                    {
                        mailId = (int)friendList[i].friend,
                        icon = icon,
                        userName = userName,
                        timeSec = unixTime,
                        desc = "希望与你成为好友"
                    });
                }
            }

        }
        catch (Exception e)
        {
            Spark.SparkLog.LogError(e.Message + e.StackTrace);
        }
    }

    /// <summary>
    /// The claim buttons route to OpenAllFriendMail. Any other button is a tab whose GameObject
    /// name is its index, and a name that is not a number makes Convert.ToInt32 throw.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        if (btn == BtnGetBox.gameObject || btn == BtnGetHP.gameObject)
        {
            OpenAllFriendMail();
            return;
        }
        
        var index = Convert.ToInt32(btn.name);
        // Clicking the tab that is already selected does nothing.
        if (index == _lastSelectIndex)
            return;
        // Called before _lastSelectIndex changes so that it can reset the previous tab's label.
        UpdateTabText(index);
        _lastSelectIndex = index;
        for (int i = 0; i < TabBgs.Length; i++)
        {
            //Select
            if (i == index)
            {
                TabBgs[i].gameObject.SetActive(false);
                Transform trans = btn.transform.GetChild(0);
                trans.localPosition = new Vector3(PosXSelect, trans.localPosition.y, trans.localPosition.z);
                MsgNums[i].SetActive(false);
                // The claim buttons appear only when tab 1 is the selected tab.
                BtnGetHP.transform.parent.gameObject.SetActive(1 == i);
                if (_mailDataList[1].Count == 0)
                {
                    BtnGetHP.gameObject.BeGray(false);
                    BtnGetBox.gameObject.BeGray(false);
                }
                ShowMailItem(i);
            }
            else
            {
                TabBgs[i].gameObject.SetActive(true);
                // For unselected tabs the label is reached through the background's parent,
                // because btn is the clicked tab.
                Transform trans = TabBgs[i].transform.parent.GetChild(0);  
                trans.localPosition = new Vector3(PosXUnSelect, trans.localPosition.y, trans.localPosition.z);
                // Badges of the other tabs are refreshed from the current counts, so mails opened
                // meanwhile are reflected.
                if (_mailDataList[i].Count > 0)
                {
                    MsgNums[i].SetActive(true);
                    _msgNumList[i].text = _mailDataList[i].Count.ToString();
                }
                else
                {
                    MsgNums[i].SetActive(false);
                }
            }
        }
    }

    private void ShowMailItem(int tabIndex)
    {
        // Tab 1 uses the small grid and scroll view; tabs 0 and 2 use the big ones.
        var grid = tabIndex == 1 ? GridSmall : GridBig;
        var scorllView = tabIndex == 1 ? ScrollViewSmall : ScrollViewBig;
        // Rows in both grids are moved to the grid's parent and hidden, leaving only the selected
        // tab's rows visible after the re-add below.
        List<Transform> list = GridBig.GetChildList();
        foreach (Transform t in list)
        {
            t.parent = GridBig.transform.parent;
            t.gameObject.SetActive(false);
            grid.RemoveChild(t);
        }
        list = GridSmall.GetChildList();
        foreach (Transform t in list)
        {
            t.parent = GridSmall.transform.parent;
            t.gameObject.SetActive(false);
            grid.RemoveChild(t);
        }

        // Rows are cloned only while the tab has none; later visits reuse the stored rows. After a
        // claim-all clears both lists, this rebuilds from the now-empty data.
        if (_mailItemList[tabIndex].Count == 0)
        {
            for (var i = 0; i < _mailDataList[tabIndex].Count; i++)
            {
                var go = MailItemPrefs[tabIndex].gameObject.Clone();
                var mailItem = go.GetComponent<MailItemLogic>();
                // OnMailOpen is the callback through which a row reports that it was opened.
                mailItem.Init(_mailDataList[tabIndex][i], OnMailOpen);
                go.SetActive(true);
                grid.AddChild(go.transform);
                go.transform.localScale = Vector3.one;
                // Dragging a row scrolls the scroll view of its own tab.
                go.GetComponent<UIDragScrollView>().scrollView = scorllView;
                _mailItemList[tabIndex].Add(mailItem);
            }
        }
        else
        {
            foreach (var mailItemLogic in _mailItemList[tabIndex])
            {
                mailItemLogic.gameObject.SetActive(true);
                grid.AddChild(mailItemLogic.transform);
            }
        }

        // The scroll view is reset before the grid lays out its new children.
        scorllView.ResetPosition();
        grid.Reposition();
    }

    private void OnMailOpen(MailItemLogic logic)
    {
        // The subtype of the data decides the grid: friend mails use the small grid and all other
        // mails use the big one.
        var grid = logic.MailItemData is MailItemDataFriend ? GridSmall : GridBig;
        var scortview = logic.MailItemData is MailItemDataFriend ? ScrollViewSmall : ScrollViewBig;

        int tabIndex = 0;
        if (logic.MailItemData is MailItemDataFriend)
            tabIndex = 1;
        if (logic.MailItemData is MailItemDataBeFriend)
            tabIndex = 2;
        // The mail is removed from UserData and from both per-tab lists before its row is
        // destroyed.
        UserDataExt.RemoveMail(logic.MailItemData.mailId);
        _mailDataList[tabIndex].Remove(logic.MailItemData);
        _mailItemList[tabIndex].Remove(logic);
        grid.RemoveChild(logic.transform);
        // Sets a flag so the grid lays itself out again without the removed row.
        grid.repositionNow = true;
        Destroy(logic.gameObject);
    }

    private void OpenAllFriendMail()
    {
        // Nothing is sent when tab 1 has no mail.
        if (_mailDataList[1].Count == 0)
        {
            return;
        }
        StartCoroutine(SparkSingleton<URRestClient>.Instance.openAllFriendMail(result =>
        {
            if (result.Success)
            {
                // On success the returned gold, diamond, energy and stamina go to the top bar, and
                // the rewards are shown in a popup.
                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                var logic = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
                logic.toSelectLevel = false;
                logic.setTrophies(result.Rewards, result.Equips);

                // Every tab-1 row is destroyed, walking backwards over the list.
                for (var i = _mailItemList[1].Count-1; i >=0 ; i--)
                {
                    Destroy(_mailItemList[1][i].gameObject);
                }

                // Each claimed mail is removed from UserData by its id before the lists are
                // cleared.
                for (int i = _mailDataList[1].Count - 1; i >= 0; i--)
                {
                    UserDataExt.RemoveMail(_mailDataList[1][i].mailId);
                }
                _mailItemList[1].Clear();
                _mailDataList[1].Clear();
                // Both lists are already empty, so this only clears the grid for tab 1.
                ShowMailItem(1);
            }
            else
            {
                // On failure the server's message is shown in a popup, and the mails and rows stay
                // in place.
                var logic = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                logic.setText(result.Message);
            }
        }));
    }

    private void UpdateTabText(int tabIndex)
    {
        //select color
        UILabel label = null;
        // The range check guards only the previous index when resetting its label to white with a
        // dark outline; tabIndex itself is not checked.
        if (_lastSelectIndex >= 0 && _lastSelectIndex <= 2)
        {
            label = TabBgs[_lastSelectIndex].transform.parent.GetChild(0).GetComponent<UILabel>();
            label.color = Color.white;
            label.effectColor = new Color(39f / 255, 15f / 255, 0);
        }

        label = TabBgs[tabIndex].transform.parent.GetChild(0).GetComponent<UILabel>();
        label.color = new Color(92f / 255, 26f / 255, 22f / 255);
        label.effectColor = new Color(242f / 255, 218f / 255, 218f / 255);
    }
}
