/*
 * Shows a detail popup for one item beside the icon that was tapped. Init looks the item up in
 * ItemConfig by id and branches: equipment fills the equip layer, including stars and a pooled
 * list of attribute rows, and anything else fills the plain item layer. Both branches end in
 * UpdatePosition, which anchors the panel above the icon, moves it beside the icon when it would
 * sit too high, then clamps it into a screen band. The owned count comes from UserData or
 * EquipConfig depending on the item type, and a zero count hides the count row.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Collections.Generic;

public class InfoPanelLogic : URMenuBase
{
    public GameObject RootLayer;
    public Transform BottomLeft;
    public Transform TopRightItem;
    public Transform TopRightEquip;

    public GameObject ItemLayer;
    public UI2DSprite ImgItemIcon;
    public UI2DSprite ImgItemBg;
    public UILabel TxtItemName;
    public UILabel TxtItemType;
    public UILabel TxtItemCount;
    public UILabel TxtItemDesc;

    public GameObject EquipLayer;
    public UI2DSprite ImgEquipIcon;
    public UI2DSprite ImgEquipBg;
    public UILabel TxtEquipName;
    public UILabel TxtEquipType;
    public UILabel TxtEquipLv;
    public UILabel TxtEquipCount;
    public GameObject[] Stars;
    public Transform AttrStartPos;
    public GameObject AttrPref;
    /// <summary>
    /// Pool of attribute rows under AttrStartPos. It grows on demand and is reused across Init
    /// calls; rows past the ones in use stay hidden.
    /// </summary>
    private List<GameObject> _attrItems = new List<GameObject>();

    // The info layer size
    public Vector2 _itemLayerSize;
    public Vector2 _equipLayerSize;
    public Transform _itemTransform;

    public UIRoot _uiRoot;

    /// <summary>
    /// Screen position of the panel, recorded at the start of UpdatePosition before the panel is
    /// moved.
    /// </summary>
    public Vector3 ClickPosition;

    int _itemId;
    OneItem _oneItemConfig;
    /// <summary>
    /// Set by InitItem or InitEquip. UpdatePosition reads it to pick a layer size and the screen
    /// limits.
    /// </summary>
    bool _isEquip;

    public void Init(int itemId, Transform iconTransform)
    {
        // Layer sizes and the UIRoot are read only on the first Init, while _itemLayerSize is
        // still zero; later calls reuse them.
        if (_itemLayerSize == Vector2.zero)
        {
            _itemLayerSize = ItemLayer.GetComponent<UIWidget>().localSize;
            _equipLayerSize = EquipLayer.GetComponent<UIWidget>().localSize;
            _uiRoot = FindObjectOfType<UIRoot>();
        }

        _itemTransform = iconTransform;

        _itemId = itemId;
        // The id is looked up as a string key, and the config type decides which layer is built.
        _oneItemConfig = ItemConfig.Instance[itemId.ToString()];
        if (_oneItemConfig.type == (int)ItemConfig.ItemType.Equip)
        {
            InitEquip();
        }
        else
        {
            InitItem();
        }
        
    }

    // init item info
    private void InitItem()
    {
        ItemLayer.SetActive(true);
        EquipLayer.SetActive(false);
        _isEquip = false;
 
        // Old children are removed first, so a prefab icon from an earlier item does not stay
        // under the new sprite.
        NGUITools.DestroyChildren(ImgItemIcon.transform);
        ImgItemIcon.sprite2D = ItemConfig.Instance.GetItemIcon(_oneItemConfig.itemId);

        // When no sprite exists for the item, an icon prefab is attached as a child instead.
        if (ImgItemIcon.sprite2D == null)
        {
            GameObject itemicon = ItemConfig.Instance.GetItemIconPrefab(_oneItemConfig.itemId.ToString());
            if (itemicon != null)
            {
                itemicon.setParent(ImgItemIcon.transform);
            }
        }

        TxtItemName.text = ItemConfig.Instance.SetNameColor(_oneItemConfig.name, _itemId);
        TxtItemDesc.text = _oneItemConfig.description;

        TxtItemType.text = ItemConfig.Instance.GetItemTypeChinese((ItemConfig.ItemType)_oneItemConfig.type);
        var count = GetItemCount();
        // The whole parent of the count label is hidden, so a zero count removes the row rather
        // than showing 0.
        if (count == 0)
        {
            TxtItemCount.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            TxtItemCount.transform.parent.gameObject.SetActive(true);
            TxtItemCount.text = count.ToString();
        }

        UpdatePosition();
    }

    // init equip info
    private void InitEquip()
    {
        ItemLayer.SetActive(false);
        EquipLayer.SetActive(true);
        _isEquip = true;

        OneEquipConfig equipCfg = EquipConfig.Instance.get(_oneItemConfig.detail);
        ImgEquipIcon.sprite2D = PreLoadManager.Instance.GetEquipIcon(_oneItemConfig.ani);
        ImgEquipBg.sprite2D = ItemConfig.Instance.GetItemBoard(_itemId);
        TxtEquipName.text = ItemConfig.Instance.SetNameColor(_oneItemConfig.name, _itemId);
        TxtEquipType.text = EquipConfig.Instance.GetEquipType(_oneItemConfig.detail);
        TxtEquipLv.text = "装备等级：" + equipCfg.lv;
        var count = GetItemCount();
        if (count == 0)
        {
            TxtEquipCount.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            TxtEquipCount.transform.parent.gameObject.SetActive(true);
            TxtEquipCount.text = count.ToString();
        }


        // Shows the first equipCfg.star stars. For example, star 2 with three star objects turns
        // on two and hides the third.
        for (int i = 0; i < Stars.Length; i++)
        {
            if (i < equipCfg.star)
                Stars[i].SetActive(true);
            else
                Stars[i].SetActive(false);
        }

        UpdateEquipAttrs(equipCfg);
        UpdatePosition();
    }

    /// <summary>
    /// Currency types read the matching UserData field, equipment counts come from EquipConfig by
    /// the detail id, and every other type uses the item count in UserData.
    /// </summary>
    private int GetItemCount()
    {
        int iCount = 0;

        switch (_oneItemConfig.type)
        {
            case (int)ItemConfig.ItemType.Gold:
                iCount = UserData.Instance.gold;
                break;
            case (int)ItemConfig.ItemType.Diamond:
                iCount = UserData.Instance.diamond;
                break;
            case (int)ItemConfig.ItemType.Power:
                iCount = UserData.Instance.energy;
                break;
            case (int)ItemConfig.ItemType.Equip:
                iCount = EquipConfig.Instance.GetEquipCount(_oneItemConfig.detail);
                break;
            default:
                iCount = UserData.Instance.GetItemNum(_oneItemConfig.itemId);
                break;
        }
        return iCount;
    }


    /// <summary>
    /// Lays out base attributes first, then ultimate buffs, in one vertical column. Base row i uses
    /// pool slot i, and ultimate j uses slot j plus the base count, so three base rows and two
    /// ultimates fill slots 0 to 4. A slot is cloned from AttrPref only when the pool is still too
    /// short. Each row goes at minus the running height, which then grows by the label height after
    /// ProcessText; with heights 20 and 24, rows sit at 0 and -20 and the next at -44.
    /// </summary>
    private void UpdateEquipAttrs(OneEquipConfig equipCfg)
    {
        // Hide All
        foreach (var item in _attrItems)
        {
            item.gameObject.SetActive(false);
        }

        var attrList = equipCfg.attrs;
        var ultAttr = EquipConfig.Instance.GetAllUltraBuff(_oneItemConfig.detail);

        int totalHeight = 0;

        for (int i = 0; i < attrList.Count; i++)
        {
            GameObject attrObj = null;
            if (_attrItems.Count - 1 < i)
            {
                //generated item
                attrObj = AttrPref.Clone();
                attrObj.setParent(AttrStartPos);

                _attrItems.Add(attrObj);
            }
            else
            {
                attrObj = _attrItems[i];
            }

            attrObj.SetActive(true);

            attrObj.BeColours();

            var bp = BuffPropertyConfig.Instance.get(attrList[i]);
            // bp.desc is a format string that receives bp.val as its argument.
            string desc = string.Format(bp.desc, bp.val);
            UILabel label = attrObj.transform.GetChild(0).GetComponent<UILabel>();
            label.text = desc;
            label.ProcessText();

            // UI position
            attrObj.transform.localPosition = new Vector3(0f, - totalHeight, 0f);
            totalHeight += label.height;
        }

        // SortedDictionary<int, int>是根据Key排序的，则不同次登陆服务器返回的data数组中
        // 内容顺序不同，导致List与ID错位。采用List
        List<int> keyList = new List<int>();
        foreach (var key in ultAttr)
        {
            keyList.Add(key);
        }

        for (int i = 0; i < keyList.Count; i++)
        {
            int id = keyList[i];
            var bp = BuffPropertyConfig.Instance.get(id);
            string desc = string.Format(bp.desc, bp.val);
            GameObject attrObj = null;
            if (_attrItems.Count - 1 < i + attrList.Count)
            {
                //generated item
                attrObj = AttrPref.Clone();
                attrObj.setParent(AttrStartPos);

                _attrItems.Add(attrObj);
            }
            else
            {
                attrObj = _attrItems[i + attrList.Count];
            }

            string format = "{0}";
            // Ultimates at positions beyond what equipCfg.ultAttrs holds are shown as locked. They
            // are passed through BeGray and wrapped in a grey color tag, the first with the
            // two-star unlock hint and later ones with the three-star hint.
            if (equipCfg.ultAttrs.Count <= i)
            {
                attrObj.gameObject.BeGray(false);
                if (i == 0)
                {
                    format = "[A4A4A4]{0}（二星解锁）";
                }
                else
                {
                    format = "[A4A4A4]{0}（三星解锁）";
                }
            }

            attrObj.gameObject.SetActive(true);
            UILabel label = attrObj.transform.GetChild(0).GetComponent<UILabel>();
            label.text = string.Format(format, desc);
            label.ProcessText();

            // UI position
            attrObj.transform.localPosition = new Vector3(0f, - totalHeight, 0f);
            totalHeight += label.height;
        }
    }

    public void UpdatePosition()
    {
        ClickPosition = UICamera.mainCamera.WorldToScreenPoint(transform.position);

        // The width of this size sets how far the panel is pushed sideways when it has to move
        // beside the icon.
        Vector2 offsetSize = _isEquip ? _itemLayerSize : _equipLayerSize;
        float orginal_width = _itemTransform.GetComponent<UI2DSprite>().localSize.x / 2;
        float orginal_heiht = _itemTransform.GetComponent<UI2DSprite>().localSize.y / 2;

        // reset pivot
        transform.parent = _itemTransform;
        transform.localPosition = new Vector3(0, orginal_heiht, 0);

        transform.parent = _uiRoot.transform;
        transform.localScale = Vector3.one;

        Vector3 newOrigLocalPosition = transform.localPosition;
        Vector3 newOrigScreenPosition = UICamera.mainCamera.WorldToScreenPoint(transform.position);

        float x = 0;
        float y = 0;

		// The limits are fractions of the screen size. bottomConner is an upper bound, since Unity
		// screen y grows upward, and it is lower for equipment than for plain items.
		float bottomConner = _isEquip ? Screen.height * 0.54801327f : Screen.height * 0.75f;
		float leftConner = Screen.width * 0.12849163f;
		float rightConner = Screen.width * 0.8705773f;
		float defaultwidth = 1.7777778f;
		float newWidth = (float)Screen.width / (float)Screen.height;
		// Aspect ratios are compared as text with two decimals. 1920 by 1080 gives 1.78 and keeps
		// the first limits, while 1024 by 768 gives 1.33 and switches to the second set.
		if(newWidth.ToString("F2") != defaultwidth.ToString("F2"))
		{
			bottomConner= _isEquip ? Screen.height * 0.54462934f: Screen.height * 0.74583966f;
			leftConner = Screen.width * 0.16028225f;
			rightConner = Screen.width * 0.8447581f;
		}

		// When the anchored panel would sit above the limit, it is placed beside the icon instead.
		// It goes to the left when the icon is past the right limit, otherwise to the right,
		// offset by half the panel width plus half the icon width.
		if(newOrigScreenPosition.y > bottomConner)
		{
			transform.parent = _itemTransform;
			if(newOrigScreenPosition.x > rightConner)
			{
				transform.localPosition = new Vector3(-offsetSize.x / 2f - orginal_width, orginal_heiht , 0);
			}
			else
			{
				transform.localPosition = new Vector3(+ offsetSize.x / 2f + orginal_width, orginal_heiht-5, 0);
			}
			transform.parent = _uiRoot.transform;
			transform.localScale = Vector3.one;
			newOrigLocalPosition = transform.localPosition;
			newOrigScreenPosition = UICamera.mainCamera.WorldToScreenPoint(transform.position);
		}

        // The final clamp keeps x between the side limits and y at most bottomConner; the lower y
        // bound is effectively open. At 1920 by 1080 with a plain item, x is held between about
        // 247 and 1671 and y at most 810.
        x = Mathf.Clamp(newOrigScreenPosition.x, leftConner, rightConner);
        y = Mathf.Clamp(newOrigScreenPosition.y, -99999, bottomConner);

        // ScreenToWorldPoint with z 0 turns the clamped screen point back into a world position on
        // the UI camera.
        transform.position = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(x, y, 0));
    }
}
