/*
 * Drives the ranked-season menu. onStart shows the rank badge, stars and win stats, the current
 * month's season dates, whether ranked play is open at this hour and whether today's free entry is
 * still unused. Each time the menu regains focus it refreshes today's play count, reward
 * percentage, ticket count, rank-group icon and the scaled reward count, and hides the upper bar.
 * EnterPVP checks the open window and, after the first daily game, a ticket; it then plays a short
 * effect and opens the PVP prepare menu. The other buttons go back or open the shop, and each path
 * that leaves shows the upper bar again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class SeasonTaskMenuLogic : URMenuBase
{
	public Sprite[] RankIconSprites;
    public UI2DSprite RankIcon;

    public UI2DSprite rankBade;
    public UILabel rankPoint;

    public UILabel currentSeasonTask;
    public UILabel currentTaskRewardCount;
    public UI2DSprite currentPVPRewawrdIcon;

    public GameObject[] star;
    private string hasFinish;
    private Sprite rewardIcon;
    private int rewardCount;
    private int rewardId;
    private string taskDescription;

    public UILabel pvpWin;
    public UILabel allPvpCount;
    public UILabel pvpWinPercent;
    /// <summary>
    /// This is a snapshot taken in onStart; the badge and stars use it, while the rankPoint label
    /// reads the live value.
    /// </summary>
    private int pvpRankPoint;


    public UI2DSprite TokenIcon;

    public GameObject takeRewardBtn;

    private int seasonTaskCount;
    private int _currentTaskIndex;

    /// <summary>
    /// Stays true until ShowStartTime has run; EnterPVP is ignored while it is false.
    /// </summary>
    bool isOpend = true;

    public UILabel s_TaskStartTime;
    public UILabel s_TaskEndTime;
    public UILabel s_RewardPercent1;
    public UILabel s_RewardPercent2;
    public UISlider s_RewardSlider; 
    public UILabel s_TodayPlayed;
    public UILabel s_RankTicket;

    public GameObject s_Open;
    public GameObject s_Closed;
    public UILabel s_OpenTime1;
    public UILabel s_OpenTime2;

    public GameObject s_FreeDes;
    public GameObject s_NoFreeDes;

    public GameObject s_ClickEffect;

    // temp variables
    int currentTaskFinishState;
    int currentTaskMaxFinishState;

    public override void onStart()
    {

        // Must be set before buildIns, because CheckNowRankPoint reads it.
        pvpRankPoint = UserData.Instance.pvpPoint;
        TokenIcon.gameObject.AddComponent<ShowItemInfoLogic>().Init(10010);
        buildIns();
        base.onStart();

        ShowTime();
        ShowStartTime();
        ShowFreeEnter();
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.qualifying);
        SparkSingleton<GuideManager2>.Instance.TriggerGuide(2150);
    }

    private void ShowTime()
    {
        int year = ClientTime.Now.Year;
        int month = ClientTime.Now.Month;
        // Going from the 1st, one month forward and one day back gives the month's last day, so a
        // 30-day month ends on day 30 and a 31-day month on day 31.
        DateTime time = new DateTime(year, month, 1);
        DateTime next = time.AddMonths(1).AddDays(-1);


        s_TaskStartTime.text = year.ToString() + "年" + month.ToString() + "月1日";

        s_TaskEndTime.text =  next.Year.ToString() + "年" + next.Month.ToString() + "月" + next.Day.ToString() + "日";

    }

    private void ShowStartTime()
    {
        // Hours read from player prefs define two windows, [t1,t2) and [t3,t4). With t1=12 and
        // t2=14, hour 13 is open and hour 14 is closed. The open-time labels are only written when
        // the menu is closed.
        int t1 = SparkSingleton<PlayerPrefsManager>.Instance.GetInt(SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.RankTime1]);
        int t2 = SparkSingleton<PlayerPrefsManager>.Instance.GetInt(SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.RankTime2]);
        int t3 = SparkSingleton<PlayerPrefsManager>.Instance.GetInt(SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.RankTime3]);
        int t4 = SparkSingleton<PlayerPrefsManager>.Instance.GetInt(SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.RankTime4]);
        int now = ClientTime.Now.Hour;

        if ((now >= t1 && now < t2) || (now >= t3 && now < t4))
        {
            s_Open.SetActive(true);
            s_Closed.SetActive(false);
            isOpend = true;
        }
        else
        {
            isOpend = false;
            s_Open.SetActive(false);
            s_Closed.SetActive(true);

            s_OpenTime1.text = string.Format("{0}:00 - {1}:00", t1, t2);
            s_OpenTime2.text = string.Format("{0}:00 - {1}:00", t3, t4); 
        }
    }

    private void ShowFreeEnter()
    {
        // Zero games today means free entry; EnterPVP asks for a ticket only when rankPlayed is
        // above zero.
        if (UserData.Instance.rankPlayed == 0)
        {
            s_FreeDes.SetActive(true);
            s_NoFreeDes.SetActive(false);
        }
        else
        {
            s_FreeDes.SetActive(false);
            s_NoFreeDes.SetActive(true);
        }
    }

    public override void OnMenuFocusChange(bool _isCurrentFocus)
    {
        base.OnMenuFocusChange(_isCurrentFocus);

        if (_isCurrentFocus)
        {
            s_TodayPlayed.text = string.Format("今日已参加[f5d625]{0}/5[-]场排位赛", UserData.Instance.rankPlayed.ToString());

            // Integer math, with five games giving the full share: 3 played gives 60, and 7 played
            // gives 140, which is clamped to 100.
            int percent = (UserData.Instance.rankPlayed *100)/5;
            if (percent > 100)
            {
                percent = 100; 
            }
            s_RewardPercent1.text = percent.ToString() + "%";
            s_RewardPercent2.text = string.Format("可获得[f5d625]{0}%[-]结算奖励", percent.ToString());
            s_RewardSlider.value = percent / 100f;

            // SingleOrDefault gives null when no entry has this id, shown as "0", and throws if
            // more than one entry matches.
            ItemData items = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10030);
            s_RankTicket.text = (items == null) ? "0" : items.count.ToString();

            UpperBarLogic.Instance.hideMe(true);


            int groupId = RankGroupConfig.Instance.GetGroup(UserData.Instance.pvpPoint);
            // The group is clamped into the sprite array, so an out-of-range group shows the first
            // or last icon.
            RankIcon.sprite2D = RankIconSprites[Mathf.Clamp(groupId, 0, RankIconSprites.Length - 1)];


            BagItem item = RankRewardConfig.Instance.GetReward(groupId);
            if (item != null)
            {

                int count = SparkSingleton<PlayerPrefsManager>.Instance.GetInt(SparkSingleton<PlayerPrefsManager>.Instance.DicSaveKey[PlayerPrefsManager.SaveKey.DailyTokenGot]);

                if (count == 0)
                {
                    count = item.quantity; 
                }

                // The stored daily count is used when nonzero, otherwise the configured quantity,
                // and it is scaled with integer division: 25 at 60% gives 15, and 7 at 20% gives
                // 1.
                count = count * percent / 100;

                currentTaskRewardCount.text = count.ToString();
            }
        }
    }

    public void UpdateTickets()
    {
        ItemData items = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10030);
        s_RankTicket.text = (items == null) ? "0" : items.count.ToString();
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        // base.OnClick runs before this fade-out check, so it still sees clicks made while fading.
        if (isFadeOut)
        {
            return;
        }
        switch (btn.name)
        {
            case "EnterPVP":
                if (isOpend == false)
                {
                    return;
                }
                if (UserData.Instance.rankPlayed > 0)
                {
                    // 需要进入消耗1张排位赛令牌
                    var ticket = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10030);
                    // With no ticket, the conversion menu opens in ticket-buying mode and ranked
                    // entry is cancelled.
                    if (ticket == null || ticket.count == 0)
                    {
                        var menu = SparkSingleton<UIManager>.Instance.popMenu<DiamondBuyCoinBar>("ConversionMenu", true);
                        menu.simpleToBuyTicket();
                        return;
                    }
                }
                StartCoroutine(enterRank());
                break;
            case "back":
                UpperBarLogic.Instance.hideMe(false);
                UpperBarLogic.Instance.doBack();
                unpopMe();
                break;
            case "btnShop":
                superMarketMenuLogic shopMenu = SparkSingleton<UIManager>.Instance.popMenu<superMarketMenuLogic>("ShopMenu20", true);
                shopMenu.SetInitTab(7);
                UpperBarLogic.Instance.hideMe(false);
                break;
            case "TakeReward":
                TakeRewards();
                break;
        }
    }

    protected override void OnClickReturnBtn(GameObject btn)
    {  //显示右上角玩家信息界面
        base.OnClickReturnBtn ( btn);
        //显示右上角玩家信息界面
        UpperBarLogic.Instance.hideMe(false);
    }

    private IEnumerator enterRank()
    {
        //临时加入特效光效
        s_ClickEffect.SetActive(true);
        // The click effect shows for half a second before the prepare menu opens.
        yield return new WaitForSeconds(0.5f);
        s_ClickEffect.SetActive(false);
        // The static PVP type is set before the prepare menu is popped.
        PVPPrepareMenu.selectedPVPType = 0;
        SparkSingleton<UIManager>.Instance.popMenu<PVPPrepareMenu>("PVPPrepareMenu2", true);
        //显示右上角玩家信息界面
        UpperBarLogic.Instance.hideMe(false);
    }

    private void buildIns()
    {
        UpdateInfo();
    }
    private void UpdateInfo()
    {
        StartCoroutine(CheckNowRankPoint());
    }

    /// <summary>
    /// All the work happens in the coroutine's first step, which runs inside StartCoroutine; it
    /// then yields once and ends.
    /// </summary>
    IEnumerator CheckNowRankPoint()
    {
        Sprite rankBadge = PlayerRankManager.Instance.GetRankBadg(pvpRankPoint);
        DisRankInfo(rankBadge);
        int starCount = PlayerRankManager.Instance.getStarCount(pvpRankPoint);
        JustDisStar(starCount);
        yield return null;
    }
    private void DisRankInfo(Sprite rankbade)
    {
        //胜利次数:
        int winCount = UserDataExt.GetPVPLadderCountMonthly(UserData.Instance, true);
        //排位赛次数:
        int allCount = UserDataExt.GetPVPLadderCountMonthly(UserData.Instance, false);

        pvpWin.text = winCount.ToString();
        if(allCount == 0)
        {
            pvpWinPercent.text = "0%";
        }
        else
        {
            // The percentage is truncated: 2 wins out of 3 shows 66%.
            pvpWinPercent.text = ((int)((float)winCount / (float)allCount * 100)).ToString() + "%";
        }
        rankBade.sprite2D = rankbade;
        allPvpCount.text = allCount.ToString(); 

        rankPoint.text = UserData.Instance.pvpPoint.ToString();
    }

    private void JustDisStar(int starCount)
    {
        // starCount must not exceed star.Length, or indexing throws; stars are only switched on
        // here.
        for (int i = 0; i < starCount; i++)
        {
            star[i].SetActive(true);
        }
    }
    List<int> temp = new List<int>();
    private string MyFriendFinishTask()
    {
        int finishFriendId = UnityEngine.Random.Range(0, 9);

        if (finishFriendId < 5)
        {
            return null;
        }
        int onlyId = UnityEngine.Random.Range(1, 9);
        if (!temp.Contains(onlyId))
        {
            temp.Add(onlyId);
            return onlyId.ToString();
        }
        return null;
    }
    public void TakeRewards()
    {
    }
    IEnumerator showReward(List<BagItem> bgItem)
    {
        TrophiesMenuLogic trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(bgItem, null, 0);
        yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));

    }

}
