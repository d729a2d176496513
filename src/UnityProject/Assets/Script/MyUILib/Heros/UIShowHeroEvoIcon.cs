/*
 * Turns the UI2DSprite on this GameObject on or off to show whether a hero, given by config id,
 * can raise its star level now. The sprite is looked up on first use and cached in _icon.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class UIShowHeroEvoIcon : SparkBehaviour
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

    public void UpdateIcon(int heroCfg)
    {
        if (CanUpgrade(heroCfg))
        {
            guideIcon.enabled = true;
        }
        else
        {
            guideIcon.enabled = false;
        }
    }

    /// <summary>
    /// Returns false for a missing or locked hero, or one already at cfg.limitStar. Otherwise
    /// returns true when the owned count of the hero's fragment item reaches what GetEvoFragment
    /// asks for at the current star.
    /// </summary>
    bool CanUpgrade(int heroCfg)
    {
        var hero = UserData.Instance.GetHeroDataByCfgId(heroCfg);
        var cfg = HeroConfigData.Instance.GetOneHeroSpecData(heroCfg);
        if (hero == null || !hero.unlocked)
        {
            return false;
        }
        if (hero.star >= cfg.limitStar)
        {
            return false;
        }
        var needEvoFragments = HeroConfigData.Instance.GetEvoFragment(hero.star);
        int evoFragment = HeroConfigData.Instance.GetOneHeroSpecData(heroCfg).fragment;
        var haveHeroFragments = UserData.Instance.GetItemNum(evoFragment);
        if (haveHeroFragments >= needEvoFragments)
        {
            return true;
        }
        return false;
    }
}
