/*
 * Shows a confirmation menu for buying one store entry, picked by index from RftStoreConfig, and
 * lets the player scale the purchase by a whole multiplier. Init reads the entry once and lays out
 * the view by its series. Series 0 and 1 show a single fixed offer. Any other series adds the
 * count label and the plus and minus buttons. OnClick changes _ratio within its bounds, and
 * UpdateCountInfo redraws the count and price from it. Confirming hands _ratio to
 * BtnConfirmClicked, which does the purchase and closes the menu.
 */
using System;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class ConversionMenuBuyHeroLogic : URMenuBase
{

    private int _itemId;
    private int _quantity;
    /// <summary>
    /// Number of store bundles being bought. It starts at 1, the lowest value the minus button
    /// allows, and multiplies both the quantity and the cost shown in the labels.
    /// </summary>
    private int _ratio = 1;
    private int _price;
    /// <summary>
    /// Store entry chosen in Init. CanAdd and UpdateCountInfo read quantity, costValue and costType
    /// from it, so Init must run before any plus or minus click.
    /// </summary>
    private RftStoreConfig.OneItemConfig _oneStoreItemConfig;

    public UI2DSprite ImgHeroIcon;
    public UILabel TxtCount;
    public UILabel TxtHero;
    public UILabel TxtProp;
    public BoxCollider BtnConfirm;
    public BoxCollider BtnMinus;
    public BoxCollider BtnPlus;

    public Action<int> BtnConfirmClicked;

    public void Init(int index)
    {
        _oneStoreItemConfig = RftStoreConfig.Instance[index];
        this._itemId = _oneStoreItemConfig.goods;
        this._quantity = _oneStoreItemConfig.quantity;
        this._price = _oneStoreItemConfig.costValue;
        OneItem item = ItemConfig.Instance.GetItemData(this._itemId);

        // Series 0 and 1 hide the count and the plus and minus buttons, so the purchase stays at
        // one bundle. They differ only in how the icon is built.
        if (_oneStoreItemConfig.series == 0)
        {
            TxtHero.gameObject.SetActive(true);
            TxtProp.gameObject.SetActive(false);
            BtnMinus.gameObject.SetActive(false);
            BtnPlus.gameObject.SetActive(false);
            TxtCount.gameObject.SetActive(false);

            int star = HeroConfigData.Instance.GetOneHeroSpecData(item.detail).star;
            string heroName = HeroConfigData.Instance.GetHeroViewName(item.detail, star);
            GameObject ip = ItemConfig.Instance.GetItemIconPrefab(this._itemId.ToString());
            ip.setParent(ImgHeroIcon.transform);

        }
        else if (_oneStoreItemConfig.series == 1)
        {
            TxtHero.gameObject.SetActive(true);
            TxtProp.gameObject.SetActive(false);
            BtnMinus.gameObject.SetActive(false);
            BtnPlus.gameObject.SetActive(false);
            TxtCount.gameObject.SetActive(false);

            bool outSourceSpName = false;

            ImgHeroIcon.sprite2D = ItemConfig.Instance.GetItemSprite(this._itemId.ToString(),ref outSourceSpName);
            ImgHeroIcon.transform.parent.GetComponent<UI2DSprite>().sprite2D = 
                ItemConfig.Instance.GetItemBoard(this._itemId);
        }
        else
        {
            TxtHero.gameObject.SetActive(false);
            TxtProp.gameObject.SetActive(true);
            BtnMinus.gameObject.SetActive(true);
            BtnPlus.gameObject.SetActive(true);

            // Item types 26 and 27 get a spawned icon prefab under ImgHeroIcon and an empty board.
            // Other items get a sprite plus a board on the parent sprite.
            if (item.type == 26 || item.type == 27)
            {
                ImgHeroIcon.transform.parent.GetComponent<UI2DSprite>().sprite2D = null;
                GameObject ip = ItemConfig.Instance.GetItemIconPrefab(this._itemId.ToString());
                ip.setParent(ImgHeroIcon.transform);
            }
            else
            {
                bool outSourceSpName = false;

                ImgHeroIcon.sprite2D = ItemConfig.Instance.GetItemSprite(this._itemId.ToString(),ref outSourceSpName);
                ImgHeroIcon.transform.parent.GetComponent<UI2DSprite>().sprite2D =
                 ItemConfig.Instance.GetItemBoard(this._itemId);
            }

        }
        TxtProp.text = TxtHero.text = string.Format("是否确定购买{0}?",
                      ItemConfig.Instance.SetNameColor(item.name, this._itemId));

        TxtCount.text = (this._oneStoreItemConfig.quantity).ToString();


        int _costType = _oneStoreItemConfig.costType;
        // Cost type 0 puts the gold icon on the confirm button and type 1 the diamond icon. Type 2
        // hides the button, so nothing can be confirmed. Other types keep whatever icon the prefab
        // holds.
        switch (_costType)
        {

            case 0:
                BtnConfirm.transform.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = PreLoadManager.Instance.GetItemIcon("gold");
                break;
            case 1:
                BtnConfirm.transform.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = PreLoadManager.Instance.GetItemIcon("diamond");
                break;
            case 2:
                BtnConfirm.gameObject.SetActive(false);
                break;
            case 3:
            case 4:
                break;
            default:
                break;
        }

        BtnConfirm.transform.FindChild("txt").GetComponent<UILabel>().text = _oneStoreItemConfig.costValue.ToString();

    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        switch (btn.name)
        {
            case "btnCancel":
                unpopMe();
                break;
            case "btnConfirm":
                OnBtnConfirmClicked();
                break;
            case "btnMinus":
                if (this._ratio > 1)
                {
                    _ratio--;
                    UpdateCountInfo();
                }

                break;
            case "btnPlus":
                if (CanAdd())
                {
                    _ratio++;
                    UpdateCountInfo();
                }
                break;
            default:
                break;
        }
    }

    private bool CanAdd()
    {
        bool canAdd = false;
        // Checks the cost of the next step, not the current one. With costValue 50 and _ratio 2,
        // plus is allowed only if the balance is at least 150.
        int cost = (this._ratio + 1) * this._oneStoreItemConfig.costValue;
        // 消费类型，0：金币；1：钻石
        string msg = "金币不足，无法继续添加";
        switch (this._oneStoreItemConfig.costType)
        {
            case 0:
                canAdd = UserData.Instance.gold >= cost;
                break;
            case 1:
                canAdd = UserData.Instance.diamond >= cost;
                msg = "钻石不足，无法继续添加";
                break;            
            // Cost types other than 0 and 1 leave canAdd false, so the ratio stays where it is and
            // the gold message is shown.
            case 2:
            case 3:
            case 4:
                break;
            default:
                break;
        }
        if (canAdd == false)
        {
            SparkSingleton<UIManager>.Instance.PopFloatingBar(msg);
        }

        return canAdd;
    }

    private void UpdateCountInfo()
    {
        // Example: quantity 5 and costValue 20 at _ratio 3 show a count of 15 and a price of 60.
        this.TxtCount.text = (this._oneStoreItemConfig.quantity * this._ratio).ToString();
        this.BtnConfirm.transform.FindChild("txt").GetComponent<UILabel>().text = (this._oneStoreItemConfig.costValue * this._ratio).ToString();
    }

    private void OnBtnConfirmClicked()
    {
        // The subscriber receives only the multiplier, not the store index, and this menu stays
        // open afterwards.
        if (this.BtnConfirmClicked != null)
            this.BtnConfirmClicked(this._ratio);
    }
}
