/*
 * Shows or hides the UI2DSprite on this GameObject depending on whether the given hero can gain a
 * level now; the sprite is fetched on first use and cached.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class UIShowHeroUpgradeIcon : SparkBehaviour
{
    private UI2DSprite _icon;
    private UI2DSprite guideIcon
    {
        get
        {
            if (_icon == null)
            {
                _icon = GetComponent<UI2DSprite>();
            }
            return _icon;
        }
    }

    public void UpdateIcon(HeroData hero)
    {
        if (CanUpgrade(hero))
        {
            guideIcon.enabled = true;
        }
        else
        {
            guideIcon.enabled = false;
        }
    }

    /// <summary>
    /// Returns false for a null or locked hero, or when hero.level has reached UserData level + 1
    /// or the config's maxLevel. For example, user level 10 lets a level 10 hero through but stops
    /// one at 11. Otherwise the config decides whether resources suffice.
    /// </summary>
    bool CanUpgrade(HeroData hero)
    {
        if (hero == null)
            return false;
        var cfg2 = HeroUpgradeConfig.Instance.GetOneUpgradeData(hero.configID);
        if (!hero.unlocked)
        {
            return false;
        }
        if (hero.level >= UserData.Instance.level + 1)
        {
            return false;
        }
        if (hero.level >= cfg2.maxLevel)
        {
            return false;
        }
        return cfg2.IsUpgradeResEnough(UserData.Instance, hero.level);
    }
}
