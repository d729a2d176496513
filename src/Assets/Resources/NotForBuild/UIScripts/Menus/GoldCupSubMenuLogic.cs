/*
 * Bounty match menu with a match panel and a rank list, switched by fading tweens. onStart fills
 * four entry cards from bounty configs 1 to 4 and caches their costs in tickit. OnClick then
 * charges gold for entries 1 and 2, or diamonds for entries 3 and 4, plus 5 hp. enterGame stores
 * the chosen type, closes every menu and opens MatchMenu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;
using URProtoData;
using RalbeTia.GameConfig;

public class GoldCupSubMenuLogic : URMenuBase {
	
	public UILabel tokenNum;
	public UILabel[] ticky;
	public UILabel[] exRewawrd;
	public UILabel[] winnerReward;
	public GameObject[] btnMask;
	public GameObject[] btnArrow;
    public GameObject match;
    public GameObject rankList;
    public List<UIToggle> rankTab;
    public UIGrid rankGrid;
	public TweenAlpha matchAlpha;
    public TweenAlpha rankListAlpha;
	public GameObject goldrankItem;
    public GameObject diamondRankItem;
	
	/// <summary>
	/// Entry number from 1 to 4 of the last paid entry, handed to PVPPrepareMenu in enterGame.
	/// </summary>
	private int selectedPVPType;
    /// <summary>
    /// Panel last shown by SelectBar: -1 before any switch, 0 for the rank list and 1 for the match
    /// panel.
    /// </summary>
    private int lastSelect = -1;
    /// <summary>
    /// Rank type shown now. It starts at 4, so selecting the first tab on start, which maps to 4,
    /// does not rebuild the list.
    /// </summary>
    private int CurrentType = 4;
    
    /// <summary>
    /// Entry costs by card index 0 to 3, filled by setModeInfo and read by OnClick.
    /// </summary>
    private int[] tickit;

    public override void onStart()
	{
		base.onStart();
        setModeInfo();
		UpdateUITokenNum();
		rankTab[0].value = true;
    }

    private void setModeInfo()
    {
        // Bounty ids 1 to 4 land at indices 0 to 3. So ticky, exRewawrd and winnerReward each need
        // at least four labels, and each extra-reward loot needs at least one item.
        tickit = new int[4];
        for (int i = 1; i <= 4; i++)
        {
            OneBounty cfg = bountyConfig.Instance.get(i);
            ticky[i - 1].text = cfg.costValue.ToString();
            List<BagItem> bag = LootConfig.Instance.GetLootItem(cfg.extraReward);
            exRewawrd[i - 1].text = bag[0].quantity.ToString();
            winnerReward[i - 1].text = cfg.rewardValue[0].ToString();
            tickit[i - 1] = cfg.costValue;
        }
    }

    public void UpdateUITokenNum()
    {
        tokenNum.text = UserData.Instance.GetItemNum(10004).ToString();
    }
	
	public override void OnClick (GameObject btn)
	{
		if(!OnClickEnable)
			return;
		
		base.OnClick(btn);
		UserData ud = UserData.Instance;
		switch (btn.name) {
		case "btnEntry1":
			// Each entry first needs 5 hp and then enough of its currency, and both are taken
			// before entering. For example, hp 7 and 150 gold with a ticket of 100 leave hp 2 and
			// 50 gold.
			if(ud.hp < 5)
			{
                SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
				return;
			}
			if(ud.gold >= tickit[0])
			{
				selectedPVPType = 1;
				UserData.Instance.gold -= tickit[0];
				UserData.Instance.hp -= 5;
				UpperBarLogic.Instance.updateValues();
				enterGame();	
			}
			else
			{
                SparkSingleton<UIManager>.Instance.PopCommonMenu("胜利币不足");
				return;
			}
			break;
			case "btnEntry2":
			if(ud.hp < 5)
			{
                SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
				return;
			}
			if(ud.gold >= tickit[1])
			{
				selectedPVPType = 2;
				UserData.Instance.gold -= tickit[1];
				UserData.Instance.hp -= 5;
				UpperBarLogic.Instance.updateValues();
				enterGame();	
			}
			else
			{
                SparkSingleton<UIManager>.Instance.PopCommonMenu("胜利币不足");
				return;
			}
			break;
			case "btnEntry3":
			if(ud.hp < 5)
			{
                SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
				return;
			}
			if(ud.diamond >= tickit[2])
			{
				selectedPVPType = 3;
				UserData.Instance.diamond -= tickit[2];
				UserData.Instance.hp -= 5;
				UpperBarLogic.Instance.updateValues();
				enterGame();	
			}
			else
			{
                SparkSingleton<UIManager>.Instance.PopCommonMenu("钻石不足");
				return;
			}
			break;
			case "btnEntry4":
			if(ud.hp < 5)
			{
                SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
				return;
			}
			if(ud.diamond >= tickit[3])
			{
				selectedPVPType = 4;
				UserData.Instance.diamond -= tickit[3];
				UserData.Instance.hp -= 5;
				UpperBarLogic.Instance.updateValues();
				enterGame();	
			}
			else
			{
                SparkSingleton<UIManager>.Instance.PopCommonMenu("钻石不足");
				return;
			}
				break;
        case "btn4":
			if(UserData.Instance.level < 13)
			{
                SparkSingleton<UIManager>.Instance.PopCommonMenu("提高队伍等级后开放");
				return;
			}
			// Opens the token shop, records this menu in the back log and closes itself.
			SparkSingleton<UIManager>.Instance.popMenu("TokenShopMenu");
			UpperBarLogic.Instance.addBackLog("GoldCupSubMenu");
			unpopMe();
			return;
        case "Match":
			btnMask[0].SetActive(false);
            btnMask[1].SetActive(true);
            btnArrow[0].SetActive(true);
            btnArrow[1].SetActive(false);
            // Match and RankList swap which button shows its mask and arrow, then fade to the
            // chosen panel: 1 for match, 0 for the rank list.
            StartCoroutine(SelectBar(1));
			break;
        case "RankList":
			btnMask[0].SetActive(true);
            btnMask[1].SetActive(false);
            btnArrow[0].SetActive(false);
            btnArrow[1].SetActive(true);
            StartCoroutine(SelectBar(0));
			break;
		default:
			break;
		}
	}

    #region 动画
    IEnumerator SelectBar(int selectType)
    {
        // Nothing happens when the requested panel is already shown. lastSelect changes only after
        // the wait, so a click during the fade starts another transition.
        if (lastSelect != selectType)
        {
            float time = matchAlpha.duration + matchAlpha.delay;
            if (selectType == 0)
            {
                // The rank list is shown first while the match panel fades forward, and the match
                // panel is hidden once the match tween's delay plus duration have passed.
                rankList.gameObject.SetActive(true);
                matchAlpha.PlayForward();
                rankListAlpha.PlayForward();
                yield return new WaitForSeconds(time);
                matchAlpha.gameObject.SetActive(false);
                lastSelect = selectType;

            }
            else
            {
                // On the reverse path the rank list is hidden at once, and the match panel is
                // reactivated and its fade played backward.
                rankList.gameObject.SetActive(false);
                matchAlpha.gameObject.SetActive(true);
                matchAlpha.PlayReverse();
                rankListAlpha.PlayForward();
                yield return new WaitForSeconds(time);
                lastSelect = selectType;
            }
        }
    }
    #endregion

    #region 排行榜
    public void onRankToggle()
    {
        // The index of the active toggle in group 1, plus 4. Tab 0 gives 4 (gold rank) and tab 1
        // gives 5 (diamond rank). A toggle not in rankTab gives 3, which matches no case but is
        // still stored.
        int selectType = (int)(rankTab.IndexOf(UIToggle.GetActiveToggle(1)) + 4);
        if (CurrentType == selectType)
            return;
        CurrentType = selectType;
        switch (selectType)
        {
            case 4:           
                setGoldTotalRank();
                break;
            case 5:
                setDiamondTotalRank();
                break;
        }    
    }
    private void setGoldTotalRank()
    {
        goldrankItem.SetActive(true);
        clearRank();
        goldrankItem.SetActive(false);
    }

    private void setDiamondTotalRank()
    {
        diamondRankItem.SetActive(true);
        clearRank();
        diamondRankItem.SetActive(false);
    }

    private void clearRank()
    {
        int cnt = rankGrid.transform.childCount;
        for (int i = 0; i < cnt; i++)
        {
            var go = rankGrid.transform.GetChild(i);
            rankGrid.RemoveChild(go);
            Destroy(go.gameObject);
        }
    }
    #endregion

    private void enterGame()
    {
        // The type is stored before the hp check, so it is set even when entry is refused.
        PVPPrepareMenu.selectedPVPType = selectedPVPType;
        if (UserData.Instance.hp < 0)
        {
            SparkSingleton<UIManager>.Instance.FloatBar("体力不足");
            return;
        }
        SparkSingleton<UIManager>.Instance.unpopAll();
        SparkSingleton<UIManager>.Instance.popMenu("MatchMenu");
    }
}
