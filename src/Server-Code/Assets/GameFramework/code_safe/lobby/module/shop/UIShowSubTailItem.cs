/*
 * Shows one purchasable duration of a tail item and buys it with diamonds. ShowItem must be called
 * first: it stores the data and the callback that PayBtnClick later uses, and picks which duration
 * marker and reward label to show. PayBtnClick checks the local diamond balance, sends the
 * purchase, and on success updates user data, marks the tail as new, runs the callback and closes
 * the sub-shop menu.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using Spark;
using RalbeTia;

public class UIShowSubTailItem : SparkBehaviour
{
  
    //头饰名字
    public UILabel mTailName;
    //头饰图片
    public UI2DSprite mTailIcon;
    public UILabel mCostNum;
    //七天
    public GameObject mTime7Days;
    //30天
    public GameObject mTime30Days;
    //7天奖励徽章数量
    public UILabel mRewardToken7Days;
    //30天奖励徽章数量
    public UILabel mRewardToken30Days;


    /// <summary>
    /// Per-duration display and purchase data; buyKey is sent with the purchase request and is also
    /// parsed for a hero id after the purchase succeeds.
    /// </summary>
    public class SubTailData
    {
        public string tailName;
        public int stayTime;
        public Sprite tailImg;
        public int rewardToken;
        public int costNum;
        public string buyKey;
    }

    SubTailData tailData;

    System.Action OnTailGot;

    public void ShowItem(SubTailData data,System.Action onTailGot)
    {
        tailData = data;
        OnTailGot = onTailGot;
        mTailName.text = data.tailName;
        mTailIcon.sprite2D = data.tailImg;
        mCostNum.text = data.costNum.ToString();

        // A stayTime of 1 uses the first marker and reward label, and 7 uses the second; any other
        // value only logs, leaving both markers and labels as they were.
        if (data.stayTime == 1)
        {
            mTime7Days.SetActive(true);
            mTime30Days.SetActive(false);
            mRewardToken7Days.text = data.rewardToken.ToString();
            mRewardToken30Days.cachedGameObject.SetActive(false);
        }
        else if (data.stayTime == 7)
        {
            mTime7Days.SetActive(false);
            mTime30Days.SetActive(true);
            mRewardToken30Days.text = data.rewardToken.ToString();
            mRewardToken7Days.cachedGameObject.SetActive(false);
        }
        else 
        {
            SparkLog.LogError("stay time err,time=" + data.stayTime);
        }
    }

    public void PayBtnClick()
    {
        if (tailData.costNum > UserData.Instance.diamond)
        {
            CommonMenuLogic popMenu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu");
            popMenu.setText("钻石不足");
            return;
        }
        StartCoroutine(SparkSingleton<URRestClient>.Instance.diamondPurchase(tailData.buyKey, result =>
        {
            // A success with an empty reward list is handled like a failure and shows the server
            // message.
            if (result.Success && result.Rewards.Count > 0)
            {
                UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);
                // buyKey must be the prefix Dress followed by an integer, for example Dress12
                // gives hero 12; anything else makes int.Parse throw inside the callback.
                int heroId = int.Parse(tailData.buyKey.Substring("Dress".Length));
                int tailItemId = DressConfig.Instance.GetDressData(heroId).itemId;

                SparkSingleton<NewFunctionManager>.Instance.ActiveNewTail(tailItemId);

                if(OnTailGot != null)
                {
                    OnTailGot();
                }
               SparkSingleton<UIManager>.Instance.unpopMenu<SubShopMenuLogic>();
            }
            else
            {
                CommonMenuLogic popMenu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu");
                popMenu.setText(result.Message);
            }
        }));
    }

}
