/*
 * Bounty menu with two tab layers, a grid of cloned entry cards and a chaos button usable only on
 * weekends. onStart builds cards for bounty types 2, 3 and 4, selects tab 0, starts a coroutine
 * that greys or colours the chaos button by weekday, and triggers guide 2140. A card click calls
 * OnEnterClick with its type. That method checks hp, currency and attack power, then enterGame
 * stores the type and opens MatchMenu. No cost is taken in this menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;
using URProtoData;
using System.Linq;
using RalbeTia.GameConfig;

public class GoldCupSubMenuLogic2 : URMenuBase
{
    private const int Diamond_Need_Attack = 5000;

    public GameObject[] Layers;
    public GameObject[] BtnTabs;
    public UILabel[] TxtTabs;
    public GameObject BtnChaos;
    public Sprite SpriteDiamond;
    public Color ColorNormal;
    public Color ColorSelect;

    /// <summary>
    /// Index of the highlighted tab. It starts at 0, so the first ChangeTab(0) resets and then
    /// re-highlights the same tab.
    /// </summary>
    private int _lastSelectTab;

    public UIShowBountyItem m_UIShowItem;

    public UIGrid m_Grid;

    /// <summary>
    /// Tracks the chaos button's current look, so CheckChaosTime restyles it only when the weekday
    /// state changes.
    /// </summary>
    private bool _isBtnChaosGray;


    public override void onStart()
    {
        base.onStart();
        SetGoldGameItems();
        ChangeTab(0);
        StartCoroutine(CheckChaosTime());

        SparkSingleton<GuideManager2>.Instance.TriggerGuide(2140);
    }

    public void UpdateTickets()
    {
        // Asks each active card under the grid to refresh its ticket display.
        UIShowBountyItem[] items = m_Grid.GetComponentsInChildren<UIShowBountyItem>();
        for(int i=0; i<items.Length;i++)
        {
            items[i].UpdateTicket();
        }
    }

    #region 显示/界面调用

    private void SetGoldGameItems()
    {
        ShowItem(2);
        ShowItem(3);
        ShowItem(4);
        m_Grid.repositionNow = true;
    }

    private void ShowItem(int pvpType)
    {
        // Clones the template card, activates the copy and gives it OnEnterClick as its click
        // callback, then parents it to the grid.
        var go = m_UIShowItem.cachedGameObject.Clone();
        go.SetActive(true);
        go.GetComponent<UIShowBountyItem>().ShowItem(pvpType, OnEnterClick);
        go.setParent(m_Grid.transform, 1);
    }

    private void OnEnterClick(int pvpType)
    {
        int hpNeed = 1;
        UserData ud = UserData.Instance;
        if (ud.hp < hpNeed)
        {
            SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
            return;
        }
        OneBounty nowOB = bountyConfig.Instance.get(pvpType);
        // Cost type 10000 is checked against gold, and other cost types skip this test.
        if (nowOB.cost == 10000 && ud.gold < nowOB.costValue)
        {
            SparkSingleton<UIManager>.Instance.FloatBar("胜利币不足");           
            return;
        }

        if (pvpType == 3 || pvpType == 4)
        {
            // Types 3 and 4 also need a UserAttack of at least Diamond_Need_Attack.
            if (SparkSingleton<UserAttrManager>.Instance.UserAttack < Diamond_Need_Attack)
            {
                SparkSingleton<UIManager>.Instance.FloatBar("战力不足");
                return;
            }
        }
        if (nowOB.cost == 10001)
        {
            //钻石场，钻石数量检测 
            bool isNoUseDraConsume = true;//是否不可用龙炎门票
            if (pvpType == 3)
            {
                var item = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10031);
                if (item != null && item.count > 0)
                {
                    isNoUseDraConsume = false;
                }
            }
            if (pvpType == 4)
            {
                var item = UserData.Instance.Items.SingleOrDefault(s => s.itemId == 10032);
                if (item != null && item.count > 0)
                {
                    isNoUseDraConsume = false;
                }
            }
            if (ud.diamond < nowOB.costValue&&isNoUseDraConsume)
            {
                SparkSingleton<UIManager>.Instance.FloatBar("钻石不足");
                return;
            }
        }
        enterGame(pvpType);
    }
    #endregion

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        int tabIndex;
        // Buttons named with a number are tab buttons and switch to that tab index. Any other name
        // goes to the switch below.
        if (int.TryParse(btn.name, out tabIndex))
        {
            if (tabIndex != _lastSelectTab)
            {
                ChangeTab(tabIndex);
            }
        }
        else
        {
            switch (btn.name)
            {
                case "btnChaos":
                    enterFightGame();
                    break;
                case "btnShop":
                    superMarketMenuLogic marketMenuLogic = SparkSingleton<UIManager>.Instance.popMenu<superMarketMenuLogic>("ShopMenu20");
                    marketMenuLogic.SetInitTab(8);
                    break;
                case "btnHelp":
                    break;
            }
        }
    }

    private void ChangeTab(int index)
    {
        // Layers 0 and 1 are toggled by index, and any other index hides both. BtnTabs and TxtTabs
        // are indexed directly, so the index must be within their length.
        Layers[0].SetActive(index == 0);
        Layers[1].SetActive(index == 1);

        // Restores the previous tab to its normal look: child 0 shown, child 1 hidden, font size
        // 30 and the normal colour. The new tab then gets the reverse, with font size 36 and the
        // select colour.
        BtnTabs[_lastSelectTab].transform.GetChild(0).gameObject.SetActive(true);
        BtnTabs[_lastSelectTab].transform.GetChild(1).gameObject.SetActive(false);
        TxtTabs[_lastSelectTab].fontSize = 30;
        TxtTabs[_lastSelectTab].color = ColorNormal;

        _lastSelectTab = index;

        BtnTabs[_lastSelectTab].transform.GetChild(0).gameObject.SetActive(false);
        BtnTabs[_lastSelectTab].transform.GetChild(1).gameObject.SetActive(true);
        TxtTabs[_lastSelectTab].fontSize = 36;
        TxtTabs[_lastSelectTab].color = ColorSelect;
    }


    private void enterGame(int type)
    {
        PVPPrepareMenu.selectedPVPType = type;
        SparkSingleton<UIManager>.Instance.popMenu("MatchMenu");
    }
    


    /// <summary>
    /// 打开战斗游戏
    /// </summary>
    private void enterFightGame()
    {

        // Shifts ClientTime.Now by eight hours and allows entry only on Saturday or Sunday, with
        // hp of at least 1. The chaos match uses type 5.
        DateTime nowDT = ClientTime.Now.AddHours(8);
        if (nowDT.DayOfWeek != DayOfWeek.Saturday && nowDT.DayOfWeek != DayOfWeek.Sunday)
        {
            SparkSingleton<UIManager>.Instance.FloatBar("尚未到开放时间");           
            return;
        }
        if (UserData.Instance.hp < 1)
        {
            SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
            return;
        }
        PVPPrepareMenu.selectedPVPType = 5;
        SparkSingleton<UIManager>.Instance.popMenu("MatchMenu");
    }

    /// <summary>
    /// 检查是否已到混战开放时间
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckChaosTime()
    {
        // The button's look is set at once, then the loop rechecks the shifted weekday. When the
        // state flips, the loop restyles the button without yielding and comes straight back. The
        // next pass finds the state unchanged and waits one second, so a change from Friday to
        // Saturday is picked up within about a second.
        DateTime nowDT = ClientTime.Now.AddHours(8);
        if (nowDT.DayOfWeek != DayOfWeek.Saturday && nowDT.DayOfWeek != DayOfWeek.Sunday)
        {
            BtnChaos.BeGray(false);
            _isBtnChaosGray = true;
        }
        else
        {
            BtnChaos.BeColours();
            _isBtnChaosGray = false;
        }
        while (true)
        {
            nowDT = ClientTime.Now.AddHours(8);
            if (nowDT.DayOfWeek != DayOfWeek.Saturday && nowDT.DayOfWeek != DayOfWeek.Sunday)
            {
                if (!_isBtnChaosGray)
                {
                    BtnChaos.BeGray(false);
                    _isBtnChaosGray = true;
                }
                else
                {
                    yield return new WaitForSeconds(1);
                }
            }
            else
            {
                if (_isBtnChaosGray)
                {
                    BtnChaos.BeColours();
                    _isBtnChaosGray = false;
                }
                else
                {
                    yield return new WaitForSeconds(1);
                }
            }
        }
    }

}
