/*
 * Runs the pre-match PVP shop, where the player buys up to four buffs and one prop with gold or
 * diamonds before starting a match. onStart builds the prop rarity tables and starts two
 * coroutines that fill the buff and prop slots. The slots either reuse the static dspBuff/dspProp
 * offers from an earlier opening or roll new random items. Money is taken from UserData when a
 * slot is ticked and given back on untick. A static reward-token total is kept alongside, and
 * cancels can also come through the UIShowSelectBuff events subscribed here. Refresh buttons ask
 * the server first, then reroll, and closing the menu without pressing start refunds what was
 * bought.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spark;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class PVPPrepareMenu : URMenuBase
{
    /// <summary>
    /// Shared odds threshold. Random.Range(0, 100) yields 0..99, so the buff test randomRate &lt;=
    /// 10 passes for 11 of 100 values. It is also the cumulative bound of level 1 or 2 in two rows
    /// of Prop_Random.
    /// </summary>
    const int Diamon_Item_Random = 10;
    /// <summary>
    /// Buff slots; InitBuffItem and the selection logic assume four entries.
    /// </summary>
    public UIShowBuffItem[] mBuffItem;
    /// <summary>
    /// Prop slots, indexed by the position of each rolled prop and scanned 0..3 in BuyPropItem.
    /// </summary>
    public UIShowBuffItem[] mPropItem;

    public UILabel mRewardItem;
    public UILabel mBuffRefreshCost;
    public UILabel mPropRefreshCost;
    public UIButton mBtnBuffRefresh;
    public UIButton mBtnPropRefresh;
    public UIShowSelectBuff m_ShowSelectBuff;
    public GameObject bagBtn;

    /// <summary>
    /// Only checked locally against gold before the refresh request; the actual balance afterwards
    /// comes from the server result.
    /// </summary>
    const int Refresh_Buff_Cost = 500;
    const int Refresh_Prop_Cost = 500;
    /// <summary>
    /// Item ids of buffs bought in this menu. Its count decides how many new buffs a refresh rolls
    /// and whether the buff refresh button stays enabled.
    /// </summary>
    private List<int> selectBuff = new List<int>();
    /// <summary>
    /// Links each bought buff's data to its slot toggle, so a cancel from the selection strip can
    /// untick it and refund it.
    /// </summary>
    private Dictionary<BuffItemData, UIToggle> dicSelectBuff = new Dictionary<BuffItemData, UIToggle>();
    /// <summary>
    /// The single prop currently bought; itemId -1 means none. Price and token are kept here so a
    /// refund can be made without the slot's BuffItemData.
    /// </summary>
    struct BuyProp
    {
        public int itemIndex;
        public int itemId;
        public int priceType;
        public int priceValue;
        public int token;
    }

    BuyProp buyProp;

    /// <summary>
    /// Static sum of reward tokens of everything bought here. It is reset on start and again when
    /// the menu is destroyed without start being pressed.
    /// </summary>
    public static int rewardTokenNum = 0;
    /// <summary>
    /// Four rows of cumulative thresholds, one row per refresh tier; GetRandomProp maps a 0..99
    /// roll to prop level k + 1 at the first threshold it is below.
    /// </summary>
    private int[][] Prop_Random = new int[4][];

    /// <summary>
    /// Counts successful prop refreshes in this menu instance, so the first refresh passes 1 and
    /// moves later rolls towards higher prop levels.
    /// </summary>
    private int propRefreshTimes = 0;

    public static int selectedPVPType { get; set; }
    /// <summary>
    /// Clamps zero or negative PVP types to 0.
    /// </summary>
    public static int rewardPVPType
    {
        get
        {
            return selectedPVPType <= 0 ? 0 : selectedPVPType;
        }
    }

    public override void onStart()
    {
        base.onStart();
        // Tokens from a previous session must not carry over into this one.
        rewardTokenNum = 0;
        // Example with row 0: a roll of 30 is first below 50 at k = 1, giving level 2. Row 3
        // ({0,0,45,100}) can never give levels 1 or 2; a roll of 45..99 gives level 4.
        Prop_Random[0] = new int[]{ 25, 50, 75, 100 };
        Prop_Random[1] = new int[] { Diamon_Item_Random, 40, 70, 100 };
        Prop_Random[2] = new int[] { 0, Diamon_Item_Random, 50, 100 };
        Prop_Random[3] = new int[] { 0, 0, 45, 100 };

        // Must run before InitBuffItem, because the buff roll count is 4 minus selectBuff.Count.
        InitAllBuyItem();
        // Type 0 means restore: if dspBuff still holds four ids from a previous opening, those
        // same buffs are shown instead of a new roll.
        StartCoroutine(InitBuffItem(0));
        StartCoroutine(InitPropItem(0));
        // Static selection data is cleared before the handlers are attached so that nothing from
        // an earlier menu is still listed.
        UIShowSelectBuff.ClearSelectData();
        UIShowSelectBuff.onBuffClick += OnBuffCancel;
        UIShowSelectBuff.onPropClick += OnPropCancel;
        CheckBagIsNothing();

        if (UserData.Instance.level + 1 == 5 && SparkSingleton<GuideManagerEx>.Instance.CurrentId != 2223)
        {
            SparkSingleton<GuideManagerEx>.Instance.ActiveGuide(GuideManagerEx.GuideId.ID2224);
        }
    }

    /// <summary>
    /// Counts owned items with a nonzero count that are of type 14 or 15, or of type 22 with a
    /// detail equal to the current hero's config id, and greys the bag button when that count is
    /// zero.
    /// </summary>
    private void CheckBagIsNothing()
    {
        var userItems = UserData.Instance.Items;
        int itemType;
        int PropNum = 0;
        for (int i = 0; i < userItems.Count; i++)
        {
            if (userItems[i].count == 0)
                continue;

            itemType = ItemConfig.Instance.GetItemType(userItems[i].itemId.ToString());
            if(itemType == 14)
            {
                PropNum++;
            }
            if(itemType == 15)
            {
                PropNum++;
            }        
            if (itemType == 22)
            {
                int petid = ItemConfig.Instance.GetItemDetail(userItems[i].itemId);
                if (petid == UserData.Instance.CurrentHero.configID)
                {
                    PropNum++;
                }
            }
        }
        if (PropNum == 0) {
            bagBtn.BeGray(false);
        } else {
            bagBtn.BeColours();
        }
       
    }

    void InitAllBuyItem()
    {
        selectBuff.Clear();
        ClearBuyProp();
    }

    /// <summary>
    /// Sets the -1 sentinels and re-enables prop refresh, which BuyPropItem disables while a prop
    /// is held.
    /// </summary>
    void ClearBuyProp()
    {
        buyProp.itemId = -1;
        buyProp.itemIndex = -1;
        buyProp.priceType = -1;
        buyProp.priceValue = 0;
        buyProp.token = 0;
        mBtnPropRefresh.isEnabled = true;
    }

    /// <summary>
    /// Static, so the current offers survive closing and reopening the menu; dspProp starts as
    /// null, which is why both lists are null-checked.
    /// </summary>
    static List<OneProp> dspProp = null;
    static List<int> dspBuff = new List<int>();
    public static void ClearDspItem()
    {
        if (dspBuff != null)
            dspBuff.Clear();
        if (dspProp != null)
            dspProp.Clear();
    }

    IEnumerator InitBuffItem(int initType)
    {
        List<OneBuff> buffItem;
        // Refresh and restore both pass through here. On refresh, dspBuff (the shown ids plus the
        // bought ids) is handed to GetRandomBuff so that none of them come back.
        if (initType == 0 && dspBuff.Count == 4)
        {
            buffItem = GetDspBuff(dspBuff);
        }
        else
        {
            buffItem = GetRandomBuff(4 - selectBuff.Count, dspBuff);
        }

        int itemIndex = 0;
        // Rebuilt from scratch below, so the next refresh excludes exactly what is on screen now.
        dspBuff.Clear();

        for (int i = 0; i < buffItem.Count; i++)
        {
            OneBuff item = buffItem[i];
            bool isDiamondItem = item.priceType == 1;
            string des = ItemConfig.Instance[item.itemId.ToString()].name;
            Sprite sprite = ItemConfig.Instance.GetBuffIcon(item.itemId.ToString());
            BuffItemData data = new BuffItemData { itemId = item.itemId, rewardToken = item.token, icon = sprite, des = des, cost = item.priceValue, isDiamond = isDiamondItem, numInPack = 0 };
            // Slots whose toggle is on hold bought buffs and are skipped. Example: with slot 1
            // bought, three new buffs land in slots 0, 2 and 3. An item with no free slot is not
            // shown but is still recorded.
            while (itemIndex < 4 && mBuffItem[itemIndex].toggle.value)
            {
                itemIndex++;
            }
            if (itemIndex < 4)
            {
                mBuffItem[itemIndex].ShowItem(data, OnBuffItemClicked);
                itemIndex++;
            }

            dspBuff.Add(item.itemId);
            // Staggers the slot updates by 0.04 seconds each.
            yield return new WaitForSeconds(0.04f);
        }
        // Bought ids are appended so a later refresh does not offer them again.
        for (int i = 0; i < selectBuff.Count; i++)
        {
            dspBuff.Add(selectBuff[i]);
        }
    }

    IEnumerator InitPropItem(int refreshTimes)
    {
        List<OneProp> itemProp;

        // refreshTimes 0 is the restore path, used only when four props are already saved.
        if (refreshTimes == 0 && dspProp != null && dspProp.Count == 4)
        {
            itemProp = dspProp;
        }
        else
        {
            itemProp = GetRandomProp(refreshTimes, dspProp);
        }

        for (int i = 0; i < itemProp.Count; i++)
        {
            OneProp item = itemProp[i];
            bool isDiamondItem = item.priceType == 1;
            string des = ItemConfig.Instance[item.itemId.ToString()].name;
            bool isCore = false;
            Sprite sprite;
            // Items whose detail equals 1999 take their icon from the current hero's unique prop
            // config instead of the item config.
            if (ItemConfig.Instance[item.itemId.ToString()].detail == 1999)
            {
                int heroCfgId = UserData.Instance.CurrentHero.configID;
                int uniqueId = HeroConfigData.Instance.GetOneHeroSpecData(heroCfgId).uniquePropId;
                string propIcon = PropConfigData.Instance.GetOnePropSpecData(uniqueId).ani;
                sprite = SparkSingleton<PreLoadManager>.Instance.GetItemIcon(propIcon);
            }
            else
            {
                sprite = ItemConfig.Instance.GetItemSprite(item.itemId.ToString(), ref isCore);
            }
            BuffItemData data = new BuffItemData { itemId = item.itemId, rewardToken = item.token, icon = sprite, des = des, cost = item.priceValue, isDiamond = isDiamondItem, numInPack = 0 };
            mPropItem[i].ShowItem(data, OnPropItemClicked);
            yield return new WaitForSeconds(0.04f);
        }
        // Saved only after every slot has been shown, and the list is passed as exsitItem on the
        // next refresh.
        dspProp = itemProp;
    }

    /// <summary>
    /// Builds the offer in a fixed order: an optional pack prop, one diamond prop, then rarity
    /// rolls up to four. Each picked prop is removed from allProp so that no prop appears twice.
    /// </summary>
    List<OneProp> GetRandomProp(int refreshTime, List<OneProp> exsitItem)
    {
        List<OneProp> dsp = new List<OneProp>();
        List<OneProp> packProp = ItemPropConfig.Instance.GetPropItemInPack();
        List<OneProp> allProp = new List<OneProp>((ItemPropConfig.Instance.Values));

        OneProp randomItem;
        if (packProp != null && packProp.Count > 0)
        {
            // When more than one pack prop exists, the previous first slot is left out so the pack
            // slot changes on refresh.
            if (packProp.Count > 1 && exsitItem != null && exsitItem.Count > 0)
            {
                packProp.Remove(exsitItem[0]);
            }

            randomItem = packProp.PickRandom();
            dsp.Add(randomItem);
            allProp.Remove(randomItem);
        }

        if (exsitItem != null)
        {
            // With a pack slot present, exsitItem[0] was that slot and is handled above, so
            // exclusion starts at 1.
            int index = packProp != null && packProp.Count > 0 ? 1 : 0;
            for (int i = index; i < exsitItem.Count; i++)
            {
                allProp.Remove(exsitItem[i]);
            }
        }

        //find Diamon Item
        var diamondItem = allProp.FindAll(s => s.priceType == 1);
        randomItem = diamondItem.PickRandom();
        dsp.Add(randomItem);
        allProp.Remove(randomItem);

        int[] propRate;
        // Tiers: refreshes 0..3 use row 0, 4..6 row 1, 7..9 row 2, 10 and over row 3. Example:
        // after 5 refreshes row 1 applies, so a roll of 5 gives level 1 and a roll of 55 gives
        // level 3.
        if (refreshTime <= 3)
        {
            propRate = Prop_Random[0];
        }
        else if (refreshTime <= 6)
        {
            propRate = Prop_Random[1];
        }
        else if (refreshTime <= 9)
        {
            propRate = Prop_Random[2];
        }
        else
        {
            propRate = Prop_Random[3];
        }

        // Usually 2 with a pack prop and 3 without.
        int needCreateCount = 4 - dsp.Count;

        for (int i = 0; i < needCreateCount; i++)
        {
            int randomRate = UnityEngine.Random.Range(0, 100);
            int propLevel = 1;
            for (int k = 0; k < propRate.Length; k++)
            {
                if (randomRate < propRate[k])
                {
                    propLevel = k + 1;
                    break;
                }
            }

            List<OneProp> candidate = allProp.FindAll(s => s.type == propLevel);
            // If no unused prop of the rolled level remains, the slot is skipped and the result
            // holds fewer than four props.
            if (candidate == null || candidate.Count == 0)
            {
                SparkLog.LogError("propLevel =" + propLevel + " less than 4,Err!");
                continue;
            }

            randomItem = candidate.PickRandom();
            dsp.Add(randomItem);
            allProp.Remove(randomItem);
        }
        return dsp;
    }

    /// <summary>
    /// Maps saved ids back to config entries in order; ids no longer in the config are dropped,
    /// which can leave fewer than four.
    /// </summary>
    List<OneBuff> GetDspBuff(List<int>  exsitBuff)
    {
        List<OneBuff> dsp = new List<OneBuff>();
        List<OneBuff> allBuff = new List<OneBuff>((ItemBuffConfig.Instance.Values));
        for (int i = 0; i < exsitBuff.Count; i++)
        {
           var oneBuff =  allBuff.Find(s => s.itemId == exsitBuff[i]);
           if (oneBuff != null)
           {
               dsp.Add(oneBuff);
           }
        }
        return dsp;
    }

    List<OneBuff> GetRandomBuff(int count,List<int> exsitBuff)
    {
        List<OneBuff> dsp = new List<OneBuff>();
        List<OneBuff> allBuff = new List<OneBuff>((ItemBuffConfig.Instance.Values));
        for (int i = 0; i < exsitBuff.Count; i++)
        {
            var candidate = allBuff.Find(s => s.itemId == exsitBuff[i]);
            if (candidate != null)
            {
                allBuff.Remove(candidate);
            }
        }

        var diamonCandidate = allBuff.FindAll(s => s.priceType == 1);
        var goldCandidate = allBuff.FindAll(s => s.priceType == 0);
        int randomRate;
        for (int i = 0; i < count; i++)
        {
            randomRate = UnityEngine.Random.Range(0, 100);
            // The first slot is always a diamond buff while one is available; later slots become
            // diamond on an 11-in-100 roll. Example with count 3: slot 0 diamond, a roll of 7
            // diamond, a roll of 60 gold. With no diamond buffs left it falls through to gold.
            if (i == 0 || randomRate <= Diamon_Item_Random)
            {
                if (diamonCandidate.Count > 0)
                {
                    OneBuff diamonRandom = diamonCandidate.PickRandom();
                    dsp.Add(diamonRandom);
                    // Picked buffs are removed from their candidate list so one roll never repeats
                    // a buff.
                    diamonCandidate.Remove(diamonRandom);
                    continue;
                }
            } 

            var goldRandom = goldCandidate.PickRandom();
            dsp.Add(goldRandom);
            goldCandidate.Remove(goldRandom);
        }

        return dsp;
    }

    void BuyPropItem(BuffItemData item, UIToggle toggle)
    {
        rewardTokenNum += item.rewardToken;
        ReduceMoney(item);
        buyProp.itemId = item.itemId;
        buyProp.priceType = item.isDiamond ? 1 : 0;
        buyProp.priceValue = item.cost;
        buyProp.token = item.rewardToken;
        // The slot index is found by matching the toggle, so a later switch or cancel can untick
        // the right slot.
        for (int i = 0; i < 4; i++)
        {
            if (mPropItem[i].toggle.Equals(toggle))
            {
                buyProp.itemIndex = i;
                break;
            }
        }
        // Prop refresh stays locked while a prop is held so the bought slot cannot be rerolled;
        // ClearBuyProp unlocks it.
        mBtnPropRefresh.isEnabled = false;
    }

    void OnPropItemClicked(BuffItemData item, UIToggle toggle)
    {

        if (buyProp.itemId == -1)      //you buy nothing
        {
            if (!IsMoneyEough(item))
            {
                toggle.value = false;
                return;
            }
            BuyPropItem(item, toggle);
        }
        else if (item.itemId != buyProp.itemId) //you select other
        {
            // When switching, the old prop is refunded first, so the affordability check counts
            // that money. Example: 100 gold, old prop 300, new prop 350: after the refund there
            // are 400, so the switch succeeds.
            if (buyProp.priceType == 0)
            {
                UserData.Instance.gold += buyProp.priceValue;
            }
            else
            {
                UserData.Instance.diamond += buyProp.priceValue;
            }
            rewardTokenNum -= buyProp.token;

            if (!IsMoneyEough(item))
            {
                // Cannot afford it: re-tick the old slot, untick the new one, and take back the
                // refund and its token, leaving the state as before.
                mPropItem[buyProp.itemIndex].toggle.value = true;
                toggle.value = false;
                if (buyProp.priceType == 0)
                {
                    UserData.Instance.gold -= buyProp.priceValue;
                }
                else
                {
                    UserData.Instance.diamond -= buyProp.priceValue;
                }
                rewardTokenNum += buyProp.token;
                return;
            }

            mPropItem[buyProp.itemIndex].toggle.value = false;
            BuyPropItem(item, toggle);

        }
        else if (item.itemId == buyProp.itemId)                         //you cancel
        {
            AddMoney(item);
            toggle.value = false;
            ClearBuyProp();
            rewardTokenNum -= item.rewardToken;
        }

        // Passes buyProp.itemId to the strip, which is -1 after a cancel.
        m_ShowSelectBuff.SetSelectProp(buyProp.itemId, false);
    }

    void OnBuffItemClicked(BuffItemData item, UIToggle toggle)
    {
        // Decides by the toggle's new state together with membership. Any other combination
        // changes nothing but still refreshes the button and the mask.
        if (toggle.value && !selectBuff.Contains(item.itemId))            //you select it
        {
            if (!IsMoneyEough(item))
            {
                toggle.value = false;
                return;
            }

            rewardTokenNum += item.rewardToken;

            ReduceMoney(item);
            selectBuff.Add(item.itemId);
            dicSelectBuff.Add(item, toggle);
            m_ShowSelectBuff.AddSelectBuff(item.itemId, false);
        }
        else if (!toggle.value && selectBuff.Contains(item.itemId))       //you cancel
        {
            rewardTokenNum -= item.rewardToken;
            AddMoney(item);
            selectBuff.Remove(item.itemId);
            dicSelectBuff.Remove(item);
            m_ShowSelectBuff.RemoveSelectBuff(item.itemId);
        }

        UpdateBuffFreshBtn();
        MaskBuffInBag();
    }

    void UpdateBuffFreshBtn()
    {
        // With four buffs bought there is nothing left to reroll.
        if (selectBuff.Count == 4)
        {
            mBtnBuffRefresh.isEnabled = false;
        }
        else
        {
            mBtnBuffRefresh.isEnabled = true;
        }
    }

    bool IsMoneyEough(BuffItemData item)
    {
        if (item.isDiamond)
        {
            if (UserData.Instance.diamond < item.cost)
            {
                popCommonMenu("钻石不足");
                return false;
            }
        }
        else
        {
            if (UserData.Instance.gold < item.cost)
            {
                popCommonMenu("胜利币不足");
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Changes only the local UserData balance and redraws the upper bar.
    /// </summary>
    void AddMoney(BuffItemData item)
    {
        if (item.isDiamond)
        {
            UserData.Instance.diamond += item.cost;
        }
        else
        {
            UserData.Instance.gold += item.cost;
        }
        UpperBarLogic.Instance.updateValues();
    }

    void ReduceMoney(BuffItemData item)
    {
        if (item.isDiamond)
        {
            UserData.Instance.diamond -= item.cost;
        }
        else
        {
            UserData.Instance.gold -= item.cost;
        }
        UpperBarLogic.Instance.updateValues();
    }
    bool isStartClicked = false;
    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable)
        {
            return;
        }

        if (this.isFadeOut)
        {
            return;
        }
        base.OnClick(btn);

        switch (btn.name)
        {
            case "btnStart":
                // Marks the purchases as committed so OnDestroy does not refund them.
                isStartClicked = true;
                SparkSingleton<UIManager>.Instance.popMenu("MatchMenu", true);
                break;
            case "btnRefreshBuff":
                RefreshBuff();
                break;
            case "btnRefreshProp":
                RefreshProp();
                break;
            case "btnBag":
                PrepareBagMenuLogic bagMenu = SparkSingleton<UIManager>.Instance.popMenu<PrepareBagMenuLogic>("PrepareBagMenu", true);
                // OnBagMenuConfirm turns the slot effects back on, since they are switched off
                // while the bag menu is open.
                bagMenu.OnConfirmClick = OnBagMenuConfirm;
                EnableUIEffect(false);
                break;
            default:
                break;
        }
    }

    public override void unpopMe()
    {
        UpperBarLogic.Instance.hideMe(true);
        base.unpopMe();
    }

    void OnDestroy()
    {
        // The events are static and would otherwise keep calling this destroyed menu.
        UIShowSelectBuff.onBuffClick -= OnBuffCancel;
        UIShowSelectBuff.onPropClick -= OnPropCancel;
        if (!isStartClicked)
        {
            rewardTokenNum = 0;
            // Shadows the selectBuff field; only entries from this shop are refunded, and bag
            // entries are skipped.
            List<UIShowSelectBuff.SelectBuff> selectBuff = UIShowSelectBuff.selectBuff; 
            for (int i = 0; i < selectBuff.Count; i++)
            {
                if (selectBuff[i].isBag)
                    continue;
                foreach (KeyValuePair<BuffItemData, UIToggle> item in dicSelectBuff)
                {
                    if (item.Key.itemId == selectBuff[i].id)
                    {
                        BuffItemData itemData = item.Key;
                        AddMoney(itemData);
                    }
                }
            }

            // With nothing bought, priceType is -1 and priceValue is 0, so this adds 0 diamonds.
            if (buyProp.priceType == 0)
            {
                UserData.Instance.gold += buyProp.priceValue;
            }
            else
            {
                UserData.Instance.diamond += buyProp.priceValue;
            }
            UIShowSelectBuff.ClearSelectData();
        }
    }

    void EnableUIEffect(bool enable)
    {
        for (int i = 0; i < mBuffItem.Length; i++)
        {
            mBuffItem[i].EnableEffect(enable);
        }

        for (int i = 0; i < mPropItem.Length; i++)
        {
            mPropItem[i].EnableEffect(enable);
        }
    }

    /// <summary>
    /// Called from the selection strip. Bag items were not paid for here, so they only update the
    /// mask.
    /// </summary>
    void OnBuffCancel(int buffId, bool isBag)
    {
        MaskBuffInBag();
        if (isBag)
        {
            return;
        }

        foreach (KeyValuePair<BuffItemData, UIToggle>  item in dicSelectBuff)
        {
            if (item.Key.itemId ==  buffId)
            {
                BuffItemData itemData = item.Key;
                item.Value.value = false;
                rewardTokenNum -= itemData.rewardToken;
                AddMoney(itemData);
                selectBuff.Remove(itemData.itemId);
                UpdateBuffFreshBtn();
                dicSelectBuff.Remove(item.Key);
                // Leaving the loop right after Remove is needed, since changing a Dictionary while
                // a foreach is enumerating it makes the enumerator throw.
                break;
            }
        }
 
    }

    /// <summary>
    /// Refunds from the stored buyProp values, because the strip supplies only an id.
    /// </summary>
    void OnPropCancel(int id, bool isBag)
    {
        if (isBag)
        {
            return;
        }

        if (buyProp.itemId == -1)      //you buy nothing
        {
            return;
        }
        if (buyProp.priceType == 0)
        {
            UserData.Instance.gold += buyProp.priceValue;
        }
        else
        {
            UserData.Instance.diamond += buyProp.priceValue;
        }
        rewardTokenNum -= buyProp.token;
        UpperBarLogic.Instance.updateValues();
        mPropItem[buyProp.itemIndex].toggle.value = false;

        ClearBuyProp();
    }

    void OnBagMenuConfirm()
    {
        m_ShowSelectBuff.ShowSelectItem();
        EnableUIEffect(true);
        MaskBuffInBag();
    }

    /// <summary>
    /// When the strip holds four entries, bought or from the bag, only ticked slots stay clickable
    /// so they can be unticked. Otherwise any slot showing a buff chosen from the bag is disabled.
    /// Example: bag buff shown in slot 2, so slot 2 is locked.
    /// </summary>
    void MaskBuffInBag()
    {
        List<UIShowSelectBuff.SelectBuff> selectItems = UIShowSelectBuff.selectBuff;
        if (selectItems.Count == 4)
        {
            for (int i = 0; i < mBuffItem.Length; i++)
            {
                if (!mBuffItem[i].toggle.value)
                {
                    mBuffItem[i].EnableToggle(false);
                }
                else
                {
                    mBuffItem[i].EnableToggle(true);
                }
            }
            return;
        }
   
        bool isSameBuff = false;
        for (int i = 0; i < mBuffItem.Length; i++)
        {
            isSameBuff = false;
            for (int j = 0; j < selectItems.Count; j++)
            {
                if (!selectItems[j].isBag)
                    continue;
                if (selectItems[j].id == mBuffItem[i].ItemId)
                {
                    isSameBuff = true;
                }
            }
            mBuffItem[i].EnableToggle(!isSameBuff);
        }
    }

    void RefreshBuff()
    {
        if (UserData.Instance.gold < Refresh_Buff_Cost)
        {
            popCommonMenu("胜利币不足");
            return;
        }
        // The server performs the refresh; on success its totals replace the local currency and
        // the unbought slots are rerolled with type 1.
        StartCoroutine(SparkSingleton<URRestClient>.Instance.doRefreshBuffAndProp(0, (ResourceResult result) =>
        {
            if (result.Success)
            {
                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                delayRefreshBuff();
            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message, null);
            }
        }));
    }

    public void delayRefreshBuff()
    {
        StartCoroutine(InitBuffItem(1));
    }

    void RefreshProp()
    {
        if (UserData.Instance.gold < Refresh_Prop_Cost)
        {
            popCommonMenu("胜利币不足");
            return;
        }
        StartCoroutine(SparkSingleton<URRestClient>.Instance.doRefreshBuffAndProp(1, (ResourceResult result) =>
        {
            if (result.Success)
            {
                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                // Incremented only on success, so failed requests do not raise the rarity tier.
                propRefreshTimes++;
                delayRefreshProp(propRefreshTimes);
            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message, null);
            }
        }));
    }

    public void delayRefreshProp(int refreshTimes)
    {
        StartCoroutine(InitPropItem(refreshTimes));
    }
}
