/*
 * Runs a tabbed shop menu, where each tab shows store entries from config or server data in one of
 * three NGUI grids. A tab click goes through OnClick. OnClick calls UpdateTabStatus, which hides
 * every grid's children and panels, opens the panel for that tab and records it as current.
 * OnClick then calls an Init method that fills the grid, reusing pooled objects where it can.
 * Server-fetched dress prices are kept in a static dictionary, so every menu instance shares them
 * and the trail tab reads them. LateUpdate then switches per-item effects on or off by scroll
 * position on the trail and hero/pet tabs.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using Random = UnityEngine.Random;


public class superMarketMenuLogic :URMenuBase{
	//选项卡的Index
	public const int TABHERO = 0;
	public const int TABPET = 1;
	public const int TABEQUIP = 2;
	public const int TABMAT = 3;
	public const int TABFRAGMENT = 4;
	public const int TABTRAIL = 5;
	public const int TABREWARD = 6;
	public const int TABToken = 7;
	public const int TABBOUNTY = 8;			 
    public UIGrid TabsGrid;
    public UIToggle[] Tabs; //NGUI tab控件
    /// <summary>
    /// Grids[1] holds the large hero/pet cards, Grids[2] the small item cards, and Grids[3] the
    /// trail cards; each grid's parent carries the UIPanel and UIScrollView that this class reads
    /// and toggles.
    /// </summary>
    public UIGrid[] Grids; //展示数据的gird

    public Sprite[] BtnState;
	//预制体
	
	public GameObject PrefToken;
		
	public GameObject PreSmall;
		
	public GameObject PrefTrail;
		
	public GameObject TrailObject;

	public GameObject RewardView;

	public GameObject Line;

	public GameObject IconToken;

	public GameObject IconBounty;

	public UILabel tokenNum;

	public GameObject bountyTokenGo;

	public GameObject bountyNumIcon;
	
	public GameObject tokenNumIcon;

	Vector3 bigPos;

	/// <summary>
	/// Object pools: _items holds clones of PrefToken for the hero/pet tabs, and _smallItem holds
	/// clones of PreSmall for every other list tab; entries are reused by index and never
	/// destroyed.
	/// </summary>
	List<GameObject> _items = new List<GameObject>();
	List<GameObject> _smallItem = new List<GameObject>();

	private const int ItemTypeUniqueTrail = 17;
	private const int ItemTypeTrail = 18;

	/// <summary>
	/// Dress prices keyed as "Dress" plus a dress id; a key's presence decides whether that dress
	/// is offered on the trail tab, and its value becomes the sub-item cost.
	/// </summary>
	private static Dictionary<String, int> _dress = new Dictionary<string, int>()
	{
		{"Dress4",0},
		{"Dress5",0},
		{"Dress6",0},
		{"Dress7",0},
		{"Dress8",0},
		{"Dress9",0},
		{"Dress10",0},
		{"Dress11",0},
		{"Dress12",0},
		{"Dress13",0},                                
	};
	
	/// <summary>
	/// Static, so it is fetched once and kept for later openings of the menu.
	/// </summary>
	private static List<TokenItemData> TokenShopData;
	
	private RestSharp.JsonObject ShopConfig = null;
	
	private GameObject _currentTabBtn;
    private int _currentTabIndex;

    private int _initTabIndex = 0; //默认index

    private float _widthorigin;

    /// <summary>
    /// Set to 0 by the token and bounty tabs and 1 by the trail tab; other tabs leave the previous
    /// value in place.
    /// </summary>
    private int menuState = 0;

    /// <summary>
    /// The parameter is ignored; this always returns the last state set in OnClick.
    /// </summary>
    public override int getMenuState(int param)
    {
        return menuState;
    }

    public override void onStart()
    {
        base.onStart();

        bigPos = Grids[1].transform.position;

        InitPayValue();

        _widthorigin = RewardView.GetComponent<UIPanel>().width;

        // Runs as a coroutine, so the cell width and anchor changes land one short wait after
        // start.
        StartCoroutine(GridResize());

        // For the token and bounty entry points, every tab except the initial one is moved out of
        // TabsGrid and hidden, so only that single tab is laid out.
        if (_initTabIndex == TABToken || _initTabIndex == TABBOUNTY)
        {
            for (int i = 0; i < Tabs.Length; i++)
            {
                Tabs[i].transform.parent.gameObject.SetActive(false);
                Tabs[i].transform.parent.parent = TabsGrid.transform.parent; //藏起来
            }
            Tabs[_initTabIndex].transform.parent.gameObject.SetActive(true);
            Tabs[_initTabIndex].transform.parent.parent = TabsGrid.transform; //拿出来
            // This coroutine performs the initial OnClick itself before it fetches token data.
            StartCoroutine(GetTokenShopData());
        }
        else
        {
            // Puts the token and bounty tabs under TabsGrid before the initial tab is clicked, so
            // they are laid out with the rest.
            Tabs[TABToken].transform.parent.parent = TabsGrid.transform;
            Tabs[TABBOUNTY].transform.parent.parent = TabsGrid.transform;
            OnClick(Tabs[_initTabIndex].gameObject);
        }
        
        // Reposition after all reparenting so the grid lays out the final set of tabs.
        TabsGrid.repositionNow = true;
    }

    //获取折扣数据
    void InitPayValue()
    {
        //默认值动态替换，为的是防止没有读取到战灵购买倍数时，exchange.cs也会使用这里的数据，导致因为没有战灵折扣而导致购买失败
        StartCoroutine(SparkSingleton<URRestClient>.Instance.getItemCost(1, (result) =>
        {
            // Any parse failure is swallowed, and _dress then keeps its defaults of 0.
            try
            {
                ShopConfig = RestSharp.SimpleJson.DeserializeObject<RestSharp.JsonObject>(result);
                
                // Convert.ToInt32 on a key the hashtable lacks receives null and yields 0, so
                // missing keys get a price of 0 rather than being removed.
                Hashtable hash = result.hashtableFromJson();
                TrySetCost(_dress, hash, "Dress4");
                TrySetCost(_dress, hash, "Dress5");
                TrySetCost(_dress, hash, "Dress6");
                TrySetCost(_dress, hash, "Dress7");
                TrySetCost(_dress, hash, "Dress8");
                TrySetCost(_dress, hash, "Dress9");
                TrySetCost(_dress, hash, "Dress10");
                TrySetCost(_dress, hash, "Dress11");
                TrySetCost(_dress, hash, "Dress12");
                TrySetCost(_dress, hash, "Dress13");
            }
            catch (Exception)
            {
                // ignored
            }

            
        }));
    }
    
    /// <summary>
    /// Overwrites one cost from remote data; a value that cannot be converted removes the key, so
    /// that dress disappears from the trail sub-items built later.
    /// </summary>
    void TrySetCost(Dictionary<string, int> cost, Hashtable remoteData, string remoteKey)
    {
        try
        {
            cost[remoteKey] = Convert.ToInt32(remoteData[remoteKey]);
        }
        catch
        {
            cost.Remove(remoteKey);
        }
    }

    public void SetInitTab(int tabIndex)
    {
        // Out-of-range indices and the hero tab are ignored. Call this before onStart, because
        // onStart reads _initTabIndex once.
        if(tabIndex >= Tabs.Length ||  tabIndex == TABHERO) return;
        //先关闭之前的选项
        if (tabIndex != TABHERO)
        {
            // The startsActive flags decide which toggle NGUI turns on first, so the hero tab is
            // cleared in favour of the chosen one.
            Tabs[TABHERO].startsActive = false;
            Tabs[tabIndex].startsActive = true;
        }       
        _initTabIndex = tabIndex;
    }
    
    IEnumerator GetTokenShopData()
    {
        OnClick(Tabs[_initTabIndex].gameObject);
        // Only the first opening fetches; a null result from a failed request leaves it null, so
        // the next call fetches again.
        if (TokenShopData == null)
        {
            yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.getItemCost(2, (result) =>
            {
                var deserialize = new RestSharp.Deserializers.JsonDeserializer();
                // Keeps only the dictionary's values; their order follows the deserialized
                // dictionary's enumeration.
                TokenShopData = deserialize.Deserialize<Dictionary<string, TokenItemData>>(result).Values.ToList();
            }));
        }
    }
    
    //更新点击按钮动作
    public override void OnClick(GameObject btn)
    {
        // _currentTabBtn is set by UpdateTabStatus, so clicking the tab already shown does nothing
        // and skips a rebuild.
        if (_currentTabBtn == btn)
            return;

        // Cases match GameObject names, so a renamed tab object falls through the switch and
        // nothing happens.
        switch (btn.name)
        {
            case "TokenShop":
                menuState = 0;
                UpdateTabStatus(TABToken);
                InitToken();
                break;
            case "BountyShop":
                menuState = 0;
                UpdateTabStatus(TABBOUNTY);
                InitBounty();
                break;
            // Trail cards are not pooled: each visit destroys the previous cards, including
            // inactive ones, before InitTrail instantiates new ones.
            case "TrailShop":
                menuState = 1;
                UpdateTabStatus(TABTRAIL);
                foreach (var t in Grids[3].transform.parent.GetComponentsInChildren<UIShowTailItem>(true))
                {
                    Destroy(t.gameObject);
                }
                InitTrail();
                break;
			case "HeroShop":
				UpdateTabStatus(TABHERO);
                InitItems(TABHERO);		//新的武将
				break;
			case "PetShop":
				UpdateTabStatus(TABPET);
                InitItems(TABPET);		//新的战灵
				break;
			case "EquipShop":
				UpdateTabStatus(TABEQUIP);
                InitItems(TABEQUIP);
				break;
			case "MatShop":
				UpdateTabStatus(TABMAT);
                InitItems(TABMAT);
				break;
			case "FragmentShop":
				UpdateTabStatus(TABFRAGMENT);
                InitItems(TABFRAGMENT);	//武将碎片
				break;
			// The reward tab only switches panels; it fills no grid.
			case "RewardShop":
				UpdateTabStatus(TABREWARD);
				break;
        }
    }
    
    
    //初始化显示内容
    void UpdateTabStatus(int type)
    {
        // Recomputes the small-grid cell width and reward anchors in case the panel size changed
        // since the last tab.
        StartCoroutine(GridResize());
        //控制toggle状态
        IconToken.SetActive(type==TABToken);
        IconBounty.SetActive(type == TABBOUNTY);
        // Setting the toggle here keeps the visual tab in step when the switch comes from code
        // rather than a tap.
        Tabs[type].value = true;
        for (int j = 0; j < Grids.Length; j++)
        {
            // Children are both deactivated and moved up to the grid's parent so the grid stops
            // laying them out; the Init methods reparent the ones they reuse.
            var cs = Grids[j].GetChildList();
            foreach (var c in cs)
            {
                c.gameObject.SetActive(false);
                c.parent = Grids[j].transform.parent; //藏起来
            }
            Grids[j].transform.parent.gameObject.SetActive(false);
            RewardView.SetActive(false);
        }
        if (type == TABHERO || type == TABPET)
        {
            Grids[1].transform.parent.gameObject.SetActive(true);
        }
        if (type == TABEQUIP || type == TABMAT || type == TABFRAGMENT)
        {
            Grids[2].transform.parent.gameObject.SetActive(true);
        }
        else if (type == TABTRAIL)
        {
            Grids[3].transform.parent.gameObject.SetActive(true);
        }
        else if (type == TABREWARD)
        {
            RewardView.SetActive(true);
        }
        else
        {
            Grids[2].transform.parent.gameObject.SetActive(true);
        }
        // Records the tab as current only when type is a valid Tabs index, which the OnClick cases
        // always pass.
        for (int j = 0; j < Tabs.Length; j++)
        {
            if (type==j)
            {
                _currentTabBtn = Tabs[j].gameObject;
                _currentTabIndex = j;
            }
        }
        SparkSingleton<GuideManager2>.Instance.CheckUnfinishedGuide();
    }
    
    //初始化常见类型售卖商品，并排序展示
    void InitItems(int index)
    {
        // Selects the store entries whose series equals the tab index, so config series values
        // must match the TAB constants.
        var list = RalbeTia.GameConfig.RftStoreConfig.Instance.Where(kv => kv.Value.series == index);
        //更新原有的shopItem
        var i = 0;
        // i counts entries shown, so pool slot i is reused for the i-th entry and a clone is made
        // only when the pool runs short.
        foreach (var kv in list)
        {
            GameObject shopItem=null;
            if (i < _items.Count && (index == TABHERO || index == TABPET))
            {
                shopItem = _items[i];
            }
            else if (i < _smallItem.Count && index != TABHERO && index != TABPET)
            {
                shopItem = _smallItem[i];
            }
            else
            {
                // Hero and pet use the large prefab and pool; all other series use the small ones.
                if (index == TABHERO || index == TABPET)
                {
                    shopItem = PrefToken.Clone();
                    _items.Add(shopItem);
                }else
                {
                    shopItem = PreSmall.Clone();
                    _smallItem.Add(shopItem);
                }
            }
            
            shopItem.SetActive(true);
            if (index == TABHERO || index == TABPET)
            {
                shopItem.setParent(Grids[1].transform);
                
            }
            else
            {
                shopItem.setParent(Grids[2].transform);
            }
            var itemLogic = shopItem.GetComponent<SuperMarketItemLogic>();
            // The item component receives only the config key and fills its own display from it.
            itemLogic.Init(kv.Key);
            
            i++;
            
        }

        //多余的隐藏了，避免有重复的
        for (var j = i; j < _items.Count; j++)
        {
            // Surplus pooled objects are hidden. For example, 5 entries with 8 small objects
            // pooled hides objects 5 through 7.
            _items[j].SetActive(false);
        }
        for (var j = i; j < _smallItem.Count; j++)
        {
            _smallItem[j].SetActive(false);
        }

        int width = Mathf.FloorToInt(Grids[1].transform.parent.gameObject.GetComponent<UIPanel>().width);
        int height = Mathf.FloorToInt(Grids[1].transform.parent.gameObject.GetComponent<UIPanel>().height);
       
        // Reposition flags and ResetPosition run after reparenting so both scroll views start at
        // the first item.
        Grids[1].repositionNow = true;
        Grids[2].repositionNow = true;
        Grids[1].transform.parent.GetComponent<UIScrollView>().ResetPosition();
        Grids[2].transform.parent.GetComponent<UIScrollView>().ResetPosition();

        Line.SetActive(true);
    }
    
    void InitToken()
    {
        bountyTokenGo.SetActive(true);
        bountyNumIcon.SetActive(false);
        tokenNumIcon.SetActive(true);
        // Runs after UpdateTabStatus has set _currentTabBtn, so the label shows the token count
        // instead of keeping a stale one.
        OnBtnConfirmClicked();
        // Same pooling as InitItems: reuse slot i, clone when the pool is short, then hide the
        // leftovers.
        for (int i=0;i<LadderShopConfig.Instance.Count;i++){
            GameObject shopItem=null;
			if (i<_smallItem.Count) {
                shopItem = _smallItem[i];
            }else {
                shopItem = PreSmall.Clone();
                shopItem.setParent(Grids[2].transform);
                _smallItem.Add(shopItem);
            }
            shopItem.SetActive(true);
            var itemLogic = shopItem.GetComponent<SuperMarketItemLogic>();
            itemLogic.ShowTokenItem(i);
            // Passed in as a callback so the currency label refreshes after each purchase on a
            // card.
            itemLogic.BtnConfirmClicked = OnBtnConfirmClicked;
            shopItem.setParent(Grids[2].transform);
        }
        for (var i = LadderShopConfig.Instance.Count; i < _smallItem.Count; i++)
        {
            _smallItem[i].SetActive(false);
        }

        // The token and bounty tabs lay out only the small grid and hide the divider line.
        Grids[2].repositionNow = true;
        
        Line.SetActive(false);
    }
    
    void InitBounty(){
		bountyTokenGo.SetActive(true);
		bountyNumIcon.SetActive(true);
		tokenNumIcon.SetActive(false);
		OnBtnConfirmClicked();
		// Mirrors InitToken but reads BountyStoreConfig and hands each card its config entry
		// instead of an index.
		for (int i=0;i<BountyStoreConfig.Instance.Count;i++){
			GameObject shopItem=null;
			if (i<_smallItem.Count) {
				shopItem = _smallItem[i];
            }else {
                shopItem = PreSmall.Clone();
                shopItem.setParent(Grids[2].transform);
                _smallItem.Add(shopItem);
            }
            
			shopItem.SetActive(true);
            var itemLogic = shopItem.GetComponent<SuperMarketItemLogic>();
            itemLogic.ShowBountyItem(BountyStoreConfig.Instance.Get(i));
            itemLogic.BtnConfirmClicked = OnBtnConfirmClicked;
            shopItem.setParent(Grids[2].transform);
        }
        for (var i = BountyStoreConfig.Instance.Count; i < _smallItem.Count; i++)
        {
            _smallItem[i].SetActive(false);
        }

        Grids[2].repositionNow = true;
        Line.SetActive(false);
    }
    
    void InitTrail()
    {
        // Running x offset for manual placement; each card is shifted one cellWidth right of the
        // previous one, giving 0, w, 2w and so on.
        var pos = 0f;
        var heroCfgId = UserData.Instance.currentHeroCfg;
        var trailList = ItemConfig.Instance.GetItemByType(ItemTypeUniqueTrail);
        var transList = ItemConfig.Instance.GetItemByType(ItemTypeTrail);

        var selectTrailId = UserData.Instance.tail;
        var itemCfg = trailList.Find(s => s.detail == heroCfgId);
        
        for (int i = 0; i < transList.Count; i++)
        {
            var shopItem = GameObject.Instantiate(PrefTrail);
            shopItem.SetActive(true);
            var script = shopItem.GetComponent<UIShowTailItem>();
            
            itemCfg = transList[i];

            // SingleOrDefault passes null when the user holds no such item and throws if more than
            // one entry matches.
            SparkSingleton<RMDEMO_Manager>.Instance.CheckOneTail(UserData.Instance.Items.SingleOrDefault(s => s.itemId == itemCfg.itemId));
            
            // The same sprite is used for the card and for each of its sub entries.
            var sIcon = SparkSingleton<PreLoadManager>.Instance.GetTailIcon(itemCfg.ani);
            var subData = GetSubTrailDataByItemId(itemCfg.itemId, sIcon);
            var trailData = new UIShowTailItem.TailData
            {
                tailItemId = itemCfg.itemId,
                heroCfgId = heroCfgId,
                isUnqiue = itemCfg.type == ItemTypeUniqueTrail,
                tailName = itemCfg.name,
                tailDes = itemCfg.description,
                tailImg = sIcon,
                isUnlock = UserData.Instance.GetItemNum(itemCfg.itemId) > 0,
                isSelected = selectTrailId == itemCfg.itemId,
                subData = subData
            };
            
            // OnTrailSelect is handed to each card as its selection callback so the other cards
            // can be deselected.
            script.ShowItem(trailData, OnTrailSelect);
            Grids[3].AddChild(script.transform);
            shopItem.transform.localScale = Vector3.one;
            shopItem.transform.localPosition = Vector3.zero + new Vector3(pos, 0 ,0);
            pos += Grids[3].cellWidth;
        }

        // A reposition follows the manual offsets, so the grid's own layout sets the final
        // positions.
        Grids[3].repositionNow = true;
    }
    
    void OnTrailSelect(UIShowTailItem.TailData selectTail)
    {
        // Only active children are returned, which is all of them right after InitTrail.
        var oldScripts = Grids[3].GetComponentsInChildren<UIShowTailItem>();
        for(var i = 0; i < oldScripts.Length; i++)
        {
            // Compares data objects by reference, clearing the flag on every other selected card
            // and redrawing its button; the chosen card is left untouched.
            if(oldScripts[i].ItemData != selectTail && oldScripts[i].ItemData.isSelected)
            {
                oldScripts[i].ItemData.isSelected = false;
                oldScripts[i].UpdateBtnState();
            }
        }
    }

    List<UIShowTailItem.SubTailData> GetSubTrailDataByItemId(int itemId, Sprite tailImg)
    {
        List<UIShowTailItem.SubTailData> subData = new List<UIShowTailItem.SubTailData>();
        
        // One sub entry per dress of this item, in the order the config returns them.
        List<OneDress> oneDress = DressConfig.Instance.GetDressDataByItemId(itemId);
        OneItem itemData = ItemConfig.Instance.GetItemData(itemId);
        
        for (int i = 0; i < oneDress.Count; i++)
        {
            // For example, DressId 7 gives "Dress7", which is offered at _dress["Dress7"]. DressId
            // 3 gives "Dress3", which is not a key, so it is skipped.
            var dressName = "Dress" + oneDress[i].DressId.ToString();
            if (_dress.ContainsKey(dressName))
            {
                UIShowTailItem.SubTailData data = new UIShowTailItem.SubTailData
                {
                    tailName = itemData.name,
                    stayTime = oneDress[i].time,
                    tailImg = tailImg,
                    rewardToken = oneDress[i].token,
                    costNum = _dress[dressName],
                    buyKey = dressName
                };
                subData.Add(data);
            }
        }

        return subData;
    }

    void OnBtnConfirmClicked()
    {
        // The label shows the count for whichever currency tab is current; other tabs leave it
        // unchanged.
        if (_currentTabBtn == Tabs[TABToken].gameObject)
        {
            tokenNum.text = UserData.Instance.GetItemNum(10010).ToString();
        }
        if (_currentTabBtn == Tabs[TABBOUNTY].gameObject)
        {
            tokenNum.text = UserData.Instance.GetItemNum(10004).ToString();
        }
    }

    /// <summary>
    /// 根据选择改变颜色
    /// </summary>
    public void onTriggleValueChange(GameObject toggle)
    {
        // Expects a child named "txt" under the toggle's parent; without it this throws.
        UILabel tmpLabel = toggle.transform.parent.FindChild("txt").gameObject.GetComponent<UILabel>();
        // The label turns white when the toggle is on and a light violet tint when it is off.
        if (toggle.GetComponent<UIToggle>().value)
        {
            tmpLabel.color = new Color(1, 1, 1, 1);
        }
        else
        {
            tmpLabel.color = new Color(0.83f, 0.71f, 1, 1);
        }
    }
    
    IEnumerator GridResize()
    {
	    // Scroll bounds are turned off during the short wait and restored after it, so the views
	    // are not clamped mid-resize.
	    Grids[1].transform.parent.gameObject.GetComponent<UIScrollView>().RestrictWithinBounds(false);
	    Grids[3].transform.parent.gameObject.GetComponent<UIScrollView>().RestrictWithinBounds(false);
	    
	    yield return new WaitForSeconds(0.02f);
	    float width = RewardView.GetComponent<UIPanel>().width;
	    
	    Grids[1].transform.parent.gameObject.GetComponent<UIScrollView>().RestrictWithinBounds(true);
	    Grids[3].transform.parent.gameObject.GetComponent<UIScrollView>().RestrictWithinBounds(true);

	    // Three small cards per row, capped at 340. A 900-wide panel gives 300; a 1200-wide panel
	    // gives 400, then 340.
	    Grids[2].cellWidth = Grids[2].transform.parent.gameObject.GetComponent<UIPanel>().width / 3;
	    if (Grids[2].cellWidth > 340f) Grids[2].cellWidth = 340f;

	    Grids[2].repositionNow = true;
	    Grids[1].transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
	    Grids[3].transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
	    
	    Grids[1].repositionNow = true;
	    Grids[3].repositionNow = true;

		// Picks anchor offsets by aspect ratio: 1024x768 (about 1.33) takes the first set, and
		// 1920x1080 (about 1.78) takes the second.
		if ((float)Screen.width / Screen.height <= 1.5f)
		{
		    UIWidget lwidget = RewardView.transform.FindChild("RewardItem/l").GetComponent<UIWidget>();
		    lwidget.leftAnchor.relative = -0.1601688f;
		    lwidget.rightAnchor.relative = 0.4046369f;

		    UIWidget rwidget = RewardView.transform.FindChild("RewardItem/r").GetComponent<UIWidget>();
		    rwidget.leftAnchor.relative = 0.8229724f;
		    rwidget.rightAnchor.relative = 0.9283466f;
		}
		else
		{
		    UIWidget lwidget = RewardView.transform.FindChild("RewardItem/l").GetComponent<UIWidget>();
		    lwidget.leftAnchor.relative = -0.1472118f;
		    lwidget.rightAnchor.relative = 0.4172454f;

		    UIWidget rwidget = RewardView.transform.FindChild("RewardItem/r").GetComponent<UIWidget>();
		    rwidget.leftAnchor.relative = 0.8101007f;
		    rwidget.rightAnchor.relative = 0.9155009f;
		}
    }

 
    
	/// <summary>
	/// Runs every frame, but does work only on the trail, hero and pet tabs.
	/// </summary>
	void LateUpdate()
	{
		//Control Trail Special Effect
		if (_currentTabIndex == TABTRAIL)
		{
			var width = TrailObject.GetComponent<UIPanel>().width;
			// Effects are toggled only once the scroll offset passes the threshold; otherwise all
			// of them are switched on.
			if (TrailObject.transform.localPosition.x + 0.1375f * width < 0)
			{
				// Counts the cards scrolled past. With width 1000 and x = -500, (-500 + 137.5) /
				// 275 = -1.32, the floor is -2, so index = 2.
				var index = -Mathf.FloorToInt((TrailObject.transform.localPosition.x + 0.1375f * width) / (0.2750f * width));
				var transform = TrailObject.transform.FindChild("TrailingItemGrid");

				// Cards before index get their "effect1" child turned off and the rest turned on;
				// every trail card must have that child.
				for (int i = 0; i < index; i++)
				{
					if (i < transform.childCount)
						transform.GetChild(i).FindChild("effect1").gameObject.SetActive(false);
				}
				
				for (int i = index; i < transform.childCount; i++)
				{
					if (i < transform.childCount)
					{
						transform.GetChild(i).FindChild("effect1").gameObject.SetActive(true);
					}
				}
			}
			else
			{
				// An empty grid returns early, which also skips the hero/pet block below for that
				// frame.
				if (TrailObject.transform.FindChild("TrailingItemGrid").childCount == 0)
				{
					return;
				}
				for (int i = 0; i < TrailObject.transform.FindChild("TrailingItemGrid").childCount; i++)
				{
					TrailObject.transform.FindChild("TrailingItemGrid").GetChild(i).FindChild("effect1").gameObject.SetActive(true);
				}
			}
		}
		
		// Control ActorRunning ExpressionState
		if (_currentTabIndex == TABHERO || _currentTabIndex == TABPET)
		{
			var width = Grids[1].transform.parent.gameObject.GetComponent<UIPanel>().width;
			if (Grids[1].transform.parent.localPosition.x + 0.11f * width < 0)
			{
				// Same count with a 0.11 offset. With width 1000 and x = -300, (-300 + 110) / 275
				// = -0.69, the floor is -1, so index = 1.
				var index = -Mathf.FloorToInt((Grids[1].transform.parent.localPosition.x + 0.11f * width) / (0.2750f * width));
				var transform = Grids[1].transform;

				for (int i = 0; i < index; i++)
				{
					// An empty grid ends the whole LateUpdate for this frame.
					if (transform.childCount == 0)
					{
						return;
					}
					if(i < transform.childCount)
						transform.GetChild(i).FindChild("charact").GetChild(0).gameObject.SetActive(false);
				}

				for (int i = index; i < transform.childCount; i++)
				{
					if (transform.childCount == 0)
					{
						return;
					}
					if(i < transform.childCount)
						transform.GetChild(i).FindChild("charact").GetChild(0).gameObject.SetActive(true);
				}
			}
			else
			{
				if (Grids[1].transform.childCount == 0)
				{
					return;
				}
				for (int i = 0; i < Grids[1].transform.childCount; i++)
				{
					// Cards whose "charact" node has no children are skipped, so GetChild(0) is
					// only called on cards that have one.
					if (Grids[1].transform.childCount == 0 || i >= Grids[1].transform.childCount || Grids[1].transform.GetChild(i).FindChild("charact").childCount == 0)
					{
						continue;
					}
					Grids[1].transform.GetChild(i).FindChild("charact").GetChild(0).gameObject.SetActive(true);
				}
			}
		}
	}
}
