/*
 * Shows one random tip line, picked from the Tips config entries whose level limit is at most
 * level; the label is hidden when no entry qualifies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using URProtoData;
using URProto;
using URGeneralLogic;
using RalbeTia.GameConfig;
public class TipMenuLogic : MenuBase
{
    public Transform textTipCenter;

    /// <summary>
    /// Must be set before onStart runs, because the tips are filtered by it then.
    /// </summary>
    [HideInInspector]
    public int level;


    public override void onStart()
    {
    
        ShowTextTipCenter();
    }

    private void ShowTextTipCenter()
    {
        var showText = GetShowText();
        if (showText != null)
        {
            textTipCenter.GetComponent<UILabel>().text = showText;
        }
        else
        {
            textTipCenter.gameObject.SetActive(false);
        }
    }

    private string GetShowText()
    {
        var allTips = new List<string>();
        var tips = TipsConfig.Instance["Tips"];
        for (int i = 0; i < tips.Count; i++)
        {
            // Each entry is text, then "$", then a minimum level; an entry with limit 3 shows at
            // level 3 or higher, and a missing or non-numeric part after "$" makes int.Parse or
            // the indexer throw.
            var item = tips[i].Split(new string[] { "$" }, StringSplitOptions.None);
            int limitLevel = int.Parse(item[1]);
            if (level >= limitLevel)
            {
                allTips.Add(item[0]);
            }
        }
        if (allTips.Count > 0)
        {
            return allTips.PickRandom();
        }
        else
        {
            return null;
        }
    }
}
