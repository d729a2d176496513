/*
 * Shows or hides the UI2DSprite on the same object as an upgrade hint for a pet, depending on
 * whether CanUpgrade passes its ordered checks.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class UIShowPetUpgradeIcon : SparkBehaviour {

    UI2DSprite _icon;
    UI2DSprite guideIcon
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

    public void UpdateIcon(PetData pet)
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
    /// Checks in order that the pet exists, is unlocked, is below the user level plus one (user
    /// level 10 lets a level 10 pet through but not 11), is under its configured max level and has
    /// enough resources.
    /// </summary>
    protected virtual bool CanUpgrade(PetData pet)
    {
        if (pet == null) { return false; }

        if (!pet.unlocked) { return false; }

        if (pet.level >= UserData.Instance.level+1)
        {
            return false;
        }

        OnePetUpgradeData upgradeData = PetUpgradeConfigData.Instance.GetOneUpgradeData(pet.configId);

        if(pet.level >= upgradeData.maxLevel)
        {
            return false;
        }
        return upgradeData.IsUpgradeResEnough(pet.level);
    }

}
