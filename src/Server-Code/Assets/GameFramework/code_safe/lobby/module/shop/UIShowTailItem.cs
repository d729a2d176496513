/*
 * Shows one tail accessory card with its lock, equip and purchase state, and drives equip, unequip
 * and buy requests. ShowItem fills the card and sets btnState, which PayBtnClick then reads to
 * choose between equipping, unequipping or buying; each successful request changes btnState again,
 * through UpdateBtnState or directly. Buying chains into equipping: after a successful purchase,
 * onPayBtnClick sets the state to Select and calls PayBtnClick. Remaining time comes from the
 * user's item count for the tail, which SetLeftTimes reads as an expiry time in seconds.
 */
using UnityEngine;
using System.Collections;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System.Collections.Generic;
using Spark;
using RalbeTia;

public class UIShowTailItem : SparkBehaviour
{
    /// <summary>
    /// Everything the card needs for one tail; subData must hold at least two entries because
    /// ShowItem reads index 1.
    /// </summary>
    public class TailData
    {
        //头饰itemId
        public int tailItemId;
    
        //头饰对应的英雄id
        public int heroCfgId;
   
        //头饰是否自配
        public bool isUnqiue;
        //头饰名字
        public string tailName;
        //头饰简介
        public string tailDes;
        //头饰图片
        public Sprite tailImg;
    
        //头饰是否已解锁
        public bool isUnlock;

        //头饰装备状态
        public bool isSelected;
    
        //解锁需求描述
        public string unlockDes;

        public Sprite heroImg;

        //7天 30天
        public List<SubTailData> subData;
    }

    public class SubTailData
    {
        public string tailName;
        public int stayTime;
        public Sprite tailImg;
        public int rewardToken;
        public int costNum;
        public string buyKey;
    }

    /// <summary>
    /// Invoked with this card's data after each successful equip or unequip.
    /// </summary>
    System.Action<TailData> OnTailSelect;

    TailData tailData;

    SubTailData subtailData;
    //头饰名字
    public UILabel mTailName;
    //头饰图片
    public UI2DSprite mTailIcon;
    //头饰描述
    public UILabel mTailDes;
    //按钮区域
    public Transform mBtnBuy;
    //已装备
    public Transform mSelected;
    //选择装备
    public Transform mSelect;
    //未解锁
    public Transform mLocked;
    //购买
    public Transform mBuy;

    public Transform mPreview;

    public GameObject unlockBtn;
    public GameObject selectBtn;
    public GameObject hasSelectBtn;
    public GameObject buyBtn;
    public GameObject unSelectBtn;
    //需要的钻石
    public UILabel costLabel;
    //未解锁时的英雄图片
    public UI2DSprite mHeroIcon;
    //解锁描述
    public Transform mLockMask;
    public UILabel mLockDes;
    //剩余时间
    public UILabel mLeftDay;
    public UILabel mLeftHour;

    public UILabel stayTimeLabel;

    /// <summary>
    /// Index 0 is shown for the equipped look and index 1 for the selectable look, so at least two
    /// entries are needed.
    /// </summary>
    public GameObject[] selectBackGround;

    /// <summary>
    /// Decides what PayBtnClick does: Select equips, unSelect unequips, Buy purchases, and Disable
    /// does nothing.
    /// </summary>
    enum BtnSate
    {
        Select,
        Buy,
        Disable,
        unSelect,
    }
    BtnSate btnState = BtnSate.Disable;

    public TailData ItemData
    {
        get 
        {
            return tailData;
        }
    }

    /// <summary>
    /// Only turns controls on, never off, so anything else that is visible comes from the prefab's
    /// starting state.
    /// </summary>
    public void ShowItem(TailData data, System.Action<TailData> onTailSelect)
    {
        tailData = data;
        // The second duration entry supplies the price and buyKey for every purchase made from
        // this card.
        subtailData = data.subData[1];
        OnTailSelect = onTailSelect;
     
        mTailName.text = "[F6F907]" + data.tailName +"(7天)";
        mTailDes.text = data.tailDes;
        mTailIcon.sprite2D = data.tailImg;

        if (data.isUnqiue)
        {
            LoadUnqiueTail(data);
        }
        else
        {
            LoadCommTail(data);
        }
        costLabel.text = subtailData.costNum.ToString();
    }

    //------------重构二期头饰的相关代码----

    //加载独有头饰
    private void LoadUnqiueTail(TailData data)
    {
        // Unique tails cannot be bought from this card. A locked one shows its unlock description
        // and unlock button and leaves btnState at Disable. An equipped one also keeps its earlier
        // state, so PayBtnClick ignores both.
        if (data.isUnlock)
        {
            mLockMask.gameObject.SetActive(false);
            if (data.isSelected)
            {
               //已装备
                hasSelectBtn.SetActive(true);
            }
            else
            {
                //未装备
                btnState = BtnSate.Select;
                selectBtn.SetActive(true);
            }
        }
        else
        {
            //解锁条目
            mLockDes.text = data.unlockDes;
            unlockBtn.SetActive(true);
            
        }

        SetLeftTimes(data);
    }

    //加载通用头饰
    private void LoadCommTail(TailData data)
    {
        // Common tails never show the lock mask: locked ones become buyable, unlocked ones can be
        // equipped, and the equipped one can be taken off.
        mLockMask.gameObject.SetActive(false);
        //通用头饰有了发现和未发现
        if (data.isUnlock)
        {
            //已发现
            if (data.isSelected)
            {
                //装备状态
                selectBackGround[0].SetActive(true);
                selectBackGround[1].SetActive(false);

                hasSelectBtn.SetActive(true);
                btnState = BtnSate.unSelect;
            }
            else
            {
                //可装备状态
                btnState = BtnSate.Select;
                selectBtn.SetActive(true);
            }
        }
        else
        {
            //购买才可以发现的状态
            btnState = BtnSate.Buy;
            buyBtn.SetActive(true);

        }
        SetLeftTimes(data);
    }

    //已装备
    private void ShowBtnSelected()
    {
        // HideBtn runs first so only one state button stays visible; the Disable set here is
        // overwritten by UpdateBtnState.
        HideBtn();
        hasSelectBtn.SetActive(true);
        selectBackGround[0].SetActive(true);
        selectBackGround[1].SetActive(false);
        btnState = BtnSate.Disable;
    }
    //去装备
    private void ShowBtnToSelect()
    {
        HideBtn();
        selectBtn.SetActive(true);
        selectBackGround[1].SetActive(true);
        selectBackGround[0].SetActive(false);
        btnState = BtnSate.Select;
    }
    //解锁
    private void ShowBtnUnlock()
    {
       
        // Switches whole panels rather than buttons: the locked panel replaces both the equipped
        // area and the buy area.
        mSelected.gameObject.SetActive(false);
        mBtnBuy.gameObject.SetActive(false);
        mLocked.gameObject.SetActive(true);
        btnState = BtnSate.Disable;
    }
    //购买
    private void ShowBtnBuy()
    {
        mSelected.gameObject.SetActive(false);
        mBtnBuy.gameObject.SetActive(true);
        HideBtn();
        mBuy.gameObject.SetActive(true);

        btnState = BtnSate.Buy;
    }

    //隐藏改变状态的相关按钮
    void HideBtn(){
        hasSelectBtn.SetActive(false);
        selectBtn.SetActive(false);
        unlockBtn.SetActive(false);
        buyBtn.SetActive(false);
    }
    //头饰剩余时间
    void SetLeftTimes(TailData data)
    {
        // The hour label is never shown; hours are appended to the day label or written into it
        // instead.
        mLeftHour.cachedGameObject.SetActive(false);
        if (!data.isUnlock)
        {
            mLeftDay.cachedGameObject.SetActive(false);
            return;
        }

        System.DateTime start = new System.DateTime(2015,7,1);
        // Both sides count seconds from the same fixed reference date, so the item count for the
        // tail is read as the second at which it expires.
        long now = ClientTime.Now.DataTime2UnixTime() - start.DataTime2UnixTime();
        int timeEnd = UserDataExt.GetItemNum(UserData.Instance,data.tailItemId);

        int timespace = timeEnd - (int)now;
        // Integer division truncates, so anything under one full day gives 0 days.
        int day = timespace / 1 / 60 / 60 / 24;
        if(day > 0)
        {
            mLeftDay.cachedGameObject.SetActive(true);
            mLeftDay.text = "剩余" + day.ToString() + "天";
        }

        // Example: 100000 seconds left gives day 1 and hour 100000/3600 - 24 = 3, so the label
        // shows 1 day and 3 hours. A span of zero or less sets no text and leaves the day label as
        // it was.
        int hour = timespace / 60 / 60 - day * 24;
        if (hour > 0)
        {
            if (day > 0)
            {
                mLeftDay.text += hour + "时";
            }
            else
            {
                mLeftDay.cachedGameObject.SetActive(true);
                mLeftDay.text = "剩余" + hour.ToString() + "时";
            }
           
        }
    }

    public void PayBtnClick()
    {
        // Disable and any other state reach default and do nothing.
        switch(btnState)
        {
           case BtnSate.Select:
                // The client updates its own tail and button state only after the server confirms.
                StartCoroutine(SparkSingleton<URRestClient>.Instance.equipTail(tailData.tailItemId, result =>
                {
                    if (result.Success)
                    {
                        UserData.Instance.tail = tailData.tailItemId;
                        tailData.isSelected = true;
                        UpdateBtnState();
                        if (OnTailSelect != null)
                        {
                            OnTailSelect(tailData);
                        }
                    }
                    else
                    {
                        SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                    }
                }));
               break;
           case BtnSate.Buy:
                onPayBtnClick();
               break;
           case BtnSate.unSelect:
                // Unequipping sends -1 as the tail id and stores -1 locally on success.
                StartCoroutine(SparkSingleton<URRestClient>.Instance.equipTail(-1, result =>
                {
                    if (result.Success)
                    {
                        UserData.Instance.tail = -1;
                        tailData.isSelected = false;
                        UpdateBtnState();
                        if (OnTailSelect != null)
                        {
                            OnTailSelect(tailData);
                        }
                    }
                    else
                    {
                        SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                    }
                }));
               break;
          default:
               break;
        }
    }

    private void onPayBtnClick()
    {
        // A local balance check only; the server's purchase result still decides the outcome.
        if (subtailData.costNum > UserData.Instance.diamond)
        {
            SparkSingleton<UIManager>.Instance.PopFloatingBar("钻石不足");
            return;
        }
        StartCoroutine(SparkSingleton<URRestClient>.Instance.diamondPurchase(subtailData.buyKey, result =>
        {
            if (result.Success && result.Rewards.Count > 0)
            {
                // Marked unlocked before the time refresh, so SetLeftTimes computes the remaining
                // time instead of hiding the label.
                tailData.isUnlock = true;
                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);
                int heroId = int.Parse(subtailData.buyKey.Substring("Dress".Length));
                int tailItemId = DressConfig.Instance.GetDressData(heroId).itemId;
                SparkSingleton<NewFunctionManager>.Instance.ActiveNewTail(tailItemId);
                SetLeftTimes(tailData);
                // Forcing Select and then calling PayBtnClick turns a successful purchase straight
                // into an equip request.
                btnState = BtnSate.Select;
                PayBtnClick();
            }
            else
            {
                CommonMenuLogic popMenu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu");
                popMenu.setText(result.Message);
            }
        }));
    }

    public void PreviewBtnClick()
    {
        TailPreViewMenu preView = SparkSingleton<UIManager>.Instance.popMenu<TailPreViewMenu>("TailPreviewMenu");
        preView.Show(tailData.tailItemId,tailData.heroCfgId);
    }

    public void UpdateBtnState()
    {
        if (tailData.isSelected)
        {
            ShowBtnSelected();
            // Must come after ShowBtnSelected, which sets Disable; without this line the card
            // could not be unequipped.
            btnState = BtnSate.unSelect;
        }
        else
        {
            ShowBtnToSelect();
            btnState = BtnSate.Select;
        }
    }

    /// <summary>
    /// Waits one frame before looking up the menu, then waits on it through EventWaiter.
    /// </summary>
    private IEnumerator popGuide()
    {
        yield return null;
        NewFunctionMenu newMenu = SparkSingleton<UIManager>.Instance.getMenu<NewFunctionMenu>();
        yield return StartCoroutine(EventWaiter.Wait(newMenu));
    }

    /// <summary>
    /// Has the same effect on the card as a purchase, without the server call: unlocked, selectable
    /// button, refreshed time.
    /// </summary>
    private void OnTailGot()
    {
        tailData.isUnlock = true;
        ShowBtnToSelect();
        SetLeftTimes(tailData);
    }

    private IEnumerator checkTailGotTask()
    {
        NewFunctionMenu newMenu = SparkSingleton<UIManager>.Instance.getMenu<NewFunctionMenu>();

        // Waits only when the menu is currently open; otherwise the coroutine ends at once.
        if(newMenu != null)
        {
            yield return StartCoroutine(EventWaiter.Wait(newMenu));
        }
        
    }
}
