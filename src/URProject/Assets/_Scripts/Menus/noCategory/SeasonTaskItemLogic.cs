/*
 * A selectable shop entry for either a prop or a buff. Init resets it to the normal layer, hooks
 * clicks and fills the icon, names, descriptions, price and price icon from the config tables; a
 * nonzero propId takes precedence over buffKey. Price, PriceType and ItemId stay public for
 * whoever handles the click. If ItemClicked has a subscriber, the click is forwarded to it;
 * otherwise the item toggles its own layers.
 */
using System;
using System.Linq;
using UnityEngine;

public class SeasonTaskItemLogic : MonoBehaviour
{
    public GameObject LayerNormal;
    public GameObject LayerSelect;
    public UI2DSprite ImgIcon;
    public UI2DSprite PriceIcon;
    /// <summary>
    /// Each label in these arrays gets the same text.
    /// </summary>
    public UILabel[]  TxtNames;
    public UILabel[]  TxtDescs;
    public UILabel TxtCost;

    public Action<SeasonTaskItemLogic> ItemClicked;
    public int Price;
    public int PriceType;
    public int ItemId;

    //被选中状态
    public bool IsSelect
    {
        // Selection is read only from LayerSelect; the setter keeps the two layers opposite.
        get { return LayerSelect.activeSelf; }
        set
        {
            LayerSelect.SetActive(value);
            LayerNormal.SetActive(!value);
        }
    }

    public void Init(int propId, string buffKey)
    {
        LayerNormal.SetActive(true);
        LayerSelect.SetActive(false);
        // Assigning onClick replaces any earlier handler, so calling Init again does not add a
        // second one.
        UIEventListener.Get(gameObject).onClick = OnItemClicked;
        if (propId != 0)
        {
            SetPropIcon(propId);
        }
        else
        {
            SetBuffIcon(buffKey);
        }
    }
    
    private void SetPropIcon(int propId)
    {
        var onePropSpecData = PropConfigData.Instance.GetOnePropSpecData(propId);
        var icon = onePropSpecData.ani;
        var sprite = SparkSingleton<PreLoadManager>.Instance.GetItemIcon(icon);
        ImgIcon.sprite2D = sprite;
        // The icon is centered vertically while its x position is kept.
        ImgIcon.transform.localPosition = new Vector3(ImgIcon.transform.localPosition.x,0,0);
        
        foreach (var txt in TxtNames)
        {
            txt.text = onePropSpecData.name;
        }
        foreach (var txt in TxtDescs)
        {
            txt.text = onePropSpecData.description;
        }
        
        // This finds the item-config entry whose detail equals propId and that also has a
        // prop-config entry. kv.Key is null when nothing matches.
        var kv = RalbeTia.GameConfig.ItemConfig.Instance.FirstOrDefault((item) 
        => item.Value.detail == propId && RalbeTia.GameConfig.ItemPropConfig.Instance.ContainsKey(item.Key));
        RalbeTia.GameConfig.OneProp onePropConfig = RalbeTia.GameConfig.ItemPropConfig.Instance[kv.Key];
        //设置价格显示
        TxtCost.text = onePropConfig.priceValue.ToString();
        Price = onePropConfig.priceValue;
        // Prop prices always use price type 0.
        PriceType = 0; //0钻石，1金币
        //设置价格Icon
        PriceIcon.sprite2D =RalbeTia.GameConfig.ItemConfig.Instance.GetItemIcon(10000);
        // ItemId comes from the matched item-config key, not from propId.
        ItemId = int.Parse(kv.Key);
    }
    
    private void SetBuffIcon(string buffKey)
    {
        var oneBuffConfig =  RalbeTia.GameConfig.ItemBuffConfig.Instance[buffKey];
        var buffId = oneBuffConfig.buffId;
        // First throws InvalidOperationException when no buff property has this buffId as its key.
        var buffProperty = RalbeTia.GameConfig.BuffPropertyConfig.Instance.First(kv => kv.Key == buffId.ToString());
        //设置Buff图标
        var url = buffProperty.Value.id.ToString();
        var spBuff =  RalbeTia.GameConfig.ItemConfig.Instance.GetBuffIcon(url);
        
        ImgIcon.sprite2D = spBuff;
        foreach (var txt in TxtNames)
        {
            txt.text =  RalbeTia.GameConfig.ItemConfig.Instance[buffProperty.Value.id.ToString()].name;
        }
        foreach (var txt in TxtDescs)
        {
            // The description text is a format string, with val filled in.
            txt.text = string.Format(buffProperty.Value.desc, buffProperty.Value.val);
        }
        
        // The price comes from the first buff entry with the same buffId, which may be a different
        // entry from oneBuffConfig. The price type comes from oneBuffConfig.
        RalbeTia.GameConfig.OneBuff onebuff = RalbeTia.GameConfig.ItemBuffConfig.Instance.Values.First(val => val.buffId == buffId);
        //设置价格显示
        TxtCost.text = onebuff.priceValue.ToString();
        Price = onebuff.priceValue;
        PriceType = oneBuffConfig.priceType; //0钻石，1金币
        //设置价格Icon
        if (PriceType == 0){PriceIcon.sprite2D =RalbeTia.GameConfig.ItemConfig.Instance.GetItemIcon(10000);}
        else
        {
            PriceIcon.sprite2D =RalbeTia.GameConfig.ItemConfig.Instance.GetItemIcon(10001);
            // The non-zero price icon is also rotated 45 degrees about the z axis.
            PriceIcon.transform.localRotation = Quaternion.AngleAxis(45f, Vector3.forward);
        }
        
        // buffKey must be numeric, or int.Parse throws FormatException.
        ItemId = int.Parse(buffKey);
    }
    
    //点击后显示单机效果
    private void OnItemClicked(GameObject go)
    {
        if (ItemClicked != null){ItemClicked(this);}
        else
        {
            // With no subscriber, the item flips its own selected and normal layers on each click.
            bool select = LayerSelect.activeSelf;
            LayerSelect.SetActive(!select);
            LayerNormal.SetActive(select);
        }
    }
}
