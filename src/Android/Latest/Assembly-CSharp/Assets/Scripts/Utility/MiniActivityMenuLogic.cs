/*
 * Drives one day's cell in a weekly check-in list. Init takes a zero-based day, stores it
 * one-based in thisDay, fills the grid with reward cells and hooks the button to ClickIt.
 * RefreshBtn then asks WeekRewardConfig for the day's state and shows the matching icon. A click
 * that passes CanClick runs DoCheck, which waits on the server request and, on success, updates
 * the local data and shows the rewards. The cell is refreshed afterwards whether or not the
 * request succeeded.
 */
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class MiniActivityMenuLogic : SparkBehaviour
{
    public UIGrid Grid;
    public GameObject ItemGo;
    public UILabel TexDay;
    public UIButton CheckButton;

    public Transform IconCanGet;
    public Transform IconGot;
    public Transform IconTomGet;
    public Transform IconMiss;

    private int thisDay;
    private WeekCheckBtnType thisBtnType;

    public void Init(int txtDay, List<BagItem> rewards)
    {
        thisDay = txtDay + 1;
        EventDelegate.Add(CheckButton.onClick, ClickIt);
        TexDay.text = (txtDay + 1).ToString();
        for (int i = 0; i < rewards.Count; i++)
        {
            GameObject item = ItemGo.Clone();
            item.SetActive(true);
            item.setParent(Grid.transform);
            item.GetComponent<UIShowMiniActMenuReward>().ShowItem(rewards[i]);
        }

        RefreshBtn();
    }

    void ClickIt()
    {
        if (CanClick())
        {
            StartCoroutine(DoCheck());          
        }
    }

    IEnumerator DoCheck()
    {
        // Runs the request on the rest client's own coroutine and waits for it, so RefreshBtn
        // below sees the updated local data.
        yield return SparkSingleton<URRestClient>.Instance.StartCoroutine(
            SparkSingleton<URRestClient>.Instance.doWeekCheck((result) =>
            {
                if (result.Success)
                {
                    UpdataWeekCheck();

                    ShowAndApply(result);
                }
            })
        );

        RefreshBtn();
    }

    /// <summary>
    /// Marks today as claimed in the local bit string. The bit index is DaySpan from the register
    /// time to now, plus one, so a DaySpan of 0 sets bit 1, matching the one-based thisDay.
    /// </summary>
    void UpdataWeekCheck() {
        int timestamp = ClientTime.Now.toUnixtimestamp();

        int daySpan = DateTimeTools.DaySpan(UserData.Instance.registerTime,timestamp)+1;

        WeekCheckData wcdata = UserData.Instance.weekCheckData;
        wcdata.weekCheckStr = ByteTools.SetBit(wcdata.weekCheckStr,daySpan,true);
    }

    /// <summary>
    /// Each state that cannot be claimed shows a notice. The request is allowed only for CanGet
    /// together with WeekRewardConfig.CanCheck; CanGet with CanCheck false returns false without a
    /// notice.
    /// </summary>
    bool CanClick() {
        if (thisBtnType == WeekCheckBtnType.TomGet)
        {
            SparkSingleton<UIManager>.Instance.PopCommonMenu("明天再来领取哦");

        }
        else if (thisBtnType == WeekCheckBtnType.Miss)
        {
            SparkSingleton<UIManager>.Instance.PopCommonMenu("已经错过时间了哦");
        }
        else if (thisBtnType == WeekCheckBtnType.Got)
        {
            SparkSingleton<UIManager>.Instance.PopCommonMenu("领取过了哦");
        }

        if (WeekRewardConfig.Instance.CanCheck() && thisBtnType== WeekCheckBtnType.CanGet) {
            return true;
        }
        return false;
    }

    public void RefreshBtn()
    {
        thisBtnType = WeekRewardConfig.Instance.GetButtonType(thisDay);

        // Everything is hidden first so that only the current state's icon remains; the button is
        // visible only in the CanGet state.
        CheckButton.gameObject.SetActive(false);
        IconMiss.gameObject.SetActive(false);
        IconTomGet.gameObject.SetActive(false);
        IconGot.gameObject.SetActive(false);
        IconCanGet.gameObject.SetActive(false);
        switch (thisBtnType)
        {
            case WeekCheckBtnType.CanGet:
                CheckButton.gameObject.SetActive(true);
                IconCanGet.gameObject.SetActive(true);
                break;
            case WeekCheckBtnType.Got:
                IconGot.gameObject.SetActive(true);
                break;
            case WeekCheckBtnType.Miss:
                IconMiss.gameObject.SetActive(true);
                break;
            case WeekCheckBtnType.TomGet:
                IconTomGet.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Rewards are applied to UserData before the trophies menu opens, and toSelectLevel is cleared
    /// on that menu.
    /// </summary>
    void ShowAndApply(RewardResult result) {
        UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
        UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);


        TrophiesMenuLogic winMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu");
        winMenu.toSelectLevel = false;
        winMenu.setTrophies(result.Rewards, result.Equips, 0);
        winMenu.ChangeBG2();
    }
}
