/*
 * Builds the inventory menu: KnapsackMenuLogic loads the player's owned items of the listed types,
 * sorts them by id and fills the right grid with KnapsackItemLogic cells a few per frame. Clicking
 * a cell highlights it and shows it in DetailItem, another KnapsackItemLogic that lists the item's
 * sources as KnapsackGotoLogic buttons. A goto button opens the target menu, hides this one and
 * sets the static IsGotoClicked flag so the selected tab and item survive until the menu is shown
 * again. New items are tracked per user in PlayerPrefs as a JSON array of ids not yet seen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One entry of an item's source list; Init must run before Start, which reads _id to pick the
/// text, the button state and the click target.
/// </summary>
public class KnapsackGotoLogic : MonoBehaviour
{
    public UILabel TxtDesc;	
	public GameObject ImgLock;

    public UIButton BtnGoto;

    private int _id;
    private int _index;
    /// <summary>
    /// Indexed by _id for ids 0 to 6; index 7 is used for ids 101 to 140 and index 8 for ids 1001
    /// to 1040, with X replaced in 6 to 8.
    /// </summary>
    private static string[] DESC = { "签到获得", "成长任务获得", "徽章商店兑换", "徽章商店兑换", "宝箱抽取", "锦标赛获得", "大乱斗获得(X/3)", "冒险模式·X【普通】", "冒险模式·X【困难】" };
    
	void Start()
    {
        string str=string.Empty;
        if (_id <= 5)
        {
            str = DESC[_id];
			// Ids 0 and 1 get no goto button; ids 2 to 5 do.
			if(_id <= 1) {
				BtnGoto.gameObject.SetActive(false);
			} else {
				BtnGoto.gameObject.SetActive(true);
			}
			if(_id == 5 && RalbeTia.Models.UserData.Instance.level < 6) {
				BeGray();
			}
        }
        else
        {
			BtnGoto.gameObject.SetActive(true);
            if (_id == 6)
            {
                // X becomes the remaining count 3 - brawlPlayed, e.g. 1 played gives 2.
                str = DESC[6].Replace("X", (3-RalbeTia.Models.UserData.Instance.brawlPlayed).ToString());
				if(RalbeTia.Models.UserData.Instance.brawlPlayed >= 3 || RalbeTia.Models.UserData.Instance.level < 13)
				{
					BeGray();
				}
            }
            if (_id >= 101 && _id <= 140)//简单模式
            {
                // Stage index counted from 0, so id 101 is stage 0.
                var num = _id - 101;
                var name = RalbeTia.GameConfig.StageConfig.Instance.getConfig(num).name;
                str = DESC[7].Replace("X", name);
                // Unlocked once bestLevel has reached this stage index, e.g. bestLevel 7 unlocks
                // ids 101 to 108.
                if (RalbeTia.Models.UserData.Instance.bestLevel >= num)
                {
                    BtnGoto.gameObject.BeColours();
                }
                else 
                {
                    BtnGoto.gameObject.BeGray(false);
					if(ImgLock)
						ImgLock.SetActive(true);
                }
            }
            if (_id >= 1001 && _id <= 1040)//困难模式
            {
                var num = _id - 1001;
                var name = RalbeTia.GameConfig.StageConfig.Instance.getConfig(num).name;
                str = DESC[8].Replace("X", name);
                // Hard stages unlock in blocks of ten: id 1005 gives num 4, and bestLevel 9 gives
                // 0 > 0 which stays locked, while bestLevel 10 gives 1 > 0 and unlocks.
                if (RalbeTia.Models.UserData.Instance.bestLevel / 10 > num / 10)
                {
                    BtnGoto.gameObject.BeColours();
                }
                else
                {
                    BtnGoto.gameObject.BeGray(false);
					if(ImgLock)
						ImgLock.SetActive(true);
                }
            }
        }
		
        // The entry is numbered from 1, e.g. index 0 shows "1." before the text.
        TxtDesc.text = (_index + 1) + "." + str;
        EventDelegate.Add(BtnGoto.onClick, new EventDelegate.Callback(BtnGotoClick));
    }

    /// <summary>
    /// Called by KnapsackItemLogic.Init straight after cloning, which is before this component's
    /// Start runs.
    /// </summary>
    public void Init(int id, int index)
    {
        
        _id = id;
        _index = index;
    }

    private void BtnGotoClick()
    {
        StartCoroutine(Goto());
    }

    /// <summary>
    /// Waits one frame before acting, then sets IsGotoClicked so KnapsackMenuLogic.OnDisable keeps
    /// its static tab and item selection for the return trip.
    /// </summary>
    private IEnumerator Goto()
    {
        yield return null;

        KnapsackMenuLogic.IsGotoClicked = true;

        switch (_id)
        {
            case 2:
            case 3:
                {
                    // Ids 2 and 3 open the same shop menu at tab 7.
                    GameObject token = PopMenu("ShopMenu20");
                    token.GetComponent<superMarketMenuLogic>().SetInitTab(7);
                }
                break;
            case 5:
                {
                    ChampionTaskMenuLogic.Popup<KnapsackMenuLogic>(this, "KnapsackMenu", false, false);
                }
                break;
            case 6:
                {
                    PopMenu("FightingMenu");
                }
                break;
            default:
                break;
        }

        // Stage ids switch the PVE mode, open the level select menu preselected at the stage
        // index, then hide the open menus.
        if (_id >= 101 && _id <= 140)
        {
            RalbeTia.GameConfig.UserConfig.Instance.SetPVEMode(RalbeTia.GameConfig.UserConfig.GameMode.Normal);
            LevelSelectMenu levelMenu = SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenu>("GatesMenu", true);
            levelMenu.isAutoSelect = true;
            levelMenu.lastSelectLevel = _id - 101;
            Debug.Log("LastSelectLevel=" + (_id - 101));
            Back();
        }

        if (_id >= 1001 && _id <= 1040)
        {
            RalbeTia.GameConfig.UserConfig.Instance.SetPVEMode(RalbeTia.GameConfig.UserConfig.GameMode.Hard);
            LevelSelectMenu levelMenu = SparkSingleton<UIManager>.Instance.popMenu<LevelSelectMenu>("GatesMenu", true);
            levelMenu.isAutoSelect = true;
            levelMenu.lastSelectLevel = _id - 1001;
            Debug.Log("LastSelectLevel=" + (_id - 1001));
            Back();
        }
    }

    /// <summary>
    /// Opens the named menu and hides the menus it replaces through Back.
    /// </summary>
    private GameObject PopMenu(string name)
    {
        GameObject g = SparkSingleton<UIManager>.Instance.popMenu(name, true);

        Back();

        return g;
    }

    private void BeGray()
    {
		BtnGoto.gameObject.BeGray(false);
		// Raises the button sprite's depth by one as it is grayed.
		BtnGoto.GetComponent<UI2DSprite>().depth+=1;
		
    }

    /// <summary>
    /// Each of the three menus that is open is hidden, not destroyed, and its name is pushed onto
    /// UpperBarLogic's back log so the back control can reopen it.
    /// </summary>
    private void Back()
    {
        if (SparkSingleton<UIManager>.Instance.getMenu<KnapsackMenuLogic>() != null)
        {
            SparkSingleton<UIManager>.Instance.getMenu<KnapsackMenuLogic>().gameObject.SetActive(false);
             UpperBarLogic.Instance.addBackLog("KnapsackMenu");
        }

        if (SparkSingleton<UIManager>.Instance.getMenu<HeroMenuLogic>() != null)
        {
            SparkSingleton<UIManager>.Instance.getMenu<HeroMenuLogic>().gameObject.SetActive(false);
             UpperBarLogic.Instance.addBackLog("HeroMenu");
        }

        if (SparkSingleton<UIManager>.Instance.getMenu<PetMenuLogic>() != null)
        {
            SparkSingleton<UIManager>.Instance.getMenu<PetMenuLogic>().gameObject.SetActive(false);
             UpperBarLogic.Instance.addBackLog("PetMenu");
        }
    }
}
/// <summary>
/// Used both for grid cells and for the detail view; only an instance with LeftGrid assigned builds
/// the source button list and accepts null data.
/// </summary>
public class KnapsackItemLogic : MonoBehaviour
{
    public GameObject LeftPanel;

    public UIScrollView LeftScrollView;

    public UIGrid LeftGrid;

    public UIButton Button;

    public KnapsackGotoLogic BtnGoto;

    public UI2DSprite Bg;

    public UI2DSprite ImgLock;
    public UI2DSprite ImgUsing;
    public UI2DSprite ImgUsing1;
	public UI2DSprite ImgStar0;
	public UI2DSprite ImgStar1;
	public UI2DSprite ImgStar2;
	
    public GameObject ImgNew;

    public Transform Icon;

    public UILabel TxtName;

    public UILabel TxtNum;

    public UILabel TxtDesc;

    /// <summary>
    /// Set by KnapsackMenuLogic on cloned grid cells so a click reports the cell back to it.
    /// </summary>
    public System.Action<KnapsackItemLogic> ButtonClickAction = null;

    public RalbeTia.Models.ItemData ItemData;

    public int ItemId;

    public int ItemType;

    public Sprite[] selectState;

    private GameObject _iconPref;

    /// <summary>
    /// Shared list owned by the menu; the cell only reads it to decide whether ImgNew shows.
    /// </summary>
    private List<int> _newItemIdList;

    void Start()
    {
        UIEventListener.Get(this.gameObject).onClick += OnButtonClick;
    }

    public void Init(RalbeTia.Models.ItemData data, List<int> newItemIdList = null)
    {
        if (LeftGrid != null)
        {
            // A null item hides the source panel and returns before data.itemId would be read.
            if (data == null)
            {
                LeftPanel.SetActive(false); 
                return;
            }
            else
            {
                LeftPanel.SetActive(true); 
            }
        }

        ItemData = data;
        ItemId = data.itemId;
        TxtNum.text = data.count.ToString();
        _newItemIdList = newItemIdList;

        // The previous icon instance is destroyed so re-initialising, as the detail view does on
        // each selection, does not stack icons under Icon.
        if (_iconPref != null)
        {
            Destroy(_iconPref);
        }

        _iconPref = RalbeTia.GameConfig.ItemConfig.Instance.GetItemIconPrefab(ItemId.ToString());
        _iconPref.setParent(Icon);

        var itemData = RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(ItemId);

        ItemType = itemData.type;

        if (TxtName != null)
        {
            TxtName.text = RalbeTia.GameConfig.ItemConfig.Instance.SetNameColor(itemData.name, ItemId);
        }
        if (TxtDesc != null)
        {
            TxtDesc.text = itemData.description;
        }

        ShowNewTag();

        if (LeftGrid != null)
        {
            DestroyAll();

            // Each gain id becomes one cloned goto button, given its list position for numbering.
            List<int> gainList = itemData.gain;
            for (int i = 0; i < gainList.Count; ++i)
            {
                int gain = gainList[i];
                GameObject btn = BtnGoto.gameObject.Clone();
                LeftGrid.AddChild(btn.transform);
                btn.transform.localScale = Vector3.one;
                btn.GetComponent<KnapsackGotoLogic>().Init(gain, i);
            }

            LeftScrollView.ResetPosition();
            LeftGrid.repositionNow = true;

            // Three or fewer source buttons fit without scrolling, so dragging is turned off; this
            // count is valid because DestroyAll already detached the old buttons.
            if (LeftGrid.transform.childCount <= 3)
            {
                LeftScrollView.disableDragIfFits = true;
            }
            else
            {
                LeftScrollView.disableDragIfFits = false;
            }
        }
    }

    private void DestroyAll()
    {
        // Walks backwards and unparents each child before Destroy, since Destroy only takes effect
        // at the end of the frame and the old children would otherwise still be counted and laid
        // out.
        var childGos = LeftGrid.GetChildList();
        for (int i = childGos.Count - 1; i >= 0; --i)
        {
            LeftGrid.RemoveChild(childGos[i].transform);
            childGos[i].transform.parent = null;
            Destroy(childGos[i].gameObject);
        }
    }

    private void OnButtonClick(GameObject o)
    {
        // Clicking a cell clears its new tag.
        ImgNew.gameObject.SetActive(false);
        if (ButtonClickAction != null)
        {
            ButtonClickAction.Invoke(this);
        }
    }

    private void ShowNewTag()
    {
        // With no list, ImgNew keeps whatever state it already had.
        if (_newItemIdList == null || _newItemIdList.Count == 0)
        {
            return;
        }

        if (_newItemIdList.Contains(ItemId))
        {
            ImgNew.gameObject.SetActive(true);
        }
        else
        {
            ImgNew.gameObject.SetActive(false);
        }
    }

    public void OnMaskClick()
    {
        transform.parent.gameObject.SetActive(false);
    }
}
/// <summary>
/// Owns the grid, the detail view and the selection; its static fields outlive an instance so a
/// goto round trip can restore the tab and item.
/// </summary>
public class KnapsackMenuLogic : URMenuBase
{
    public GameObject LeftPanel;

    public GameObject RightPanel;

    public UIScrollView RightScrollView;

    public UIGrid RightGrid;

    public KnapsackItemLogic NormalItem;

    public KnapsackItemLogic DetailItem;

    public GameObject[] TabBtns;

    public List<GameObject> NoItemTip;
    
    public GameObject RightBg;

    public Sprite[] ItemBgSprites;

    public float PosXUnSelected;

    public float PosXSelected;

    private List<RalbeTia.Models.ItemData> _itemData = new List<RalbeTia.Models.ItemData>();

    /// <summary>
    /// Maps item id to its grid cell; cells are reused across refreshes instead of being cloned
    /// again.
    /// </summary>
    private Dictionary<int, KnapsackItemLogic> _cache = new Dictionary<int, KnapsackItemLogic>();

    /// <summary>
    /// Maps item type to that type's owned item ids in ascending id order, filled after the sort;
    /// ChangeTab takes the first id of a tab's first owned type.
    /// </summary>
    private Dictionary<int, List<int>> _sortedItemIdList = new Dictionary<int, List<int>>();

    /// <summary>
    /// Per tab, the item types in the order ChangeTab searches them for a default selection.
    /// </summary>
    private List<List<int>> _tabTypes = new List<List<int>>()
    {
        new List<int>(){26 ,27 },//成长
        new List<int>(){31 ,32 ,28,29,30 },//物品
    };

    private List<int> _allType = new List<int>()
    {
        26 ,
        27 ,
        28,
        29,
        31,
        32,
        30
    };

    /// <summary>
    /// Types 26 and 27 map to the first highlight sprite and the other types to the second.
    /// </summary>
    private List<List<int>> _typeBgList = new List<List<int>>()
    {
        new List<int>(){26 , 27 },
        new List<int>(){28 ,29 ,31 ,32 ,30 }
    };

    private Dictionary<int, Sprite> _typeBgDic = new Dictionary<int, Sprite>();

    public static bool IsGotoClicked = false;

    private static int _currentSelectedTabIndex = 0;

    private static int _currentSelectedItemId = 0;

    /// <summary>
    /// Slot 0 holds the first grid fill; later slots are indexed by tab and hold ChangeTab runs.
    /// </summary>
    private Coroutine[] _coroutineArr = new Coroutine[5];

    /// <summary>
    /// Counts CreateAllItem runs in progress; StopCoroutineAndChangeTab waits for it to reach zero.
    /// </summary>
    public int _runningCoroutineCount = 0;

    public bool _isStopCoroutine = false;

    private List<int> _newItemIdList = new List<int>();

    public override void onStart() 
    {
        // Falls back to three empty sprites so the indexing below does not fail when none are
        // assigned.
        if (ItemBgSprites == null || ItemBgSprites.Length == 0)
        {
            ItemBgSprites = new Sprite[3];
        }

        Sprite[] bgSprites = new Sprite[] { ItemBgSprites[0], ItemBgSprites[1], ItemBgSprites[2] };

        for (int i = 0; i < _typeBgList.Count; ++i)
        {
            for (int j = 0; j < _typeBgList[i].Count; ++j)
            {
                _typeBgDic[_typeBgList[i][j]] = bgSprites[i];
            }
        }

        // Shows tab 0 as selected: the first two children swap and its label moves to the selected
        // x position.
        TabBtns[0].transform.GetChild(0).gameObject.SetActive(false);
        TabBtns[0].transform.GetChild(1).gameObject.SetActive(true);
        TabBtns[0].transform.GetChild(2).localPosition = new Vector3(PosXSelected,-2f,0f)  ;            
        UpdateTabText(0);
        GetAllEquipAndItem();

        if (_itemData.Count > 0)
        {
            // Selects the lowest owned id; SelectAndChangeBg waits until the grid fill has created
            // its cell.
            StartCoroutine(SelectAndChangeBg(_itemData[0].itemId));
        }
        

        base.onStart();
    }

    private void GetAllEquipAndItem()
    {
        // Keeps items that are owned, known to ItemConfig and of a type in _allType.
        _itemData = (from item in RalbeTia.Models.UserData.Instance.Items     
                     where item.count > 0 && RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(item.itemId) != null 
                     && _allType.IndexOf(RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(item.itemId).type) != -1
                     select item).ToList();

        // Must run while _itemData holds only owned items, because it marks those as new.
        CheckLocalUnSeeItems();

        if (_itemData.Count == 0)
        {
            LeftPanel.SetActive(false);
            SetNoItemTip(true);
            return; 
        }
		
		SetNoItemTip(false);
        _itemData.Sort(new ItemDataComparer());

        for (int i = 0, n = _itemData.Count; i < n; ++i)
        {
            int type = RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(_itemData[i].itemId).type;

            if (_sortedItemIdList.ContainsKey(type))
            {
                _sortedItemIdList[type].Add(_itemData[i].itemId);
            }
            else
            {
                _sortedItemIdList.Add(type, new List<int>() { _itemData[i].itemId });
            }
        }

        _coroutineArr[0] = StartCoroutine(CreateAllItem());
    }

  

    private IEnumerator CreateAllItem() 
    {
        // Fifteen cells or fewer fit without scrolling.
        if (_itemData.Count <= 15)
        {
            RightScrollView.disableDragIfFits = true;
        }
        else
        {
            RightScrollView.disableDragIfFits = false;
        }

        _runningCoroutineCount += 1;
        int i = 0;
        int count = _itemData.Count;
        for (; i < count; ++i)
        {
            if (_isStopCoroutine)
            {
                _runningCoroutineCount -= 1;
                yield break;
            }

            // A cached cell is only reactivated, re-added and given its new count; it keeps its
            // icon, new tag and click handler.
            if (_cache.ContainsKey(_itemData[i].itemId))
            {                
                KnapsackItemLogic itemLogic = _cache[_itemData[i].itemId];
                itemLogic.gameObject.SetActive(true);       
                RightGrid.AddChild(itemLogic.transform);
                itemLogic.transform.localScale = Vector3.one;
                itemLogic.TxtNum.text = _itemData[i].count.ToString();
            }
            else
            {
                var item = NormalItem.gameObject.Clone();
                item.name = _itemData[i].itemId.ToString();
                KnapsackItemLogic itemlogic = item.GetComponent<KnapsackItemLogic>();
                // Only new clones subscribe, so each cell reports a click once.
                itemlogic.ButtonClickAction += ItemClicked;
                item.GetComponent<KnapsackItemLogic>().Init(_itemData[i], _newItemIdList);
                RightGrid.AddChild(item.transform);
                item.transform.localScale = Vector3.one;
                _cache[_itemData[i].itemId] = itemlogic;
            }

            // Lays out and waits four frames after every tenth cell, e.g. 25 items reposition
            // after cells 10 and 20 and once at the end.
            if ((i + 1) % 10 == 0)
            {
                RightGrid.Reposition();

                for (int j = 0; j < 4; ++j)
                {
                    yield return null;
                }
            }
        }

        _runningCoroutineCount -= 1;

        RightGrid.Reposition();
        
    }

    public override void OnClick(GameObject btn) 
    {
        int index = 0;
        if (int.TryParse(btn.name, out index))
        {
            // Only numeric button names up to 10 are tabs; clicking the current tab does nothing.
            if (index > 10 || _currentSelectedTabIndex == index)
            {
                return;
            }

            base.OnClick(btn);

            // Moves the clicked label to the selected x position and the old label back.
            btn.transform.GetChild(2).localPosition = new Vector3(PosXSelected, -2f, 0f);
            TabBtns[_currentSelectedTabIndex].transform.GetChild(2).localPosition = new Vector3(PosXUnSelected, -2f, 0f);

            // Runs before _currentSelectedTabIndex changes, so UpdateTabText restyles the old tab
            // as unselected.
            UpdateTabText(index);
            // StartCoroutine runs the body up to its first yield at once, so it still sees the old
            // tab index when checking for a running coroutine.
            StartCoroutine(StopCoroutineAndChangeTab(index));
            _currentSelectedTabIndex = index;
        }
    }

    private IEnumerator StopCoroutineAndChangeTab(int tabIndex, int currentSelectedItemId = -1)
    {
        if (_coroutineArr[_currentSelectedTabIndex] != null)
        {
            _isStopCoroutine = true;

            // Sets the flag CreateAllItem checks on every cell and waits until each run has
            // stopped.
            while (_runningCoroutineCount > 0)
            {
                yield return null;
            }
        }

        _isStopCoroutine = false;

        _coroutineArr[tabIndex] = StartCoroutine(ChangeTab(tabIndex, currentSelectedItemId));

    }

    private IEnumerator ChangeTab(int tabIndex,int currentSelectedItemId)
    {
        // A given id keeps that item selected; -1 means pick the default item of the tab.
        if (currentSelectedItemId != -1)
        {
            DetailItem.Init(_itemData.First(data => data.itemId == currentSelectedItemId));
        }
        

        if (_cache.ContainsKey(_currentSelectedItemId))
        {
            _cache[_currentSelectedItemId].Bg.enabled = false;
        }

        if (currentSelectedItemId != -1)
        {
            _currentSelectedItemId = currentSelectedItemId;

            // The cell may not exist yet while CreateAllItem is still filling the grid.
            while (!_cache.ContainsKey(_currentSelectedItemId))
            {
                yield return null;
            }
        }
        else
        {
           // FirstOrDefault gives 0 when the tab has no owned type; keys come only from _allType,
           // which has no 0, so the check below ends the coroutine.
           int type = _tabTypes[tabIndex].FirstOrDefault(_sortedItemIdList.ContainsKey);
           if (!_sortedItemIdList.ContainsKey(type))
           {
               yield break;
           }
           _currentSelectedItemId = _sortedItemIdList[type][0];

           _cache[_currentSelectedItemId].Bg.sprite2D = _typeBgDic[_cache[_currentSelectedItemId].ItemType];
           _cache[_currentSelectedItemId].Bg.enabled = true;

           // Moves the scroll view to a position that depends on whether tab 1 is shown.
           RightScrollView.transform.localPosition = new Vector3(33, (tabIndex == 1) ? 33 : 50);
        }
        _cache[_currentSelectedItemId].Bg.sprite2D = _typeBgDic[_cache[_currentSelectedItemId].ItemType];
        _cache[_currentSelectedItemId].Bg.enabled = true;

        yield return null;
    }

    /// <summary>
    /// Shows the item in the detail view at once, then highlights its cell once the grid has
    /// created it.
    /// </summary>
    private IEnumerator SelectAndChangeBg(int currentItemId)
    {
        if(currentItemId == -1) {
            yield break;
        }
        DetailItem.Init(_itemData.First(data => data.itemId==currentItemId));

        if (_cache.ContainsKey(_currentSelectedItemId))
        {
            _cache[_currentSelectedItemId].Bg.enabled = false;
        }

        _currentSelectedItemId = currentItemId;

        while (!_cache.ContainsKey(_currentSelectedItemId))
        {
            yield return null;
        }

        _cache[_currentSelectedItemId].Bg.sprite2D = _typeBgDic[_cache[_currentSelectedItemId].ItemType];
        _cache[_currentSelectedItemId].Bg.enabled = true;
    }

    private void UpdateTabText(int tabIndex)
    {
        UILabel txt = null;

        // Restores the label style of the tab still stored as selected, for indexes 0 to 2.
        if (_currentSelectedTabIndex >= 0 && _currentSelectedTabIndex <= 2)
        {
            txt = TabBtns[_currentSelectedTabIndex].transform.GetChild(2).GetComponent<UILabel>();
            txt.fontSize =24;
            txt.color = Color.white;
            txt.effectColor = new Color(0.15294118f, 0.05882353f, 0f);
        }

        txt = TabBtns[tabIndex].transform.GetChild(2).GetComponent<UILabel>();
        txt.fontSize = 30  ;
        txt.color = new Color(0.36078432f, 0.101960786f, 0.08627451f);
        txt.effectColor = new Color(0.9490196f, 0.85490197f, 0.85490197f);

    }

    /// <summary>
    /// Moves the grid's cached cells out of the grid and hides them so CreateAllItem can re-add
    /// them in the new order.
    /// </summary>
    private void DetachAll()
    {
        foreach (KnapsackItemLogic item in _cache.Values)
        {
            if (item.transform.parent == RightGrid.transform)
            {
                RightGrid.RemoveChild(item.transform);
                item.transform.parent = RightScrollView.transform;
                item.gameObject.SetActive(false);
            }
        }
    }

    private void ItemClicked(KnapsackItemLogic item)
    {
        if (item != null)
        {
            // Clears the old highlight before the clicked cell takes it.
            if (_cache.ContainsKey(_currentSelectedItemId))
            {
                _cache[_currentSelectedItemId].Bg.enabled = false;
            }

            item.Bg.sprite2D = _typeBgDic[item.ItemType];
            item.Bg.enabled = true;
            DetailItem.Init(item.ItemData, null);
            _currentSelectedItemId = item.ItemId;
        }
    }

    public override void unpopMe() 
    {
        // A menu hidden by a goto button is inactive, so it is removed and destroyed through
        // UIManager.
        if (gameObject.activeSelf)
        {
            base.unpopMe();
        }
        else
        {
            SparkSingleton<UIManager>.Instance.removeAndDestroy(this);
        }
    }

    private void OnEnable()
    {
        // Returns while the detail view has never shown an item.
        if (DetailItem.ItemData == null)
        {
            return;
        }

        // Keeps the previous selection if the item is still owned; otherwise the lowest owned id,
        // or -1 when nothing is owned.
        int currentSelectedItemId = DetailItem.ItemData.itemId;

        _itemData = (from item in RalbeTia.Models.UserData.Instance.Items
                     where item.count > 0 && RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(item.itemId) != null
                     && _allType.IndexOf(RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(item.itemId).type) != -1
                     select item).ToList();

        CheckLocalUnSeeItems();

        _itemData.Sort(new ItemDataComparer());

        // Cleared here because the groups are rebuilt from scratch.
        _sortedItemIdList.Clear();

        for (int i = 0, n = _itemData.Count; i < n; ++i)
        {
            int type = RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(_itemData[i].itemId).type;

            if (_sortedItemIdList.ContainsKey(type))
            {
                _sortedItemIdList[type].Add(_itemData[i].itemId);
            }
            else
            {
                _sortedItemIdList.Add(type, new List<int>() { _itemData[i].itemId });
            }
        }

        // Deactivating the object stopped the fill coroutine before it could decrement the
        // counter, so the count is reset here.
        _runningCoroutineCount = 0;
        DetachAll();
        if (!_itemData.Exists(data => data.itemId == currentSelectedItemId))
        {
            currentSelectedItemId = _itemData.Count > 0 ? _itemData[0].itemId : -1;
        }

        StartCoroutine(StopCoroutineAndChangeTab(_currentSelectedTabIndex, currentSelectedItemId));
        StartCoroutine(CreateAllItem());
    }

    private void OnDisable()
    {
        // Closing normally resets the static tab and item; after a goto only the flag is cleared,
        // so reopening restores them.
        if (!IsGotoClicked)
        {
            _currentSelectedTabIndex = _currentSelectedItemId = 0;
        }
        else
        {
            IsGotoClicked = false;
        }
    }

    private void OnDestroy()
    {
        _currentSelectedTabIndex = _currentSelectedItemId = 0;
        IsGotoClicked = false;
    }

    /// <summary>
    /// Orders items by ascending item id.
    /// </summary>
    class ItemDataComparer : IComparer<RalbeTia.Models.ItemData>
    {
        public int Compare(RalbeTia.Models.ItemData x, RalbeTia.Models.ItemData y)
        {
            if (x.itemId == y.itemId)
            {
                return 0;
            }
            else if (x.itemId > y.itemId)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
    }

    /// <summary>
    /// 背包中新物品的功能
    /// </summary>
    private void CheckLocalUnSeeItems()
    {
        // The stored value is a JSON array of item ids, as strings, that the player has not yet
        // owned and seen.
        string unSeeItem = PlayerPrefs.GetString(RalbeTia.Models.UserData.Instance.id + "UnSeeItem");
        string unSeeItemEncode = string.Empty;

        // With nothing stored, every owned item is new and every other configured item id is saved
        // as unseen.
        if (string.IsNullOrEmpty(unSeeItem))
        {
            //如果本地没有不可以见到的物品，则所有拥有的物品都是新物品
            List<string> itemIdList = RalbeTia.GameConfig.ItemConfig.Instance.Keys.ToList();

            foreach (RalbeTia.Models.ItemData item in _itemData)
            {
                //为所有拥有的物品贴上新物品的标签
                itemIdList.Remove(item.itemId.ToString());
                _newItemIdList.Add(item.itemId);
            }

            string[] arr = itemIdList.ToArray();

            unSeeItemEncode = MiniJSON.jsonEncode(arr);
        }
        else
        {
            // Owned items still in the unseen list become new and are removed from it, e.g. stored
            // ["5","7"] with items 5 and 9 owned marks 5 and saves ["7"].
            ArrayList arrUnSeeItem = (ArrayList)MiniJSON.jsonDecode(unSeeItem);


            List<string> unSeeItemList = arrUnSeeItem.Cast<string>().ToList();

            for (int i = _itemData.Count - 1; i >= 0; --i)
            {
                if (unSeeItemList.Contains(_itemData[i].itemId.ToString()))
                {
                    _newItemIdList.Add(_itemData[i].itemId);
                    unSeeItemList.Remove(_itemData[i].itemId.ToString());
                }
            }

            string[] arr = unSeeItemList.ToArray();

            unSeeItemEncode = MiniJSON.jsonEncode(arr);

        }

        PlayerPrefs.SetString(RalbeTia.Models.UserData.Instance.id + "UnSeeItem", unSeeItemEncode);
        PlayerPrefs.Save();
    }

    private void SetNoItemTip(bool enable)
    {
		// The right background hides while the empty tip shows.
		if(enable) {
			RightBg.SetActive(false);
		} else {
			RightBg.SetActive(true);
		}
		
        if (NoItemTip == null || NoItemTip.Count == 0)
        {
            return;
        }

        foreach (GameObject go in NoItemTip)
        {
            go.SetActive(enable);
            
            // The tip text depends on whether tab 0 is selected.
            if (enable && go.name == "txtTip")
            {
                if (_currentSelectedTabIndex == 0)
                {
                    go.GetComponent<UILabel>().text = "尚未获得任何物品";
                }
                else
                {
                    go.GetComponent<UILabel>().text = "尚未获得该类物品";
                }
            }
        }
    }
}
