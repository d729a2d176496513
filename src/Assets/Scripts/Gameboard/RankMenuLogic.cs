using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalbeTia.Models;

// The ranking menu (menu "RankMenu"): the players of the player's ladder group (PlayerRankManager.rankGroupList,
// asked for when not there yet), one RankMenuItemLogic row each, ranked by what the tab shows. The tab index is the
// row type: 0 ladder points, 1 black-man coins, 2 victory coins, 3 diamonds. InitTabIndex is the tab it opens on.
public class RankMenuLogic : URMenuBase
{
    public UIToggle[] Tabs;
    public UIGrid Grid;
    public RankMenuItemLogic ItemPref;

    [HideInInspector]
    public int InitTabIndex = 0;

    private int _tabIndex = -1;

    public override int getMenuState(int param)
    {
        return _tabIndex;
    }

    public override void onStart()
    {
        base.onStart();
        ItemPref.gameObject.SetActive(false);
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        if (PlayerRankManager.rankGroupList == null)
        {
            yield return StartCoroutine(PlayerRankManager.Instance.GetGroupRankingList());
        }
        ShowTab(InitTabIndex);
    }

    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable) return;
        base.OnClick(btn);
        int index = Array.FindIndex(Tabs, tab => tab.gameObject == btn);
        if (index >= 0)
        {
            ShowTab(index);
        }
    }

    void ShowTab(int index)
    {
        if (index == _tabIndex)
        {
            return;
        }
        _tabIndex = index;
        if (index < Tabs.Length)
        {
            Tabs[index].value = true;
        }

        Grid.transform.DestroyAllChildren();
        if (PlayerRankManager.rankGroupList == null || PlayerRankManager.rankGroupList.members == null)
        {
            return;
        }
        List<PVPGroupPlayerInfo> players = PlayerRankManager.rankGroupList.members.OrderByDescending(info => RankValue(info, index)).ToList();
        for (int i = 0; i < players.Count; i++)
        {
            GameObject go = ItemPref.gameObject.Clone();
            go.SetActive(true);
            go.setParent(Grid.transform);
            go.GetComponent<RankMenuItemLogic>().Init(players[i], index, i);
        }
        Grid.repositionNow = true;
    }

    static int RankValue(PVPGroupPlayerInfo info, int type)
    {
        switch (type)
        {
            case 1: return info.pvpBlackManCoinTotal;
            case 2: return info.pvpGoldTotal;
            case 3: return info.pvpDiamondTotal;
            default: return info.pvpPoint;
        }
    }
}
