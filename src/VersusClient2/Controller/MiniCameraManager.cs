/*
 * Drives one picture-in-picture camera that follows a hero or an object during battle. Requests
 * carry a priority, and a new one takes over only when no camera is active or its priority is
 * strictly higher. Each takeover reparents the camera prefab, tells BattleMenu to fade in, and
 * schedules CamFadeOut and DisableCam with Invoke. The manager also shows the watched hero's name
 * and its latest hurt value, matched through two cached heroes. In PVP the battle info panel is
 * shrunk to zero while the camera shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniCameraManager : SparkSingleton<MiniCameraManager>
{
    //类型枚举。
    public enum CamDispType
    {
        FadeIn = 0,
        FadeOut
    }

    public GameObject HeroNameHolder;
    public UI2DSprite HeroIcon;
    public UILabel HeroName;

    public BattleMenuLogic BattleMenu;

    //switcheffect
    public GameObject m_SwitchHeroEffect;
    public UILabel HurtedName;
    public UILabel HurtedValue;

    GameObject camgo;


    //add for color name.
    Hero heroRequsetCache;
    Hero heroValueChangeCache;
    string heroHitValue;


    /// <summary>
    /// Clones the SmallCamera prefab on first access, and again after the clone is destroyed,
    /// because Unity's null check is then true.
    /// </summary>
    GameObject miniCamGameObject
    {
        get
        {
            if (camgo == null)
            {
                camgo = SparkExtensions.Clone(Resources.Load<GameObject>("Client/Character/Camera/SmallCamera"));
            }
            return camgo;
        }
    }

    #region 处理有优先级的情况,比如说在一个简单的战斗环境里面。
    /// <summary>
    /// isCamActivated blocks requests of lower or equal priority until DisableCam clears it;
    /// currentPriority belongs to the request holding the camera.
    /// </summary>
    bool isCamActivated = false;
    int currentPriority;

    /// <summary>
    /// In seconds. The camera fades after displayTime plus any extra time, and DisableCam fires
    /// after coldDownTime. With no extra time, it fades at 3 and accepts new requests at 5.
    /// </summary>
    float displayTime = 3;
    float coldDownTime = 5;

    #endregion
    void Start()
    {
        // Both modes start with the camera and the name holder hidden.
        miniCamGameObject.SetActive(false);

        if(!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            HeroNameHolder.SetActive(false);
        }
        else
        {
            HeroNameHolder.SetActive(false);
        }
    }

    internal void requsetExceptHero(Hero hero)
    {
        // Shows the rank-2 hero when the given hero ranks first, otherwise the rank-1 hero, at
        // priority 0.
        int rank = SparkSingleton<ClientBattleManager>.Instance.GetHeroRank(hero);

        Hero requesthero;
        if (rank == 1)
        {
            requesthero = SparkSingleton<ClientBattleManager>.Instance.GetSpecRankHero(2);
        }
        else
        {
            requesthero = SparkSingleton<ClientBattleManager>.Instance.GetSpecRankHero(1);
        }

        request(requesthero , 0);
    }

    internal void requsetExceptEnemys(List<Hero> enemys)
    {
        // Shows the hero at the rank ClientBattleManager picks for the enemy list, at priority 0.
        int rank = SparkSingleton<ClientBattleManager>.Instance.GetFirstEnemyRank(enemys);
        
        Hero requesthero = SparkSingleton<ClientBattleManager>.Instance.GetSpecRankHero(rank);

        request(requesthero, 0);
    }

    internal void AllwaysRequest(Hero hero)
    {
        if (hero is Player)
            return;

        if (!isCamActivated)
        {
            isCamActivated = true;

            Transform cameraHolder = hero.cachedTransform.FindChild("CameraHolder");

            miniCamGameObject.SetActive(true);
            miniCamGameObject.setParent(cameraHolder, 1);

            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            {
                BattleMenu.battleInfoPlane.transform.localScale = Vector3.zero;
            }

            // 255 outranks every other request and no fade is scheduled, so the camera stays until
            // CancelRequest runs.
            currentPriority = 255;
            this.CancelInvoke("CamFadeOut");
            this.CancelInvoke("DisableCam");
            BattleMenu.SmallCameraActived(CamDispType.FadeIn);
        }
    }

    internal void CancelRequest()
    {
        // Releases the lock at once and fades out now instead of waiting for a scheduled invoke.
        isCamActivated = false;
        CamFadeOut();
    }

    internal void SwitchRequestHero(Hero newTarget)
    {
        //切换完毕以特效形式，闪现一下.
        m_SwitchHeroEffect.SetActive(false);
        // Turning the effect off and back on restarts it, even if it was already active.
        m_SwitchHeroEffect.SetActive(true);

        Transform cameraHolder = newTarget.cachedTransform.FindChild("CameraHolder");
        miniCamGameObject.setParent(cameraHolder, 1);
    }

    internal void requestOnGo(GameObject parentGo, int priority, float duration)
    {
        // Unlike setCamFollow, the fade comes after duration seconds and the lock is released two
        // seconds after that.
        if (!isCamActivated || priority > currentPriority)
        {
            isCamActivated = true;

            miniCamGameObject.SetActive(true);
            miniCamGameObject.setParent(parentGo.transform, 1);

            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            {
                BattleMenu.battleInfoPlane.transform.localScale = Vector3.zero;
            }

            currentPriority = priority;
            BattleMenu.SmallCameraActived(CamDispType.FadeIn);

            this.CancelInvoke("CamFadeOut");
            this.CancelInvoke("DisableCam");
            this.Invoke("CamFadeOut", duration);
            this.Invoke("DisableCam", duration + 2);
        }
    }

    internal void request(Hero hero, int priority = 0)
    {
        if (hero is Player)
            return;
        

        Transform cameraHolder = hero.cachedTransform.FindChild("CameraHolder");

        // Caching the hero lets ShowHeroColorName show hurt values only for the hero on camera;
        // the name refreshes even if the request loses.
        heroRequsetCache = hero;

		ShowHeroColorName(hero);
        if (!isCamActivated)
        {
            setCamFollow(cameraHolder, priority);
        }
        else if (priority > currentPriority)
        {
            setCamFollow(cameraHolder, priority);
        }
    }

    internal void request(Transform tag, int priority ,float newTime)
    {
        // Following a plain transform clears the hero cache, so hurt values for any non-null hero
        // stop matching.
        heroRequsetCache = null;
        if (!isCamActivated)
        {
            setCamFollow(tag, priority , newTime);
        }
        else if (priority > currentPriority)
        {
            setCamFollow(tag, priority,  newTime);
        }
    }

    void setCamFollow(Transform cameraHolder, int priority , float newTime = 0)
    {
        isCamActivated = true;

        miniCamGameObject.SetActive(true);
        miniCamGameObject.setParent(cameraHolder, 1);

        currentPriority = priority;

        if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            BattleMenu.battleInfoPlane.transform.localScale = Vector3.zero;
        }
        BattleMenu.SmallCameraActived(CamDispType.FadeIn);
        // Cancelling first keeps only the newest timers. E.g. newTime 2 fades at 5 seconds, the
        // same moment DisableCam unlocks the camera.
        this.CancelInvoke("CamFadeOut");
        this.CancelInvoke("DisableCam");
        this.Invoke("CamFadeOut", displayTime + newTime);

        this.Invoke("DisableCam", coldDownTime);
    }

    public void ShowHurtValue(Hero hero, string vaule)
    {
        heroValueChangeCache = hero;
        heroHitValue = vaule;
        ShowHeroColorName(hero);
    }

    private void ShowHeroColorName(Hero hero)
    {
        if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            // The hurt value appears only when the hurt hero is the one the camera was last asked
            // to follow; HoldHurtedValue hides it again.
            if (heroValueChangeCache == heroRequsetCache)
            {
                HurtedValue.gameObject.SetActive(true);
                HurtedValue.text = heroHitValue;
            }
        }
        else
        {
            HurtedName.text = GetHeroName(hero);
            HurtedName.color = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(hero);
            if (heroValueChangeCache == heroRequsetCache)
            {
                HurtedValue.gameObject.SetActive(true);
                HurtedValue.text = heroHitValue;
            }
        }
    }

    private string GetHeroName(Hero hero)
    {
        if (hero != null)
        {
            string hname = string.Empty;
            // Players get an empty name and AI heroes their AIName. Other heroes get the
            // PVPHeroInfo name whose account id equals their player id, and the name stays empty
            // with no match.
            if (hero is Player)
            {
            }
            else if (hero is AI)
            {
                hname = (hero as AI).AIName;
            }
            else
            {
                int pid = SparkSingleton<ClientBattleManager>.Instance.GetPlayerId(hero);
                AccountWaitInfo[] pvpHeroInfo = SparkSingleton<ClientBattleManager>.Instance.PVPHeroInfo;
                for (int i = 0; i < pvpHeroInfo.Length; i++)
                {
                    if ((long)pvpHeroInfo[i].id == pid)
                    {
                        hname = pvpHeroInfo[i].name;
                    }
                }
            }
            // Names over seven characters are cut to seven plus two dots, e.g. "Stormbringer"
            // becomes "Stormbr..".
            if (hname.Length <= 7)
            {
                return hname;
            }
            return (hname.Substring(0, 7) + "..");
        }
        return string.Empty;
    }

    void CamFadeOut()
    {
        if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            BattleMenu.battleInfoPlane.transform.localScale = Vector3.one;
        }
        BattleMenu.SmallCameraActived(CamDispType.FadeOut);
    }

    void DisableCam()
    {
        // Only releases the priority lock; the camera object itself stays active.
        isCamActivated = false;
    }

    public void HoldHurtedValue()
    {
        HurtedValue.text = string.Empty;
        HurtedValue.gameObject.SetActive(false);
    }

    void SetHeroInfo(Hero hero)
    {
        // Fills the icon and display name from hero config data in PVP only; the icon keeps its
        // old sprite when none is found.
        if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            return;
        }
        int heroId = hero.heroAttr.HeroConfigId;

        string icon = HeroConfigData.Instance.GetOneHeroSpecData(heroId).ani;

        Sprite sprite = SparkSingleton<PreLoadManager>.Instance.GetHeroRunProgIcon(icon);

        if (sprite != null)
        {
            HeroIcon.sprite2D = sprite;
        }

        string heroName = HeroConfigData.Instance.GetOneHeroSpecData(heroId).name;

        HeroName.text = heroName;
    }
}
