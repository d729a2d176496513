/*
 * Drives the lottery box panel. Start hooks every button to OnBtnClicked and fills the cost labels
 * once LotteryBoxConfig is ready. While the panel is enabled, CountDownFreeTime refreshes the free
 * diamond-box timer each second. A purchase runs CanGetBox, then the server request in
 * GetBoxRewards, and then ShowAndApply, which opens the reward animation, stores the next free
 * time and refreshes the labels. TweenStart toggles the two slide-out panels.
 */
using System.Collections;
using System.Collections.Generic;
using Spark;
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class LotteryBoxLogic : SparkBehaviour
{

    public static string EVENT_BUY_BOX = "onBuyLotteryBox";

    public List<Transform> FreeShowAbout;

    public UILabel DiamondTimeTxt;

    public UILabel DiamondCostTxt;
    public UILabel DiamondCostTxt2;
    public UILabel DiamondLotteryCount;

    public UILabel FragCostTxt;

    public List<Transform> FreePics;

    public List<Transform> UpArrows;
    public List<TweenPosition> TweenScripts;

    public GameObject[] Btns;

    /// <summary>
    /// One flag per slide-out panel; true means the next TweenStart plays that panel forward.
    /// </summary>
    private List<bool> TweenForward;

    private int gbCoolTime;
    private int dbCoolTime;

    private bool IsTweening;

    private bool isFinish;

    private int GoldBoxLotteryTimes = 5;

    void Start()
    {
        // Both panels start closed, so their first TweenStart plays forward.
        TweenForward = new List<bool> { true, true };
        StartCoroutine(InitPanel());
        foreach (GameObject t in Btns)
        {
            UIEventListener lTmpList = UIEventListener.Get(t.gameObject);
            lTmpList.onClick = OnBtnClicked;
        }
    }

    void OnEnable()
    {
        // Starts the countdown each time the panel is enabled; the loop has no exit of its own.
        StartCoroutine(CountDownFreeTime());
    }

    IEnumerator InitPanel()
    {

        if (!LotteryBoxConfig.Inited)
        {
            yield return StartCoroutine(LotteryBoxConfig.BuildInstance());
        }

        DiamondCostTxt.text = LotteryBoxConfig.Instance.DiamondCost.ToString();
        // The continuous draw price is unit cost × draw count × discount, for example 100 × 10 ×
        // 0.9 = 900.
        DiamondCostTxt2.text = (LotteryBoxConfig.Instance.DiamondCost * LotteryBoxConfig.Instance.ContinuousTimes * LotteryBoxConfig.Instance.DiamondDiscount).ToString();
        // Counts down within each block of ten draws: 23 draws made shows 7, and 30 shows 10.
        DiamondLotteryCount.text = (10 - UserData.Instance.diamondLotteryCount % 10).ToString();

        FragCostTxt.text = LotteryBoxConfig.Instance.FragCost.ToString();
    }

    IEnumerator CountDownFreeTime()
    {
        while (true)
        {
            int nowStamp = ClientTime.Now.toUnixtimestamp();
            // Seconds left until the free diamond box, clamped at zero; at zero the cost and timer
            // are hidden and the button reads free.
            dbCoolTime = UserData.Instance.lotteryBoxData.dbNextTime - nowStamp;
            dbCoolTime = dbCoolTime > 0 ? dbCoolTime : 0;
            bool canGetDB = dbCoolTime <= 0;
            if (!canGetDB)
            {
                DiamondTimeTxt.gameObject.SetActive(true);
                DiamondTimeTxt.text = ConvertTimeToString(dbCoolTime) + "后免费";
                DiamondCostTxt.transform.parent.gameObject.SetActive(true);
                Btns[0].transform.FindChild("txt").GetComponent<UILabel>().text = "购买一次";
            }
            else
            {
                DiamondTimeTxt.gameObject.SetActive(false);
                DiamondCostTxt.transform.parent.gameObject.SetActive(false);
                Btns[0].transform.FindChild("txt").GetComponent<UILabel>().text = "免费";
            }
            yield return new WaitForSeconds(1);
        }
    }

    public void OnBtnClicked(GameObject btn)
    {
        switch (btn.name)
        {
            case "gold_btn":
                //金币盒子
                StartCoroutine(GetBoxRewards(LotteryBOX.GOLDBOX, false));

                break;
            case "gold_btn2":
                StartCoroutine(GetBoxRewards(LotteryBOX.GOLDBOX, true));
                break;
            case "diamond_btn":
                StartCoroutine(GetBoxRewards(LotteryBOX.DIAMONDBOX, false));

                break;
            case "diamond_btn2":
                StartCoroutine(GetBoxRewards(LotteryBOX.DIAMONDBOX, true));
                break;
            case "mystery_box":
                UIManager.Instance.popMenu<SelectStoneMenuLogic>("SelectStoneMenu");
                break;
        }
    }
    /// <summary>
    /// 取得宝箱奖励
    /// </summary>
    /// <param name="boxType">宝箱类型（金，钻）</param>
    /// <param name="isContinuous">连开/单开</param>
    /// <returns></returns>
    IEnumerator GetBoxRewards(LotteryBOX boxType, bool isContinuous)
    {
        // CanGetBox checks affordability locally and shows its own message, so nothing is sent
        // when it fails.
        if (CanGetBox(boxType, isContinuous))
        {
            yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.GetLotteryBox(boxType, isContinuous, (checkResult) =>
            {
                if (checkResult.Success)
                {
                    var userData = UserData.Instance;

                    // Only a single draw can be free; a continuous draw always has its cost
                    // applied.
                    var isFree = LotteryBoxConfig.Instance.IsFree(boxType) && !isContinuous;
                    if (!isFree) //服务器会返回，本地就不调用了
                    {
                        LotteryBoxConfig.Instance.ApplyCost(boxType, isContinuous, 0);
                    }
                    userData.processUpperbarItems(checkResult.Gold, checkResult.Diamond, checkResult.Energy, checkResult.Stamia);
                    userData.diamondLotteryCount = checkResult.DiamondLotteryCount;
                    // Rewards are added to user data here, before ShowAndApply removes the first
                    // reward from the same list for display.
                    userData.processSpecialItems(checkResult.Rewards, checkResult.Equips);

                    DiamondLotteryCount.text = (10 - checkResult.DiamondLotteryCount % 10).ToString();

                    ShowAndApply(checkResult, boxType, isFree);

                    // Tells listeners a box was bought, passing whether it was a continuous draw.
                    this.PostEvent(EVENT_BUY_BOX,EVENT_BUY_BOX,isContinuous);
                }
            }));
        }
    }

    bool CanGetBox(LotteryBOX boxType, bool isContinuous)
    {
        int rightNow = ClientTime.Now.toUnixtimestamp();
        // The check goes through LotteryBoxConfig; on failure a message names the lacking
        // currency, and the mystery box shows none.
        bool canBuy = LotteryBoxConfig.Instance.CanGetBox(boxType, isContinuous, 0);
        if (canBuy)
        {
            return true;
        }
        else
        {
            switch (boxType)
            {
                case LotteryBOX.GOLDBOX:
                    URExtensions.PopCommonMenu(UIManager.Instance, "胜利币不足", null);
                    break;
                case LotteryBOX.DIAMONDBOX:
                    URExtensions.PopCommonMenu(UIManager.Instance, "钻石不足", null);
                    break;
                case LotteryBOX.MYSTERYBOX:
                    break;
                default:
                    break;
            }
            return false;
        }

    }
    /// <summary>
    /// 显示轰炸和刷新免费时间
    /// </summary>
    /// <param name="checkResult"></param>
    /// <param name="boxType"></param>
    void ShowAndApply(LotteryRewardResult checkResult, LotteryBOX boxType, bool isFree)
    {
        // With no rewards and no equipment, nothing is shown and the free time is not updated.
        if (checkResult.Rewards == null && checkResult.Equips == null) return;
        // The first reward entry is dropped before the list reaches the OpenBox animation.
        if (checkResult.Rewards != null && checkResult.Rewards.Count > 0) checkResult.Rewards.RemoveAt(0);
        #region 播放动画
        OpenBoxLogic ob = UIManager.Instance.popMenu<OpenBoxLogic>("OpenBox");
        ob.toSelectLevel = false;
        ob.setTrophies(checkResult.Rewards,0);
        #endregion
        #region 更改宝箱时间
        switch (boxType)
        {
            case LotteryBOX.GOLDBOX:
                if (isFree)
                {
                    UserData.Instance.lotteryBoxData.gbLastTimes -= 1;
                    // For a free draw the server Message must hold an integer timestamp, which
                    // becomes the next free time; int.Parse throws otherwise. Gold boxes also use
                    // up one free draw.
                    UserData.Instance.lotteryBoxData.gbNextTime = int.Parse(checkResult.Message);
                }
                break;
            case LotteryBOX.DIAMONDBOX:
                if (isFree)
                {
                    UserData.Instance.lotteryBoxData.dbNextTime = int.Parse(checkResult.Message);
                }
                break;
        }
        #endregion
        StartCoroutine(InitPanel());
    }

    public void TweenStart(int index)
    {
        // Only panels 0 and 1 exist; other indexes are ignored.
        if (index < 0 || index > 1)
        {
            return;
        }
        IsTweening = true;
        // Alternates between opening and closing the panel; its up arrow is shown and coloured
        // only while the panel is open.
        if (TweenForward[index])
        {
            TweenScripts[index].PlayForward();
            TweenForward[index] = false;
            UpArrows[index].gameObject.SetActive(true);
            UpArrows[index].gameObject.BeColours();
        }
        else
        {
            TweenScripts[index].PlayReverse();
            TweenForward[index] = true;
            UpArrows[index].gameObject.SetActive(false);
        }
    }

    public void TweenOver()
    {
        IsTweening = false;
    }

    void GuideFinish()
    {
        isFinish = true;
    }

    public bool IsEventFinished(object evt)
    {
        return isFinish;
    }

    protected string ConvertTimeToString(int second)
    {
        string str, result;
        int time = second;
        // Negative input gives null; otherwise the result is HH:MM:SS with each part padded to two
        // digits.
        if (second < 0) return null;
        // Hours are not wrapped, so 3725 gives 01:02:05 and 90000 gives 25:00:00.
        int hour = time / 3600;
        time %= 3600;
        str = hour < 10 ? "0" + hour.ToString() : hour.ToString();
        result = str + ":";
        int min = time / 60;
        time %= 60;
        str = (min < 10) ? "0" + min.ToString() : min.ToString();
        result += str + ":";
        str = (time < 10) ? "0" + time.ToString() : time.ToString();
        result += str;
        return result;
    }
}
