/*
 * Seven-day sign-in panel. Signed days are stored as the decimal digits of
 * UserData.Instance.checkInData.weekDaysStr, and ActivityManager.daysDruing is the current 1-based
 * day. UpdateData waits for FirstWeekRewardConfig, then draws each day's item with the state from
 * MenuItemState. That call also sets ActivityManager.isAllowToDayActivtiy for today, which decides
 * whether the reward button is grayed; outside popup mode it also switches the next-activity
 * notice. Clicking the reward button sends a sign request for today. On success it updates
 * currencies and items, prepends today's digit to weekDaysStr, redraws and shows the rewards.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spark;
using System;

public class LoginPackageLogic : MenuBase , IPopupMenu
{
    int _targetId;
    public ActivityMenuLogic2 RootParent;
    public bool IsPopup { get; set; }

    public Transform PackageGrid;
    public UILabel mActivityName;
    public UILabel mActivityTime;
    public UILabel txtTips;
    public GameObject RewardBtn;
    public GameObject BtnReturn;
    public GameObject SeventhDayMask;
    public GameObject SeventhDay;
    public GameObject objNoticeNestAct;

    public override void onStart()
    {
        base.onStart();
        // BtnReturn is optional and only wired when assigned, while RewardBtn is required.
        UIEventListener.Get(RewardBtn).onClick = OnBtnRewardClick;
        if (BtnReturn)
        {
            UIEventListener.Get(BtnReturn).onClick = OnBtnReturnClicked;
        }
        // Draws straight away; UpdateData itself waits until the reward config singleton exists.
        StartCoroutine(UpdateData());
    }

    IEnumerator InitData()
    {
        // Fetches sign data only when nothing is cached; a null response closes this menu by the
        // name "LoginPackageLoigc" and opens MainMenu instead of drawing.
        if (ActivityManager.Instance.FirstWeekSignData == null)
        {
            yield return StartCoroutine(URRestClient.Instance.GetFirstWeekSignData((info) => 
            {
                if (info == null)
                {
                    UIManager.Instance.unpopMenu("LoginPackageLoigc");
                    UIManager.Instance.popMenu("MainMenu", true);
                    return;
                }
                ActivityManager.Instance.FirstWeekSignData = info;
                StartCoroutine(UpdateData());
            }));
        }
        else
        {
            StartCoroutine(UpdateData());
        }
    }

    void ResetRedHot()
    {
        // Hides the RedGot child of the reward button.
        RewardBtn.transform.Find("RedGot").gameObject.SetActive(false);
    }

    /// <summary>
    /// Parses each character of str as one digit and compares it to index, e.g. str "321" with
    /// index 2 gives true and with index 4 gives false. A non-digit character makes int.Parse
    /// throw.
    /// </summary>
    bool IsContain(string str, int index)
    {
        bool IsHaving = false;
        for (int i = 0; i < str.Length; ++i)
        {
            if (int.Parse(str[i].ToString()) == index)
            {
                IsHaving = true;
                break;
            }
        }
        return IsHaving;
    }

    ItemState MenuItemState(int index)
    {
        /***********************
        *今天之前 = 已经领取  S_Recevice
        *今天没领取 = 过期  S_Timeout
        *当天领取之后 = TodayComplete S_TodayComplete
        *
        *今天到来 = 可领  S_TodayNULL
        *隔天 = 可领    SNULL
        **********************/
        if (index < ActivityManager.daysDruing)
        {
            // Checks whether the day's digit appears in the decimal form of weekDaysStr, e.g. with
            // weekDaysStr 31 and daysDruing 3, day 1 is received, day 2 timed out and day 3
            // received today.
            if (UserData.Instance.checkInData.weekDaysStr.ToString().Contains(index.ToString()))
            {
                return ItemState.S_Recevice;
            }
            else
            {
                return ItemState.S_Timeout;
            }
        }
        else if (index == ActivityManager.daysDruing )
        {
            if (UserData.Instance.checkInData.weekDaysStr.ToString().Contains(index.ToString()))
            {
                // This flag is a side effect that UpdateData reads after its loop to gray or
                // colour the reward button.
                ActivityManager.isAllowToDayActivtiy = false;
                return ItemState.S_TodayRecevice;
            }
            else 
            {
                ActivityManager.isAllowToDayActivtiy = true;
                return ItemState.S_TodayNULL;
            }
        }
        else 
        {
            // Days after today are shown as not yet available.
            return ItemState.S_NUll;
        }
    }

    IEnumerator UpdateData()
    {
        // Polls once per frame until the config singleton has been created.
        while (FirstWeekRewardConfig.Instance == null)
        {
            yield return null;
        }

        // Config entries are keyed by the zero-based index as a string, while the state uses day i
        // + 1. Entry i draws into child i of PackageGrid.
        for (int i = 0; i < FirstWeekRewardConfig.Instance.Values.Count; ++i)
        {
            if (!IsPopup)
            {
                UIShowSignAwardItem logic = PackageGrid.GetChild(i).gameObject.GetComponent<UIShowSignAwardItem>();
                logic.ShowItemInActivity(i, FirstWeekRewardConfig.Instance[i.ToString()], MenuItemState(i + 1));
            }
            else
            {
                // In popup mode the entry at index 7 goes to the separate SeventhDay object,
                // through the overload that takes only the state.
                if (i != 7)
                {
                    UIShowSignAwardItem logic = PackageGrid.GetChild(i).gameObject.GetComponent<UIShowSignAwardItem>();
                    logic.ShowItemInActivity(i, FirstWeekRewardConfig.Instance[i.ToString()], MenuItemState(i + 1));
                }
                else
                {
                    SeventhDay.GetComponent<UIShowSignAwardItem>().ShowItemInActivity(MenuItemState(i + 1));
                }                
            }
        }

        // Depends on the loop above having called MenuItemState for today's day. If today falls
        // outside the config range, the flag keeps its earlier value.
        if (!ActivityManager.isAllowToDayActivtiy)
        {
            RewardBtn.BeGray(false);
        }
        else
        {
            RewardBtn.BeColours();
        }

        // Notice children by day: child 0 for day 1 and an unsigned day 2; child 1 for a signed
        // day 2, day 3 and an unsigned day 4; child 2 for a signed day 4 and days 5 to 8. Other
        // days leave the notice unchanged.
        if (!IsPopup)
        {
            if (ActivityManager.daysDruing >= 1 && ActivityManager.daysDruing < 2)
            {
                objNoticeNestAct.transform.GetChild(0).gameObject.SetActive(true);
                objNoticeNestAct.transform.GetChild(1).gameObject.SetActive(false);
                objNoticeNestAct.transform.GetChild(2).gameObject.SetActive(false);
            }
            else if (ActivityManager.daysDruing >= 2 && ActivityManager.daysDruing < 4)
            {
                if (ActivityManager.daysDruing == 2)
                {
                    if (UserData.Instance.checkInData.weekDaysStr.ToString().Contains(2.ToString()))
                    {
                        objNoticeNestAct.transform.GetChild(0).gameObject.SetActive(false);
                        objNoticeNestAct.transform.GetChild(1).gameObject.SetActive(true);
                        objNoticeNestAct.transform.GetChild(2).gameObject.SetActive(false);
                    }
                    else
                    {
                        objNoticeNestAct.transform.GetChild(0).gameObject.SetActive(true);
                        objNoticeNestAct.transform.GetChild(1).gameObject.SetActive(false);
                        objNoticeNestAct.transform.GetChild(2).gameObject.SetActive(false);
                    }
                }
                else
                {
                    objNoticeNestAct.transform.GetChild(0).gameObject.SetActive(false);
                    objNoticeNestAct.transform.GetChild(1).gameObject.SetActive(true);
                    objNoticeNestAct.transform.GetChild(2).gameObject.SetActive(false);
                }
            }
            else if (ActivityManager.daysDruing >= 4 && ActivityManager.daysDruing < 9)
            {
                if (ActivityManager.daysDruing == 4)
                {
                    if (UserData.Instance.checkInData.weekDaysStr.ToString().Contains(4.ToString()))
                    {
                        objNoticeNestAct.transform.GetChild(0).gameObject.SetActive(false);
                        objNoticeNestAct.transform.GetChild(1).gameObject.SetActive(false);
                        objNoticeNestAct.transform.GetChild(2).gameObject.SetActive(true);
                    }
                    else
                    {
                        objNoticeNestAct.transform.GetChild(0).gameObject.SetActive(false);
                        objNoticeNestAct.transform.GetChild(1).gameObject.SetActive(true);
                        objNoticeNestAct.transform.GetChild(2).gameObject.SetActive(false);
                    }
                }
                else
                {
                    objNoticeNestAct.transform.GetChild(0).gameObject.SetActive(false);
                    objNoticeNestAct.transform.GetChild(1).gameObject.SetActive(false);
                    objNoticeNestAct.transform.GetChild(2).gameObject.SetActive(true);
                }
            }
        }
    }

    public void OnBtnRewardClick(GameObject obj)
    {
        FirstWeekRequest();
    }

    void OnBtnReturnClicked(GameObject btn)
    {
        unpopMe();
    }
    void FirstWeekRequest()
    {
        // Today's digit already in weekDaysStr means today is signed, so a message is shown and no
        // request is sent.
        if (IsContain(UserData.Instance.checkInData.weekDaysStr.ToString(), ActivityManager.daysDruing))
        {
            URExtensions.PopCommonMenu(UIManager.Instance , "今日已完成签到" , null);
            return;
        }

        StartCoroutine(URRestClient.Instance.SendFirstWeekSignRequest(ActivityManager.daysDruing , (result)=>
        {
            // A null result shows a retry message; a result whose Success is false falls through
            // without any message.
            if (result == null)
            {
                URExtensions.PopCommonMenu(UIManager.Instance, "签到失败，请重试", null);
                return;
            }
            if (result.Success)
            {
                // The same result object is cast to EnergyResult and to StaminaResult to read
                // energy and stamina for the upper bar.
                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, ((EnergyResult)result).Energy, ((StaminaResult)result).Stamia);
                UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);
                // Prepends today's digit to the stored number, e.g. weekDaysStr 21 on day 3
                // becomes int.Parse("321") = 321, so later IsContain and Contains checks see day 3
                // as signed.
                UserData.Instance.checkInData.weekDaysStr = int.Parse(ActivityManager.daysDruing.ToString() + UserData.Instance.checkInData.weekDaysStr.ToString());
                StartCoroutine(UpdateData());
                // As a popup, the menu closes itself by name only after the reward display and
                // level-up check have finished.
                if (IsPopup)
                {
                    ShowRewards(result.Rewards, result.Equips, () =>
                    {
                        UIManager.Instance.unpopMenu("LoginPackageLoigc");
                    });
                }
                else
                {
                    ShowRewards(result.Rewards, result.Equips);
                }
                // Cleared only after a successful sign-in.
                ActivityManager.isNeeedPopup = false;
            }
        }));
    }

    /// <summary>
    /// Uses only the first reward's item type to decide. Types 10, 17, 18 and 26 suppress the
    /// trophy menu unless equips are present, and empty rewards show nothing. The callback only
    /// runs through showRewardGo, so when nothing is shown it is never called.
    /// </summary>
    void ShowRewards(List<BagItem> rewards, List<EquipData> equips, Action callback = null)
    {
        bool IsExitPOPTips = true;
        if (rewards.Count > 0)
        {
            int itemID = rewards[0].id;
            int kind = ItemConfig.Instance.GetItemType(itemID.ToString());
            switch (kind)
            {
                case 10:
                    IsExitPOPTips = false;
                    break;
                case 17:
                    IsExitPOPTips = false;
                    break;
                case 18:
                    IsExitPOPTips = false;
                    break;
                case 26:
                    IsExitPOPTips = false;
                    break;
            }
            if (IsExitPOPTips || equips.Count >0)
            {
                UIManager.Instance.StartCoroutine(showRewardGo(rewards, equips, callback));
            }
        }
    }

    /// <summary>
    /// Shows the trophy menu, waits for it to close, runs the level-up check, then invokes the
    /// optional callback last.
    /// </summary>
    private IEnumerator showRewardGo(List<BagItem> rewards, List<EquipData> equips, Action callback = null)
    {
        TrophiesMenuLogic trophicsMenu = UIManager.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(rewards, equips);
        yield return UIManager.Instance.StartCoroutine(EventWaiter.Wait(trophicsMenu));
        yield return UIManager.Instance.StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu());

        if (callback != null)
        {
            callback();
        }
    }
}
