using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

/// <summary>
/// Shows or hides a guide icon on this object, based on whether the given pet can be evolved now
/// with the player's fragments.
/// </summary>
public class UIShowPetEvoIcon : SparkBehaviour {

    UI2DSprite _icon;

    /// <summary>
    /// Fetches the sprite on the same GameObject the first time it is needed and caches it after
    /// that.
    /// </summary>
    UI2DSprite guideIcon
    {
        get {
            if (_icon == null)
            {
                _icon = GetComponent<UI2DSprite>();
            }
            return _icon;
        }
    }

    public void UpdateIcon(int pet)
    {
        if (CanUpgrade(pet))
        {
            guideIcon.enabled = true;
        }
        else
        {
            guideIcon.enabled = false;
        }
    }

    /// <summary>
    /// Returns false when the pet is missing, still locked, or already at or above its config
    /// limitStar. Otherwise it compares the owned count of the pet's fragment item to the cost for
    /// the current star. For example, a cost of 20 with 25 owned returns true.
    /// </summary>
    bool CanUpgrade(int petCfg)
    {
        PetData petData = UserData.Instance.GetPetDataByCfgId(petCfg);
        OnePetSpecData petCfgData = PetConfigData.Instance.GetOnePetSpecData(petCfg);
        if (petData == null || !petData.unlocked)
        {
            return false;
        }
        if (petData.star >= petCfgData.limitStar)
        {
            return false;
        }
       
        //判断道具是否足够
        int cost = HeroConfigData.Instance.GetEvoFragment(petData.star);
        int idfragment = petCfgData.fragment;
        int fragment = UserData.Instance.GetItemNum(idfragment);//个数

        if (fragment >= cost)
        {
            return true;
        }
        return false;
    }
}
