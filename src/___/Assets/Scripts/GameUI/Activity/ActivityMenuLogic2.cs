using UnityEngine;
using System;
using RalbeTia.GameConfig;

// The activities (menu "ActivityMenu02": the daily sign-in, the login package of the first days, the week check-in,
// each a page with its own logic). menindex is the page it opens on; the tab buttons switch pages. It is in the login
// pop-up queue when today's sign-in is not done, and the guide waits for it (IWaitEvent): finished once closed.
public class ActivityMenuLogic2 : URMenuBase, IWaitEvent
{
    public static int menindex = 0;

    public UIToggle[] Tabs;
    public GameObject[] Pages;
    // the days of the week check-in page
    public MiniActivityMenuLogic[] WeekDays;

    private bool closed = false;

    public override void onStart()
    {
        base.onStart();
        ShowPage(menindex);
        StartCoroutine(InitWeekDays());
    }

    // Each day of the week check-in with its rewards, once the week's rewards are fetched.
    System.Collections.IEnumerator InitWeekDays()
    {
        yield return StartCoroutine(WeekRewardConfig.BuildWeekRewardInstance());
        for (int i = 0; i < WeekDays.Length; i++)
        {
            WeekDays[i].Init(i, WeekRewardConfig.Instance.GetReward(i + 1));
        }
    }

    // The login package's days are over: the days since registering went past its rewards.
    public bool IsLoginRewardExpired()
    {
        return ActivityManager.daysDruing > FirstWeekRewardConfig.Instance.Count;
    }

    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable) return;
        base.OnClick(btn);
        if (btn.name == "btnClose")
        {
            unpopMe();
            return;
        }
        int index = Array.FindIndex(Tabs, tab => tab.gameObject == btn);
        if (index >= 0)
        {
            ShowPage(index);
        }
    }

    void ShowPage(int index)
    {
        menindex = index;
        if (index < Tabs.Length)
        {
            Tabs[index].value = true;
        }
        for (int i = 0; i < Pages.Length; i++)
        {
            Pages[i].SetActive(i == index);
        }
        if (index < Pages.Length && Pages[index].GetComponent<SignMenu>() != null)
        {
            Pages[index].GetComponent<SignMenu>().Init();
        }
    }

    public override void unpopMe()
    {
        closed = true;
        base.unpopMe();
    }

    public bool IsEventFinished(object evt)
    {
        return closed;
    }
}
