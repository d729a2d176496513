/*
 * Shows one small icon per distinct buff type announced by OnBuffEffectInit events. Icons in the
 * array are filled in order, and the handler ignores types already shown as well as events that
 * arrive after every icon is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIShowBuffEffectIcon : SparkBehaviour {


    public UI2DSprite[] icons;

    private List<int> showedType = new List<int>();
    private int currentIconIndex = 0;

    void Start()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].cachedGameObject.SetActive(false);
        }

        SparkNotification.Instance.AddListener(this, EvtType.OnBuffEffectInit);
    }

    public void OnBuffEffectInit(SparkEvent e)
    {
        // A type is recorded only once an icon has been given to it. Types other than 0, 2, 4 and
        // 6 still take an icon but get a null sprite.
        int type = (int)e.arg;

        if (showedType.Contains(type))
        {
            return;
        }

        var iconSprite = GetFreeIcon();
        if (iconSprite == null)
        {
            return;
        }

        showedType.Add(type);
        iconSprite.cachedGameObject.SetActive(true);
        iconSprite.sprite2D = GetBuffImg(type);
    }

    Sprite GetBuffImg(int type)
    {
        switch (type)
        {
            case 0:
                return SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("attackUp"); 
            case 2:
                return SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("defenseUp");
            case 4:
                return SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("speedUp");
            case 6:
                return SparkSingleton<PreLoadManager>.Instance.GetBuffEffect("energyUp");
            default:
                return null;
        }
    }

    UI2DSprite GetFreeIcon()
    {
        // Icons are never handed back, so at most icons.Length types can appear.
        if (currentIconIndex >= icons.Length)
        {
            return null;
        }

        var result = icons[currentIconIndex];
        currentIconIndex++;
        return result;
    }
}
