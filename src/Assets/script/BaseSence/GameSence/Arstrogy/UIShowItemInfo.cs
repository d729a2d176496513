/*
 * Shows an item's info panel while the item is pressed and lights a quality effect on the item
 * icon. Start loads the item's config by itemID, picks which Effects child to show, and reads the
 * equip and normal bar sizes from the InfoTipsBar on a shared panel found under top. OnPress
 * places that panel beside the item, adding grid and scroll-view offsets when isScroll is set. It
 * keeps the panel inside a 1080 by 720 area centered on zero with CheckIsLimit, fills it with
 * itemID on press and hides it on release. The panel, grid and scroll view are looked up on first
 * use and cached.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Linq;

public class UIShowItemInfo : SparkBehaviour
{
    /// <summary>
    /// The bounds in CheckIsLimit, ±540 and ±360, are half of these sizes and are written there as
    /// literals.
    /// </summary>
    const int cameraWidth = 1080;
    const int cameraHeigth = 720;
    /// <summary>
    /// When set, its id replaces itemID on each press, so the panel shows the bag item.
    /// </summary>
    public RalbeTia.Models.BagItem Item;
    GameObject setPanle;
    public float addPos = 0;
    public  int itemID = 0;
    public GameObject parent;
    /// <summary>
    /// The transform the panel is placed from; it defaults to this transform on the first press.
    /// </summary>
    public Transform needPos;
    /// <summary>
    /// Selects isScrollItem, which adds grid and scroll-view offsets, instead of isNormalItem.
    /// </summary>
    public bool isScroll;
    public Transform top;
    public Transform bigParentPos;
    /// <summary>
    /// Its width and height set the gap between the item and the panel.
    /// </summary>
    public UI2DSprite itemBg;

    /// <summary>
    /// Index 0 is the default effect and is turned off when another is chosen; the others are
    /// picked by quality, by material index plus one, or by star, and only when the array has more
    /// than four entries.
    /// </summary>
    public GameObject[] Effects;

    /// <summary>
    /// Finds the child named "SetPanel(Clone)" under top and caches it; it returns null while no
    /// such child exists, and then OnPress does nothing.
    /// </summary>
    public GameObject SetPanle
    {
        get
        {
            if (setPanle == null)
            {
                Transform tSetPanle = top.FindChild("SetPanel(Clone)");
                if (tSetPanle != null)
                {
                    setPanle = tSetPanle.gameObject;
                }
            }
            return setPanle;
        }
    }

    InfoTipsBar infoBoard;
    OneItem itemData;
    float normalBarWidth;
    float normalBarHeight;
    float equipBarWidth;
    float equipBarHeight;
    UIGrid grid;
    UIScrollView sv;

    /// <summary>
    /// Item position before clamping, set by isScrollItem and read by CheckIsLimit to tell whether
    /// a clamped panel would cover the item.
    /// </summary>
    Vector3 ThisItemPos;

    /// <summary>
    /// Order matters: InitEffect and CheckIsLimit read itemData, and GetBarSize fills the bar sizes
    /// that isScrollItem and CheckIsLimit use.
    /// </summary>
    void Start()
    {
        itemData = ItemConfig.Instance.GetItemData(itemID);
        InitEffect();
        GetBarSize();
    }

    /// <summary>
    /// Shows one effect and the first match wins: equip ids by config quality, then upgrade and
    /// evolution materials by their place in the material list plus one, then hero and pet
    /// fragments by star. Example: an item at index 2 in ExpMaterail turns on Effects[3].
    /// </summary>
    private void InitEffect()
    {
        if(Effects == null || Effects.Length == 0)
        {
            return;
        }
        //物品库  装备强化等级为0  的时候使用这个
        if (itemID >= 31000 && itemID < 40000)
        {
            // Takes the first equip config whose itemId matches; a default pair with a null key
            // means no match, and the method still returns without trying the other cases.
            KeyValuePair<string, OneEquipConfig> kvp = EquipConfig.Instance.Where(e => e.Value.itemId == itemID).FirstOrDefault();
            if (kvp.Key != null)
            {
                if (Effects != null && Effects.Length > 4)
                {
                    Effects[0].SetActive(false);
                    Effects[kvp.Value.quality].SetActive(true);
                }
            }
            return;
        }

        // ToList copies the material array so IndexOf can be used; -1 means the item is not an
        // upgrade material.
        int index = EquipUpConfig.ExpMaterail.ToList().IndexOf(itemID);
        if (index != -1)
        {
            if (Effects != null && Effects.Length > 4)
            {
                Effects[0].SetActive(false);
                Effects[index + 1].SetActive(true);
            }
            return;
        }
        int indexH = EquipEvoConfig.EvoMaterail.ToList().IndexOf(itemID);
        if (indexH != -1)
        {
            if (Effects != null && Effects.Length > 4)
            {
                Effects[0].SetActive(false);
                Effects[indexH + 1].SetActive(true);
            }
            return;
        }

        // Returns here when ItemConfig has no entry for itemID, since the hero and pet checks need
        // its type and detail.
        if (itemData == null)
        {
            return;
        }

        //英雄碎片，星级和特效不一致 Star(从HeroConfigData中取出星级) 和 播放的特效 序号差1
        if (itemData.type == (int)ItemData.Type.HeroItem)
        {
            if (Effects != null && Effects.Length > 4)
            {
                Effects[0].SetActive(false);
                // detail holds the hero config key, and its star is used directly as the effect
                // index.
                int heroStar = HeroConfigData.Instance[itemData.detail.ToString()].star;
                Effects[heroStar].SetActive(true);
            }
            return;
        }
        if (itemData.type == (int)ItemData.Type.PetItem)
        {
            if (Effects != null && Effects.Length > 4)
            {
                Effects[0].SetActive(false);
                int petStar = PetConfigData.Instance[itemData.detail.ToString()].star;
                Effects[petStar].SetActive(true);
            }
            return;
        }
    }

    /// <summary>
    /// Caches the InfoTipsBar and the equip and normal bar background sizes from the shared panel,
    /// for later placing and filling.
    /// </summary>
    void GetBarSize()
    {
        if (SetPanle != null)
        {
            infoBoard = SetPanle.GetComponent<InfoTipsBar>();
            UI2DSprite bg = infoBoard.equipBarBg;
            equipBarWidth = bg.width;
            equipBarHeight = bg.height;

            bg = infoBoard.normalBarBg;
            normalBarWidth = bg.width;
            normalBarHeight = bg.height;
        }
    }

    /// <summary>
    /// NGUI calls this with true on press and false on release, so the panel is visible only while
    /// the item is held.
    /// </summary>
    public void OnPress(bool state)
    {
        if (SetPanle == null)
            return;

        if (isScroll)
        {
            isScrollItem(state);
        }
        else
        {
            isNormalItem(state);
        }
    }

    /// <summary>
    /// Places the panel above the item: item local position plus grid offset, with y raised by the
    /// parent's world y and the item background height. Example: item at (100, 50), grid at (0,
    /// 20), parent world y 0 and background height 80 give (100, 150) before clamping.
    /// </summary>
    void isNormalItem(bool state)
    {
        if (needPos == null)
        {
            needPos = transform;
        }

        if (grid == null)
        {
            // The grid is looked up on the item's parent; without one, a zero offset is used.
            grid = needPos.transform.parent.GetComponent<UIGrid>();
        }

        Vector3 gridPos = grid == null ? Vector3.zero : grid.transform.localPosition;

        float SetPanleLocalX = needPos.transform.localPosition.x + gridPos.x;
        float SetPanleLocalY = needPos.transform.localPosition.y + gridPos.y + bigParentPos.transform.position.y + itemBg.height;

        Vector3 tarPos = new Vector3(SetPanleLocalX, SetPanleLocalY);
        SetPanle.transform.localPosition = CheckIsLimit(tarPos);

        if (Item != null)
        {
            itemID = Item.id;
        }
        // The panel is filled only on press; on release it is just hidden.
        if (state)
        {
            infoBoard.setValue(itemID);
        }
        SetPanle.SetActive(state);
    }

    /// <summary>
    /// Works out the panel position as the item's place inside the scrolling content plus the
    /// scroll view's offset, choosing the formula by grid layout and scroll direction, and stores
    /// the unclamped item position in ThisItemPos for the overlap test.
    /// </summary>
    void isScrollItem(bool state)
    {
        if (Item != null)
        {
            itemID = Item.id;
        }
        if (needPos == null)
        {
            needPos = transform;
        }

        if (grid == null)
        {
            grid = needPos.transform.parent.GetComponent<UIGrid>();
        }

        int index;
        float SetPanleLocalX = 0;
        float SetPanleLocalY = 0;
        float SetPanelRealX = 0;
        float SetPanelRealY = 0;

        // The grid index gives the column in the multi-column vertical case.
        index = grid.GetIndex(needPos);

        if (sv == null)
        {
            sv = grid.transform.parent.GetComponent<UIScrollView>();
        }
   
		// parent is the scrolling content; its local position shifts as the list scrolls.
		Vector2 ContenPos = (parent.transform.localPosition);

        // The panel center sits half a bar plus half an item above the item's center. Example:
        // equip bar height 200 and item height 80 give offsetY 40 + 100 = 140.
        float barHalfHeight = itemData.type == (int)ItemData.Type.Equip ? equipBarHeight / 2 : normalBarHeight / 2;
        float offsetY = itemBg.height / 2 + barHalfHeight;

        // NGUI treats maxPerLine 0 as no wrapping, so every cell sits on one line.
        if (grid.maxPerLine == 0)//只有单列可以横滚
        {
            if (sv.movement == UIScrollView.Movement.Horizontal)
            {
                SetPanleLocalX = bigParentPos.transform.localPosition.x + ContenPos.x + needPos.localPosition.x;
                SetPanelRealX = sv.transform.localPosition.x + SetPanleLocalX;
                SetPanleLocalY = needPos.localPosition.y + offsetY;
                SetPanelRealY = SetPanleLocalY;
            }
            else if (sv.movement == UIScrollView.Movement.Vertical)
            {
                SetPanleLocalX = bigParentPos.transform.localPosition.x + ContenPos.x  + needPos.localPosition.x;
                SetPanleLocalY = needPos.localPosition.y + offsetY;
                SetPanelRealY = sv.transform.localPosition.y - SetPanleLocalY - bigParentPos.transform.localPosition.y;
                SetPanelRealY += offsetY;
            }
        }
        else
        {
            if (sv.movement == UIScrollView.Movement.Horizontal)
            {
                SetPanleLocalX = bigParentPos.transform.localPosition.x + ContenPos.x + needPos.localPosition.x;
                SetPanelRealX = sv.transform.localPosition.x + SetPanleLocalX;
                SetPanleLocalY = needPos.localPosition.y + offsetY;
                SetPanelRealY = SetPanleLocalY;
            }
            else if (sv.movement == UIScrollView.Movement.Vertical)
            {
                // Column offset is index modulo maxPerLine times cellWidth. Example: index 7,
                // maxPerLine 3 and cellWidth 120 give column 1 and an offset of 120.
                SetPanleLocalX = bigParentPos.transform.localPosition.x + ContenPos.x  + index % grid.maxPerLine * grid.cellWidth;
                SetPanelRealX = sv.transform.localPosition.x + SetPanleLocalX;
                SetPanleLocalY = needPos.localPosition.y - bigParentPos.localPosition.y + offsetY;
                SetPanelRealY = sv.transform.localPosition.y + SetPanleLocalY;
            }
        }
        ThisItemPos = new Vector3(SetPanleLocalX, SetPanleLocalY);
        Vector3 tarPos = new Vector3(SetPanelRealX, SetPanelRealY);
        Vector3 tmpPos = CheckIsLimit(tarPos);
        SetPanle.transform.localPosition = tmpPos;
        if (state)
        {
            infoBoard.setValue(itemID);
        }
        SetPanle.SetActive(state);
    }

    //检查窗口位置防止移出屏幕展示
    Vector3 CheckIsLimit(Vector3 tarPos)
    {
        Vector3 Pos = Vector3.zero;
        bool isSideItemReset = false;

        if (itemData.type == (int)ItemData.Type.Equip)
        {
			if (tarPos.y > 360 - equipBarHeight / 2)
			{
				tarPos.y = 360 - equipBarHeight / 2;
				if(tarPos.y - ThisItemPos.y < equipBarHeight / 2 + itemBg.height/2)//重叠角度
				{
					isSideItemReset = true;
				}
			}
			else if (tarPos.y < -360 + equipBarHeight / 2)
			{
				tarPos.y = -360 + equipBarHeight / 2;
			}

			// Near the left or right edge the panel is clamped and then moved one item width
			// further inward.
			if (tarPos.x < -540 + normalBarWidth / 2)
			{
				tarPos.x = -540 + normalBarWidth / 2;
				tarPos.x += itemBg.width;
			}
			else if (tarPos.x > 540 - normalBarWidth / 2)
			{
				tarPos.x = 540 - normalBarWidth / 2;
				tarPos.x -= itemBg.width;
			}
			else if(isSideItemReset)
			{
				tarPos.x += itemBg.width;
			}
        }
        else
        {
            if (tarPos.y > 360 - normalBarHeight / 2)
            {
                tarPos.y = 360 - normalBarHeight / 2;
                if (tarPos.y - ThisItemPos.y < normalBarHeight / 2 + itemBg.height / 2)//重叠角度
                {
                    isSideItemReset = true;
                }
            }
            else if (tarPos.y < -360 + normalBarHeight / 2)
            {
                tarPos.y = -360 + normalBarHeight / 2;
            }

            // At the left edge this branch only shifts x right by one item width, without clamping
            // to the edge.
            if (tarPos.x < -540 + normalBarWidth / 2)
            {
                tarPos.x += itemBg.width;
            }
            else if (tarPos.x > 540 - normalBarWidth / 2)
            {
                tarPos.x = 540 - normalBarWidth / 2;
                tarPos.x -= itemBg.width;
            }
            else if (isSideItemReset)
            {
                tarPos.x += itemBg.width;
            }
        }
        Pos = new Vector3(tarPos.x, tarPos.y);
        return Pos;
    }
}
