/*
 * Holds per-run player settings and the hero and pet values the user had before the run. When
 * destroyed, it writes those earlier values back into UserData.
 */
using UnityEngine;
using RalbeTia.Models;

public class PlayerConfig : SparkSingleton<PlayerConfig>
{
    public int HeroLevel = 1;
    public int PetLevel = 1;
    public int PetStar = 1;
    public PetView petView;

    public bool UseEquip;
    public bool isBlackManMode;
    public bool isBlackMan; 
    public float StartRunDelayTime;
    public float FillEnergyTimeBalckMan;
    public float FillEnergyTimeRunner;
    public int playerExtraStamia;
    public int RunnerSpwanIndex;

    public bool NeedBlackManFinishMenu;

    #region cache
    /// <summary>
    /// These cached values are restored in OnDestroy. If none is ever set, each int restores as 0
    /// and the PetView restores as its zero value.
    /// </summary>
    public int oldHeroLevel { get; set; }

    public PetView oldPetView { get; set; }

    public int oldPetLevel { get; set; }

    public int oldPetStar { get; set; }
    #endregion

    void OnDestroy()
    {
        UserData.Instance.CurrentHero.level = oldHeroLevel;
        // The pet view is stored as the current pet config id, so it must fit in a ushort.
        UserData.Instance.currentPetCfg = (ushort)oldPetView;

        var petData = UserData.Instance.GetPetDataByCfgId((int)oldPetView);
        // Level and star are restored only if the user owns that pet.
        if (petData != null)
        {
            petData.level = oldPetLevel;
            petData.star = oldPetStar;
        }
    }
}
