/*
 * Displays one shop offer and performs its purchase. The owning shop fills the hidden public
 * fields (cost type, cost, item type, amounts, icon index and purchase key) and then calls
 * ShowCostItem, which draws the bonus count, item icons, amount, pay button and first-purchase
 * tag. For money offers, PayBtnClick charges real money through the SDK. For diamond offers, it
 * checks the diamond balance, requests a diamond purchase from the server, applies the returned
 * totals and items to UserData, and shows the trophies menu.
 */
using UnityEngine;
using Common.LitJson;
using RalbeTia.Models;


public class UIShowCostItem : SparkBehaviour {
	public Sprite moneyIcon;
	
	public Sprite diamondIconSmall;
	public Sprite goldIconSmall;
	public Sprite HpIconSmall;

	
	/// <summary>
	/// These arrays are indexed by iconIndex, so each one needs an entry for every index the shop
	/// assigns to that item type.
	/// </summary>
	public Sprite[] diamondIcon;
	public Sprite[] CoinIcon;
	public Sprite[] HpIcon;
	
	public UI2DSprite spriteGetItemSmall;//获得道具
	public UI2DSprite spriteGetItemBig;//获得道具
	public UILabel textGetItemNum;

	public UI2DSprite spriteGetItemAddIcon;//获得道具
	public UILabel textGetItemAddNum;
	
	public UI2DSprite spriteCostTypeSprite;
	public UILabel textCostNum;

    public GameObject m_firstTag;//首充角标

	//extern var
	[HideInInspector] public UIShowCostItem.CostType costType;//消耗类别
	[HideInInspector] public int costNum;//消耗数量

	[HideInInspector] public UIShowCostItem.GetItemType getItemType;//获得何种道具 0:钻石，1:金币，2：修理道具，3:装饰

    /// <summary>
    /// Purchase key passed to both the SDK charge and the diamond-purchase request.
    /// </summary>
    [HideInInspector] public string getItemNumKey;
	[HideInInspector] public  int getItemNum;

	[HideInInspector] public  int getAddtionItemNum;
	[HideInInspector] public  int iconIndex;

    public UILabel m_extCount;
	public enum CostType{
		money = 0,		//需要rmb
		diamond =1,		//需要钻石
		
	}
	public enum GetItemType{
		diamond = 0,
		coin = 1,
		Hp = 2,
		decorate = 3
	}
    public void PayBtnClick()
	{
		// Comparing to 0 selects CostType.money; every other value takes the diamond path.
		if (costType == 0)
		{
            //使用rmb
            SparkSingleton<SparkSDKManager>.Instance.doCharge(getItemNumKey);
            SparkSingleton<GuideManager>.Instance.UpdateRedIconCondtion();
           
		}
		else {
            //使用钻石
            //判断钻石数量是否足够
            if (costNum > UserData.Instance.diamond) 
			{
                CommonMenuLogic m = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu",true);
                m.setText("钻石不足");		

			}
            else
            {
                //扣除钻石
                StartCoroutine(SparkSingleton<URRestClient>.Instance.diamondPurchase(getItemNumKey, (result) =>
                {
                    if (result.Success && result.Rewards.Count > 0)
                    {
                        UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                        UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
                        SparkSingleton<GuideManager>.Instance.UpdateRedIconCondtion();
                        TrophiesMenuLogic trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu",true);
			            trophicsMenu.toSelectLevel = false;
		                trophicsMenu.setTrophies(result.Rewards);
                    }
                    else
                    {
                        CommonMenuLogic m = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu",true);
                        m.setText(result.Message);		
                    }
                }));
            }
            
        }
	}
    private void ShowFirstBuyTag(GetItemType type)
    {
        if (type != GetItemType.diamond) return;

        // The tag is visible only while the user has spent no real money. For non-diamond offers
        // the tag keeps whatever state the prefab gave it.
        m_firstTag.SetActive(UserData.Instance.costRMB == 0);
    }

    void EnableAddItem(int addNum)
    {
        if (addNum > 0)
        {
           m_extCount.text = addNum.ToString();
        }
        else
        {
            m_extCount.cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Decorate offers return before any sprite is set. The large sprite is forced to 68 by 68 only
    /// for the first diamond icon. When a bonus exists, the bonus icon reuses the small icon.
    /// </summary>
    private void LoadItemIcon(GetItemType getItemType, int itemIndex, int addtionNum)
    {
        Sprite smallIcon;
        Sprite bigIcon;
        switch (getItemType)
        {
            case GetItemType.coin:

                smallIcon = goldIconSmall;
                bigIcon = CoinIcon[itemIndex];
                break;
            case GetItemType.diamond:

                smallIcon = diamondIconSmall;//神石小图标
                bigIcon = diamondIcon[itemIndex];
                break;
            case GetItemType.Hp:
                smallIcon = HpIconSmall;
                bigIcon = HpIcon[itemIndex];
                break;
            default:
                return;
        }
        this.spriteGetItemSmall.sprite2D = smallIcon;
        this.spriteGetItemBig.sprite2D = bigIcon;
        if (itemIndex == 0 && (int)getItemType == 0)
        {
            spriteGetItemBig.width = spriteGetItemBig.height = 68;
        }
        if (addtionNum > 0)
        {
            this.spriteGetItemAddIcon.sprite2D = smallIcon;
        }
    }

    private void LoadItemNum(int num, int addNum)
    {
        this.textGetItemNum.text = "" + num;
    }

    private void LoadPayBtn(CostType costType, int costNum)
    {
        Sprite iconSmall;
        var type = costType;
        // Any value outside the two enum members leaves the pay button's icon and cost text
        // untouched.
        if (type == CostType.money)
        {
            iconSmall = moneyIcon;
            
        }   
       
        else if (type == CostType.diamond)
        {
            iconSmall = diamondIconSmall;
        } else
        {
            return;
        }
        this.spriteCostTypeSprite.sprite2D = iconSmall;
		this.textCostNum.text = "" + costNum;
           
    }


    /// <summary>
    /// Reads only the hidden fields, so the shop must set them before calling this.
    /// </summary>
    public void ShowCostItem()
    {
        EnableAddItem(getAddtionItemNum);
        LoadItemIcon(getItemType, iconIndex, getAddtionItemNum);
        LoadItemNum(getItemNum, getAddtionItemNum);
        LoadPayBtn(costType, costNum);
        ShowFirstBuyTag(getItemType);
    }
}
