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

    private bool closed = false;

    public override void onStart()
    {
        base.onStart();
        ShowPage(menindex);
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
