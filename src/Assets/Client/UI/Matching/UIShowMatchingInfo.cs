/*
 * Fills one player's slot on the matching screen with a name, a face icon, and hero and pet skin
 * icons. startSet fills the slot from the local user's own data, and SetInfo fills it from an
 * AccountWaitInfo record. Each of these methods looks up its child widgets by path on every call
 * instead of caching them once. For AI entries, SetInfo also starts a coroutine that raises a fake
 * download percentage in the slider label until it reaches 100%. SetIndex fills in the slot's
 * number on its own.
 */
using UnityEngine;
using System.Collections;

public class UIShowMatchingInfo : SparkBehaviour
{
    UI2DSprite heroIcon;
    UI2DSprite petIcon;
    UI2DSprite userIcon;
    UILabel userName;
    UILabel userIndex;
    UI2DSprite userDownLoadPercent;
    UILabel userSliderLabel;
    UI2DSprite heroSkinIcon;
    UI2DSprite petSkinIcon;
    /// <summary>
    /// Shows the local user: the name comes from UserData, the face from UserConfig, and the skins
    /// from the user's current hero and pet config ids.
    /// </summary>
    public void startSet()
    {
        userName = cachedGameObject.FindChild("userName").GetComponent<UILabel>();
        userName.text = RalbeTia.Models.UserData.Instance.name;
        userIcon = cachedGameObject.FindChild("userIcon").GetComponent<UI2DSprite>();

        userIcon.sprite2D = RalbeTia.GameConfig.UserConfig.Instance.GetUserImg();
        heroSkinIcon = cachedGameObject.FindChild("heroSkin/heroSkinIcon").GetComponent<UI2DSprite>();
        petSkinIcon = cachedGameObject.FindChild("petSkin/petSkinIcon").GetComponent<UI2DSprite>();
        userSliderLabel = cachedGameObject.FindChild("userSliderLabel").GetComponent<UILabel>();

        heroSkinIcon.sprite2D = setHeroSkin(RalbeTia.Models.UserData.Instance.currentHeroCfg);
        petSkinIcon.sprite2D = setPetSkin(RalbeTia.Models.UserData.Instance.currentPetCfg);
    }

    /// <summary>
    /// The caller passes a record with name, id, heroCfg, petCfg and isAI; the widgets are found
    /// again here, so this does not need startSet to run first.
    /// </summary>
    public void SetInfo(AccountWaitInfo AplyerInfo)
    {
        heroSkinIcon = cachedGameObject.FindChild("heroSkin/heroSkinIcon").GetComponent<UI2DSprite>();
        petSkinIcon = cachedGameObject.FindChild("petSkin/petSkinIcon").GetComponent<UI2DSprite>();
        heroSkinIcon.sprite2D = setHeroSkin(AplyerInfo.heroCfg);
        petSkinIcon.sprite2D = setPetSkin(AplyerInfo.petCfg);
        userName = cachedGameObject.FindChild("userName").GetComponent<UILabel>();
        userName.text = AplyerInfo.name;
        userIcon = cachedGameObject.FindChild("userIcon").GetComponent<UI2DSprite>();
        // Random.Range with int bounds excludes the upper bound, so players other than the local
        // one get face icon "1" to "8" by name.
        if (AplyerInfo.id == RalbeTia.Models.UserData.Instance.id)    //自己用皇帝
            userIcon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon("0");
        else
            //随机图片
            userIcon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(Random.Range(1, 9).ToString());
        userSliderLabel = cachedGameObject.FindChild("userSliderLabel").GetComponent<UILabel>();
        if (AplyerInfo.isAI)
        {
            StartCoroutine("AIDownloadPercent");
        }
    }

    /// <summary>
    /// After a 2 second wait, each frame adds 0.25 to 0.40 times deltaTime, so the count climbs
    /// from 0 to 100% in about 2.5 to 4 seconds.
    /// </summary>
    IEnumerator AIDownloadPercent()
    {
        yield return new WaitForSeconds(2);
        float percent = 0;
        while (percent < 1)
        {
            percent += Random.Range(0.25f, 0.40f) * Time.deltaTime;
            // The value is clamped so the last frame shows exactly 100% and the loop ends.
            percent = percent > 1 ? 1 : percent;
            DownloadPercent(percent);
            yield return null;
        }
    }

    /// <summary>
    /// Truncates instead of rounding: 0.437 gives "43%".
    /// </summary>
    public void DownloadPercent(float DLVal)
    {
        userSliderLabel.text = (int)(DLVal * 100) + "%";
    }

    public void SetIndex(int index)
    {
        userIndex = cachedGameObject.FindChild("userIndex").GetComponent<UILabel>();
        userIndex.text = index.ToString();
    }

    /// <summary>
    /// Maps a hero config id to a view name and then to a preloaded skin sprite.
    /// </summary>
    Sprite setHeroSkin(int heroCfg)
    {
        string heroSkinName = HeroConfigData.Instance.GetHeroViewName(heroCfg, 1);
        return SparkSingleton<PreLoadManager>.Instance.GetHeroSkinIcon(heroSkinName);
    }
    Sprite setPetSkin(int petCfg)
    {
        string petSkinName = PetConfigData.Instance.GetPetSkinName(petCfg);
        return SparkSingleton<PreLoadManager>.Instance.GetPetSkinIcon(petSkinName);
    }
}
