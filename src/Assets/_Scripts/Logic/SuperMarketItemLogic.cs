/*
 * Fills one store tile from configuration and runs its purchase flow. Init reads a store entry by
 * index and sets the name, icon, price and ownership state. For hero and pet entries it also shows
 * a spawned model and a power value. ShowTokenItem and ShowBountyItem reuse the same tile for
 * other shops and swap in their own click handlers. Each buy path checks the player's balance
 * locally, calls the server through a coroutine, and on success routes the result through
 * ProcessReward, which updates user data and then opens the trophies menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using System.Linq;
using RalbeTia.Models;
using URProtoData;

public class SuperMarketItemLogic : MonoBehaviour {
    public UILabel TxtName;
    public UILabel TxtCount;
    public UI2DSprite Icon;
    /// <summary>
    /// Star objects in display order; ShowStars turns on the first N of them.
    /// </summary>
    public GameObject[] Stars;
    public UIGrid StarsGrid;
    public BoxCollider BtnBuy;
    public GameObject Power;
    public superMarketMenuLogic menu;
    public GameObject TipOwned;
    public GameObject TipFirstBuyExchange;
    public GameObject TipTokenShopExchange;
    public bool IsSmall;
    /// <summary>
    /// Raised after a successful token or bounty purchase so the owning menu can react; BuyItem
    /// does not raise it.
    /// </summary>
    public System.Action BtnConfirmClicked;
    public Sprite MoneyIcon;

    /// <summary>
    /// Index into RftStoreConfig, kept so BuyItem and the conversion menu can refer to the same
    /// store entry on the server.
    /// </summary>
    int _index = 0;
	int _itemId;
	int _quantity;
	int _price;	
	RftStoreConfig.OneItemConfig _oneStoreItemConfig;
    /// <summary>
    /// The hero or pet model spawned by Init, held so a later Init can destroy it before creating a
    /// new one.
    /// </summary>
    GameObject _charact;
    ShowItemInfoLogic _showInfoLogic;
    ConversionMenuBuyHeroLogic _conversionMenu;
    bool _isTokenItem;
    bool _isBountyItem;
    LadderItemData _tokenItem;

    /// <summary>
    /// Rebuilds the whole tile for store entry index. The order matters: the price label is
    /// switched on first, then the cost-type switch may hide it or the buy button, and the
    /// ownership check at the end has the final say over whether the buy button is visible.
    /// </summary>
    public void Init(int index){
        _index = index;
        _oneStoreItemConfig = RftStoreConfig.Instance[index];
        _itemId = _oneStoreItemConfig.goods;
        _quantity = _oneStoreItemConfig.quantity;
        _price = _oneStoreItemConfig.costValue;

        OneItem itemConfig = ItemConfig.Instance.GetItemData(_itemId);

        this.gameObject.name = _itemId.ToString();

        TxtName.text = ItemConfig.Instance.SetNameColor(itemConfig.name, _itemId);
        TxtCount.text = _quantity.ToString();
        TxtCount.gameObject.SetActive(true);
        // Adds a new ShowItemInfoLogic on every Init call, unlike the token and bounty paths,
        // which reuse _showInfoLogic.
        Icon.gameObject.AddComponent<ShowItemInfoLogic>().Init(_itemId);
        Icon.sprite2D = null;
        // Clears any icon from an earlier fill before the new icon prefab is parented under the
        // same transform.
        Icon.cachedTransform.DestroyAllChildren();
        var iconPrefab = ItemConfig.Instance.GetItemIconPrefab(_itemId.ToString());
        iconPrefab.setParent(Icon.cachedTransform, 1f);
        iconPrefab.transform.localScale = Vector3.one;


        var txtLabel = BtnBuy.transform.FindChild("txt").GetComponent<UILabel>();
        txtLabel.text = _price.ToString();
        txtLabel.gameObject.SetActive(true);
        // Small tiles shift the price label left by 11 units for each digit beyond two. For
        // example, "100" gives 4-(3-2)*11 = -7, and "50" stays at x 4. ProcessText runs first so
        // the label is current before it is moved.
        if(IsSmall){
            txtLabel.ProcessText();
            var width = txtLabel.width;
            var officeX= 4-(txtLabel.text.Length-2)*11;
            txtLabel.transform.localPosition = new Vector3(officeX,txtLabel.transform.localPosition.y,txtLabel.transform.localPosition.z);
        }
        Transform gotoTrans = BtnBuy.transform.FindChild("goto");
        gotoTrans.gameObject.SetActive(false);

        UIEventListener.Get(BtnBuy.gameObject).onClick = onBtnClicked;

        // Without this, calling Init again on a hero or pet tile would leave the old model under
        // "charact" next to the new one.
        if (_charact != null) {
            Destroy(_charact);
        }

        switch ((int)_oneStoreItemConfig.series) {
            case (int)RftStoreConfig.ItemSeries.HERO:
                this.Power.SetActive(true);
                // Power is the floored attack of a level-1 hero at its configured base star, not
                // of any copy the player owns.
                var heroData = new HeroData() { configID = itemConfig.detail, level = 1, star = HeroConfigData.Instance.GetOneHeroSpecData(itemConfig.detail).star };
                var temp = Power.FindChild("Num").GetComponent<UILabel>();
                var power = Mathf.Floor(UserAttrManager.Instance.CalcHeroAttack(heroData));
                temp.text = power.ToString();
                var viewName = HeroConfigData.Instance.GetHeroViewName(itemConfig.detail, 1);
                var frontView = SparkExtensions.Clone(Resources.Load<GameObject>(@"Client/Character/FrontView/" + viewName + @"Front"));
                _charact = frontView;
                frontView.setParent(base.transform.FindChild("charact"), 1f);
                // The model is scaled by 50 on each axis, and the parent SpineWidget is refreshed
                // so the UI widget picks up the new child.
                frontView.GetComponent<Transform>().localScale = new Vector3(50, 50, 50);
                frontView.transform.parent.GetComponent<SpineWidget>().UpdateWidget();
                frontView.SetActive(true);
                TxtCount.gameObject.SetActive(false);
                this.Icon.gameObject.SetActive(false);
                break;

            case (int)RftStoreConfig.ItemSeries.PET:
                this.Power.SetActive(true);
                var petData = new PetData() { configId = itemConfig.detail, level = 1, star = PetConfigData.Instance.GetOnePetSpecData(itemConfig.detail).star };
                Power.FindChild("Num").GetComponent<UILabel>().text = Mathf.Floor(UserAttrManager.Instance.CalcPetAttack(petData)).ToString();
                var petViewName = PetConfigData.Instance.GetPetViewName(itemConfig.detail,PetConfigData.Instance.GetOnePetSpecData(itemConfig.detail).star);
                var petview = SparkExtensions.Clone(Resources.Load<GameObject>("Client/Pet/" + petViewName));
                _charact = petview;
                // Sets the pet view to the "Character" layer before it is parented, then starts
                // its "standby" animation.
                petview.transform.ShowGameObject("Character");
                petview.setParent(base.transform.FindChild("charact"), 1f);
                petview.GetComponentInChildren<Animator>().Play("standby");
                petview.GetComponent<Transform>().localScale = new Vector3(50, 50, 50);
                petview.SetActive(true);
                petview.transform.parent.GetComponent<SpineWidget>().UpdateWidget();
                TxtCount.gameObject.SetActive(false);
                this.Icon.gameObject.SetActive(false);
                break;

            // Stamina and energy are the only series that keep the quantity label visible next to
            // the icon.
            case (int)RftStoreConfig.ItemSeries.STAMINA:
            case(int)RftStoreConfig.ItemSeries.ENERGY:
                this.Icon.gameObject.SetActive(true);
                TxtCount.gameObject.SetActive(true);
                this.Power.SetActive(false);
                break;
            default:
                this.Icon.gameObject.SetActive(true);
                TxtCount.gameObject.SetActive(false);
                this.Power.SetActive(false);
                break;
        }

        // Chooses how the price is shown. Gold and diamond set the currency sprite. Hero badge
        // hides the buy button. Medal and bounty hide the price and show a fixed redirect text
        // instead. Any other cost type leaves the default label.
        switch (_oneStoreItemConfig.costType) {
            case (int)RftStoreConfig.PointType.POINT_GOLD:
                var goldIcon = txtLabel.transform.FindChild("icon").GetComponent<UI2DSprite>();
                goldIcon.sprite2D =PreLoadManager.Instance.GetItemIcon("gold");
                break;

            case (int)RftStoreConfig.PointType.POINT_DIAMON:
                var dimondIcon = txtLabel.transform.FindChild("icon").GetComponent<UI2DSprite>();
                dimondIcon.sprite2D =PreLoadManager.Instance.GetItemIcon("diamond");
                break;

            case (int)RftStoreConfig.PointType.POINT_HERO_BADGE:
                BtnBuy.gameObject.SetActive(false);
                break;
            case (int)RftStoreConfig.PointType.POINT_MEDAL:
                txtLabel.gameObject.SetActive(false);
                gotoTrans.GetComponent<UILabel>().text = "徽章商店购买";
                gotoTrans.gameObject.SetActive(true);
                break;
            case (int)RftStoreConfig.PointType.POINT_BOUNTY:
                txtLabel.gameObject.SetActive(false);
                gotoTrans.GetComponent<UILabel>().text = "赏金商店购买";
                gotoTrans.gameObject.SetActive(true);
                break;
        }
		// Clears all stars first, so series without a case below end up showing none.
		ShowStars(0);
        var isOwned = false;
        switch ((int)_oneStoreItemConfig.series) {
            case (int)RftStoreConfig.ItemSeries.HERO:
                isOwned = UserData.Instance.Heroes.Any(h => h.configID == itemConfig.detail && h.unlocked==true);
                ShowStars(HeroConfigData.Instance.GetOneHeroSpecData(itemConfig.detail).star);
                TxtCount.gameObject.SetActive(false);
                break;

            case (int)RftStoreConfig.ItemSeries.PET:
                isOwned = UserData.Instance.Pets.Any(p => p.configId == itemConfig.detail && p.unlocked==true);
                ShowStars(PetConfigData.Instance.GetOnePetSpecData(itemConfig.detail).star);
                break;
            case (int)RftStoreConfig.ItemSeries.WEAPON:
                var equipConfigData = EquipConfig.Instance.get(itemConfig.detail);
                ShowStars(equipConfigData.star);
                break;
        }
        // Final visibility rule: the button is shown only when the hero or pet is not already
        // unlocked and the cost is not hero badges. Items of other series are never counted as
        // owned.
        BtnBuy.gameObject.SetActive(!isOwned && _oneStoreItemConfig.costType != (int)RftStoreConfig.PointType.POINT_HERO_BADGE);
        TipOwned.SetActive(isOwned);
    }

    /// <summary>
    /// Active stars are moved under StarsGrid and inactive ones under its parent, so the grid lays
    /// out only the visible stars. For example, with 5 stars and count 3, indices 0–2 go into the
    /// grid and 3–4 leave it. A count of zero or less hides all of them.
    /// </summary>
    void ShowStars(int count) {
        if (Stars == null) {
            return;
        }
        var starCount = count;
        for (int i = 0; i < Stars.Length; i++) {
            if (i < starCount) {
                Stars[i].SetActive(true);
                if (StarsGrid != null) {
                    Stars[i].transform.parent = StarsGrid.transform;
                }
            } else {
                Stars[i].SetActive(false);
                if (StarsGrid != null) {
                    Stars[i].transform.parent = StarsGrid.transform.parent;
                }
            }
        }


        if (StarsGrid != null) {
            StarsGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Token purchase: checks the HERO_TOKEN balance against the ladder price before calling the
    /// server. On success it processes rewards, posts the token-use event, reports daily and growth
    /// task status, and then raises BtnConfirmClicked.
    /// </summary>
    void onTokenClicked(GameObject btn){
        if (UserData.Instance.GetItemNum((int)RftItem.HERO_TOKEN) >= _tokenItem.price) {
            StartCoroutine(URRestClient.Instance.purchaseLadderStore(_tokenItem.item, (result) => {
                if (result.Success) {
                    ProcessReward(result);
                    this.PostEvent(TokenShopMenuLogic.EVENT_USE_TOKEN, TokenShopMenuLogic.EVENT_USE_TOKEN, null);
                    DailyTaskManager.Instance.ReportTaskStatus();
                    GrowthTaskManager2.Instance.ReportTaskStatus();
                    if (BtnConfirmClicked != null) {
                        BtnConfirmClicked();
                    }
                } else {
                    UIManager.Instance.PopCommonMenu(result.Message, null);
                }
            }));
        }else{
            // Fixed message shown when the balance is too low; no request is sent.
            UIManager.Instance.PopCommonMenu("徽章不足", null);
        }
    }

    /// <summary>
    /// Bounty purchase: compares the BOUNTY_COIN balance with _price, then buys by item id rather
    /// than by store index.
    /// </summary>
    void onBountyClicked(GameObject btn){
        if (UserData.Instance.GetItemNum((int)RftItem.BOUNTY_COIN) >= _price) {
            StartCoroutine(URRestClient.Instance.purchaseBountyStore(_itemId, (result) => {
                if (result.Success) {
                    ProcessReward(result);
                    if (BtnConfirmClicked != null) {
                        BtnConfirmClicked();
                    }
                } else {
                    UIManager.Instance.PopCommonMenu(result.Message, null);
                }
            }));
        }else{
            UIManager.Instance.PopCommonMenu("赏金币不足", null);
        }
    }

	/// <summary>
	/// Gold and diamond are checked against _price here. Hero badge, medal and bounty costs do
	/// nothing on click. Any other cost type goes straight to the conversion menu. The purchase
	/// itself happens only when that menu confirms and calls BuyItem with the chosen ratio.
	/// </summary>
	void onBtnClicked(GameObject btn){
        switch ((int)_oneStoreItemConfig.costType) {
            case (int)RftStoreConfig.PointType.POINT_GOLD:
                if (UserData.Instance.gold < this._price) {
                    UIManager.Instance.PopFloatingBar("金币不足");
                    return;
                }
                break;

            case (int)RftStoreConfig.PointType.POINT_DIAMON:
                if (RalbeTia.Models.UserData.Instance.diamond < _price) {
                    UIManager.Instance.PopFloatingBar("钻石不足");
                    return;
                }
                break;

            case (int)RftStoreConfig.PointType.POINT_HERO_BADGE:
            case (int)RftStoreConfig.PointType.POINT_MEDAL:
            case (int)RftStoreConfig.PointType.POINT_BOUNTY:
                    return;
        }
        _conversionMenu = UIManager.Instance.popMenu<ConversionMenuBuyHeroLogic>("ConversionMenuBuyHero", true);
        _conversionMenu.Init(_index);
        _conversionMenu.BtnConfirmClicked = BuyItem;
	}

    /// <summary>
    /// Closes the conversion menu before sending the request, so _conversionMenu must have been set
    /// by onBtnClicked first. On success, hero and pet tiles switch to the owned state at once
    /// instead of waiting for a new Init.
    /// </summary>
    public void BuyItem(int ratio) {
        _conversionMenu.unpopMe();
        StartCoroutine(URRestClient.Instance.purchaseHeroStore(_index, ratio, (result) => {
            if (result.Success) {
                    if (_oneStoreItemConfig.series == (int)RftStoreConfig.ItemSeries.HERO || _oneStoreItemConfig.series == (int)RftStoreConfig.ItemSeries.PET) {
                        this.BtnBuy.gameObject.SetActive(false);
                        TipOwned.SetActive(true);
                    }
                    ProcessReward(result);
            }else{
                UIManager.Instance.PopCommonMenu(result.Message, null);
            }
        }));
    }

    /// <summary>
    /// User data is updated from the full result first. Only after that are HERO_TOKEN and
    /// BOUNTY_COIN entries removed from result.Rewards, which keeps them out of the trophies popup.
    /// The removal changes the list inside result itself.
    /// </summary>
    void ProcessReward(RewardResult result ){
        UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
        UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
        result.Rewards.RemoveAll(item => item.id == (int)RftItem.HERO_TOKEN || item.id == (int)RftItem.BOUNTY_COIN);
        StartCoroutine(showReward(result.Rewards,result.Equips));
    }

    /// <summary>
    /// Opens the trophies menu with no level selection and keeps the coroutine alive until that
    /// menu finishes.
    /// </summary>
    IEnumerator showReward(List<BagItem> bgItem, List<EquipData> equips) {
        var trophicsMenu = UIManager.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(bgItem, equips, 0);
        yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));
    }

    /// <summary>
    /// Turns the tile into a ladder-shop entry looked up by the string form of itemIndexId. Only
    /// the name, count, icon, price and click handler are reset. The series-specific parts set up
    /// by Init, such as the model, power and owned tip, are left unchanged.
    /// </summary>
    public void ShowTokenItem(int itemIndexId) {
        this._isTokenItem = true;
        _tokenItem = LadderShopConfig.Instance[itemIndexId.ToString()];
        _itemId = _tokenItem.item;
        _quantity = _tokenItem.quantity;
        _price = _tokenItem.price;

        OneItem itemConfig = ItemConfig.Instance[_itemId.ToString()];

        TxtName.text = ItemConfig.Instance.SetNameColor(itemConfig.name, _itemId);
        TxtCount.text = _quantity.ToString();
        if(_showInfoLogic == null) {
            _showInfoLogic = Icon.gameObject.AddComponent<ShowItemInfoLogic>();
        }
        _showInfoLogic.Init(_itemId);
        Icon.sprite2D = null;
        Icon.cachedTransform.DestroyAllChildren();
        var iconPrefab = ItemConfig.Instance.GetItemIconPrefab(_itemId.ToString());
        iconPrefab.setParent(Icon.cachedTransform, 1f);
        iconPrefab.transform.localScale = Vector3.one;

        var txtLabel = BtnBuy.transform.FindChild("txt").GetComponent<UILabel>();
        txtLabel.text = _price.ToString();

        UIEventListener.Get(BtnBuy.gameObject).onClick = onTokenClicked;
        
        var goldIcon = BtnBuy.gameObject.transform.FindChild("txt").FindChild("icon").GetComponent<UI2DSprite>();
        // The same sprite is stored in MoneyIcon and shown on the button.
        goldIcon.sprite2D = this.MoneyIcon = PreLoadManager.Instance.GetItemIcon("PVPgold");
        ShowStars(0);
    }

    /// <summary>
    /// Bounty-shop version of ShowTokenItem. It takes its item, quantity and price straight from
    /// the given config entry and sets onBountyClicked as the click handler.
    /// </summary>
    public void ShowBountyItem(BountyStoreConfig.OneItemConfig bountyItemConfig) {
        this._isTokenItem = false;
        _itemId = bountyItemConfig.item;
        _quantity = bountyItemConfig.quantity;
        _price = bountyItemConfig.price;

        OneItem itemConfig = ItemConfig.Instance[_itemId.ToString()];

        TxtName.text = ItemConfig.Instance.SetNameColor(itemConfig.name, _itemId);
        TxtCount.text = _quantity.ToString();
        if(_showInfoLogic == null) {
            _showInfoLogic = Icon.gameObject.AddComponent<ShowItemInfoLogic>();
        }
        _showInfoLogic.Init(_itemId);
        Icon.sprite2D = null;
        Icon.cachedTransform.DestroyAllChildren();
        var iconPrefab = ItemConfig.Instance.GetItemIconPrefab(_itemId.ToString());
        iconPrefab.setParent(Icon.cachedTransform, 1f);
        iconPrefab.transform.localScale = Vector3.one;

        var txtLabel = BtnBuy.transform.FindChild("txt").GetComponent<UILabel>();
        txtLabel.text = _price.ToString();

        UIEventListener.Get(BtnBuy.gameObject).onClick = onBountyClicked;
        
        var goldIcon = BtnBuy.gameObject.transform.FindChild("txt").FindChild("icon").GetComponent<UI2DSprite>();
        goldIcon.sprite2D = this.MoneyIcon = PreLoadManager.Instance.GetItemIcon("heroToken");
        ShowStars(0);
    }
}
