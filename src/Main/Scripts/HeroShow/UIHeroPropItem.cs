/*
 * Fills one row of a hero's item stats: icon, name, feature text, value, an optional bonus value,
 * and which of two value captions is shown. set must run before ClickToMenu, which reports the
 * stored item id through ToPropMenu. The bonus label is moved into or out of valueGrid, so the
 * grid lays it out beside the value only when there is a bonus.
 */
using UnityEngine;
using Spark;
using System;

public class UIHeroPropItem : SparkBehaviour 
{
    public UISlider sliValue;
    public UILabel lblName;
    public UILabel lblValue;
    public UILabel lblSpec;
    public UILabel addtionValue;
    public UIGrid valueGrid;
    public UI2DSprite imgProp;
    public Transform duraionDes;
    public Transform attackDes;
    public enum AttackDesType
    {
        Duration,
        Attack
    }
    public Action<int> ToPropMenu;
    private int PropId;
    public void set(string icoName,string strName,string featureName, string attackValue, string add,float sliderValue,AttackDesType type,int _propId)
    {
        imgProp.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemIcon(icoName);
        imgProp.width = (int)imgProp.sprite2D.rect.width;
        imgProp.height = (int)imgProp.sprite2D.rect.height;
        // The icon ends at 80 by 80 whatever the sprite's own size.
        imgProp.width = 80;
        imgProp.height = 80;
        lblName.text = strName;
        lblSpec.text = featureName;
        string DamageFoRMat = attackValue;
        lblValue.text = DamageFoRMat;
        {
            // A bonus of "0" or empty counts as none; otherwise "+" is prefixed, so "12" shows as
            // "+12".
            if (add == "0" || add==string.Empty)
            {
                addtionValue.text = string.Empty;
            }
            else
            {
                addtionValue.text = "+" + add;
            }
            
        }
        if (addtionValue.text != string.Empty)
        {
            addtionValue.transform.SetParent(valueGrid.transform);
            valueGrid.AddChild(addtionValue.transform);
        }
        else
        {
            // With no bonus, the label moves to the grid's parent and leaves the grid, so it takes
            // no space in the layout.
            addtionValue.transform.SetParent(valueGrid.transform.parent);
            valueGrid.RemoveChild(addtionValue.transform);
        }
        
        // Re-lays out the grid after its children change.
        valueGrid.repositionNow = true;
        SetAttackValueDes(type);
        PropId = _propId;
    }

    void SetAttackValueDes(AttackDesType type)
    {
        // Any other type value leaves both captions as they were.
        if (type == AttackDesType.Attack)
        {
            duraionDes.gameObject.SetActive(false);
            attackDes.gameObject.SetActive(true);
        }
        if (type == AttackDesType.Duration)
        {
            duraionDes.gameObject.SetActive(true);
            attackDes.gameObject.SetActive(false);
        }
    }

    public void ClickToMenu()
    {
        // Requires ToPropMenu to be assigned.
        ToPropMenu(PropId);
    }
}
