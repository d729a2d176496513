using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 英雄界面--皮肤列表 (as the pet menu's skin list): one entry, the hero's own look.
/// </summary>
public partial class HeroMenuLogic
{
    private void InitHeroSkin()
    {
        int skinCount = 1;
        this.SkinListAutoScaling(skinCount);
        List<Transform> skinList = skinGrid.GetChildList();
        for (int i = 0; i < skinCount; i++)
        {
            UI2DSprite skinSprite = skinList[i].FindChild("skinIcon").GetComponent<UI2DSprite>();
            skinSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetHeroSkinIcon(tempSkinName(_currentHeroCfg));
        }
    }
}
