/*
 * Drives one racer's panel in the race view for the Hero passed to Init: portrait, name, a
 * three-colour health bar, state icons, rank-change effects and speed effects. The battle side
 * pushes changes through Rank, UpdateHp, UpdateState, SpeedLevelUp, Morph and CatchedByBlack.
 * SpeedLevelUp and TryUseMissileProp read the hero stored by Init, so Init has to run before them.
 * TryUseMissileProp makes the local player use their first missile, morph or magnet prop, aiming
 * missiles at this pad's hero.
 */
using UnityEngine;
using RalbeTia.Models;
using System;

/// <summary>
/// pk2和pvp那个赛道的对象，包含名字血条等信息
/// </summary>
public class UIShowHeroPad : SparkBehaviour
{
    public UI2DSprite m_bgOther;
    public UI2DSprite m_bgMyself;
    public UI2DSprite m_heroImg;
    public UILabel m_heroName;
    public UI2DSprite m_HpGreen;
    public UI2DSprite m_HpRed;
    public UI2DSprite m_HpYellow;
    public GameObject m_StatePet;
    public GameObject m_StateSpeed;
    public GameObject m_StateShield;
    public GameObject m_effectForward;
    public GameObject m_effectBack;
    public GameObject m_beGray;
    public GameObject m_CatchedTag;

    private int oldRank = -1;
    /// <summary>
    /// -1 means no rank has been set yet; the first assignment stores the value without playing any
    /// effect.
    /// </summary>
    private int rank = -1;
    public UnityEngine.Sprite[] m_selectBgSprite;
    private bool _propCanSelect;
    private Hero _attachHero;
    /// <summary>
    /// Starts at -1 before the first SpeedLevelUp and climbs to the last index of
    /// _speedUpEffectPath, where it stops.
    /// </summary>
    private int _speedLevel = -1;
    private string[] _speedUpEffectPath = { "Client/UI720/Effect/speed1", "Client/UI720/Effect/speed2", "Client/UI720/Effect/speed3", "Client/UI720/Effect/speedbest" };
    /// <summary>
    /// Makes the top-speed broadcast fire at most once per pad.
    /// </summary>
    private bool _isShowedBestSpeedMessage;

    /// <summary>
    /// Selectable shows m_selectBgSprite[1] on m_bgOther, and not selectable shows
    /// m_selectBgSprite[0].
    /// </summary>
    public bool PropCanSelect
    {
        get
        {
            return _propCanSelect;
        }
        set
        {
            _propCanSelect = value;
            if (value)
            {
                m_bgOther.sprite2D = m_selectBgSprite[1];
            }
            else
            {
                m_bgOther.sprite2D = m_selectBgSprite[0];
            }
        }
    }

    public Hero AttachHero
    {
        get
        {
            return _attachHero;
        }
    }

    /// <summary>
    /// A smaller number counts as moving ahead: going from 3 to 2 plays the forward effect, 2 to 3
    /// plays the back effect, and an unchanged value plays nothing.
    /// </summary>
    public int Rank
    {
        get
        {
            return rank;
        }
        set
        {
            if (rank == -1) rank = value;
            //超过对方
            else if (rank > value)
            {
                ShowForward();
                rank = value;
            }
                //被超过
            else if (rank < value)
            {
                ShowBack();
                rank = value;
            }
                //还在并行的位置
            else
            {
                rank = value;
            }
        }
    }

    /// <summary>
    /// Binds the pad to one hero. The name label is only filled outside PVE, and the health bar
    /// starts full green.
    /// </summary>
    public void Init(Hero attachHero)
    {
        _attachHero = attachHero;
        var img = SparkSingleton<PreLoadManager>.Instance.GetHeroRunProgIcon(attachHero.CharacterView.name);
        m_heroImg.sprite2D = img;
        if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            m_heroName.GetComponent<UILabel>().color = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(attachHero);
            m_heroName.text = GetHeroName(attachHero, 5, false);
        }

        m_HpGreen.fillAmount = 1f;
        m_HpRed.fillAmount = 0f;
        m_HpYellow.fillAmount = 0f;
        m_StatePet.SetActive(false);
        string petView = attachHero.heroAttr.GetPetView();
        // The pet icon sprite is set here, but m_StatePet stays hidden until UpdateState turns it
        // on.
        if (petView != null)
        {
            m_StatePet.GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(petView);
        }
        m_StateSpeed.SetActive(false);
        m_StateShield.SetActive(false);
        // The local player gets the m_bgMyself background; every other hero gets m_bgOther.
        if (attachHero is Player)
        {
            m_bgMyself.cachedGameObject.SetActive(true);
            m_bgOther.cachedGameObject.SetActive(false);
        }
        else
        {
            m_bgMyself.cachedGameObject.SetActive(false);
            m_bgOther.cachedGameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Returns an empty name for the local Player and AIName for an AI. For other heroes it returns
    /// the PVPHeroInfo name whose id matches, where the last match wins and an empty name results
    /// when nothing matches. Names longer than nameLength are cut, with ".." appended when
    /// isNeedDot: "Thunderbolt" with 5 gives "Thund..", or "Thund" without dots.
    /// </summary>
    public string GetHeroName(Hero hero, int nameLength, bool isNeedDot = true)
    {
        string heroName = string.Empty;
        if (hero is Player) //本机玩家
        {
        }
        else if (hero is AI)
        {
            heroName = (hero as AI).AIName;
        }
        else //别人
        {
            int playerId = SparkSingleton<ClientBattleManager>.Instance.GetPlayerId(hero);
            AccountWaitInfo[] infos = SparkSingleton<ClientBattleManager>.Instance.PVPHeroInfo;

            for (int i = 0; i < infos.Length; ++i)
            {
                if (infos[i].id == playerId)
                {
                    heroName = infos[i].name;
                }
            }
        }
        if (isNeedDot)
        {
            if (heroName.Length <= nameLength)
                return heroName;
            return heroName.Substring(0, nameLength) + "..";
        }
        else
        {
            if (heroName.Length <= nameLength)
                return heroName;
            return heroName.Substring(0, nameLength);
        }
    }

    /// <summary>
    /// Only one bar is filled at a time, chosen by band: up to 0.25 red, up to 0.5 yellow, above
    /// that green; e.g. 0.4 fills yellow to 0.4 and empties the other two.
    /// </summary>
    public void UpdateHp(float progress)
    {
        if (progress <= 0.25f)
        {
            m_HpRed.fillAmount = progress;
            m_HpGreen.fillAmount = 0f;
            m_HpYellow.fillAmount = 0f;
        }
        else if (progress <= 0.5f)
        {
            m_HpRed.fillAmount = 0f;
            m_HpGreen.fillAmount = 0f;
            m_HpYellow.fillAmount = progress;
        }
        else
        {
            m_HpRed.fillAmount = 0f;
            m_HpGreen.fillAmount = progress;
            m_HpYellow.fillAmount = 0f;
        }
    }

    public struct HeroStateData
    {
        public HeroStateType type;
        public bool enable;
    }

    public enum HeroStateType
    {
        pet = 1,
        speed = 2,
        shield = 3,
    }

    public void UpdateState(HeroStateType state, bool enable)
    {
        switch (state)
        {
            case HeroStateType.pet:
                m_StatePet.SetActive(enable);
                break;
            case HeroStateType.speed:
                m_StateSpeed.SetActive(enable);
                break;
            case HeroStateType.shield:
                m_StateShield.SetActive(enable);
                break;
        }
    }

    /// <summary>
    /// Deactivating before activating makes the effect object go through enabling again even if it
    /// was already active.
    /// </summary>
    private void ShowForward()
    {
        m_effectForward.SetActive(false);
        m_effectForward.SetActive(true);
    }

    private void ShowBack()
    {
        m_effectBack.SetActive(false);
        m_effectBack.SetActive(true);
    }

    /// <summary>
    /// Greys m_beGray, shows the caught tag and hides the whole parent object of m_HpGreen.
    /// </summary>
    public void CatchedByBlack()
    {
        m_beGray.BeGray(false);
        m_CatchedTag.SetActive(true);
        m_HpGreen.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing on the local player's own pad, or when the hero is no longer in
    /// ClientBattleManager.Heros.
    /// </summary>
    public void TryUseMissileProp()
    {
        if (_attachHero is Player)
        {
            return;
        }
        if (!SparkSingleton<ClientBattleManager>.Instance.Heros.Contains(_attachHero))
        {
            return ;
        }
        var player = Player.Instance;
        var props = player.CurrentProp;
        propMissileBase propMissile = null;
        propMorph1 propMorph = null;
        propMagnet1 propMagnet = null;
        int propIdx = -1;
        // Takes the first slot holding a missile, morph or magnet prop, so slot order decides
        // which kind is used.
        for (int i = 0; i < props.Length; i++)
        {
            if (props[i] is propMissileBase)
            {
                propMissile = (propMissileBase)props[i];
                propIdx = i;
                break;
            }
            if (props[i] is propMorph1)
            {
                propMorph = (propMorph1)props[i];
                propIdx = i;
                break;
            }
            if (props[i] is propMagnet1)
            {
                propMagnet = (propMagnet1)props[i];
                propIdx = i;
                break;
            }
        }
        if (propMissile != null)
        {
            // Only a missile is aimed at this hero, and using it also closes the guide menu; morph
            // and magnet are used without a target.
            propMissile.MissileTarget = _attachHero;
            player.tryUseProp(propIdx);
            SparkSingleton<UIManager>.Instance.unpopMenu<GuideMenuLogic>();
            return;
        }
        if (propMorph != null)
        {
            player.tryUseProp(propIdx);
            return;
        }
        if (propMagnet != null)
        {
            player.tryUseProp(propIdx);
            return;
        }

        // Reached only when no such prop was found. In black-man state the black-man missile is
        // aimed here and the skill is tried. In every case, an open prop menu then gets a missile
        // request for this hero.
        if (player.IsBlackMan)
        {
            var propMissileInBlackMan = player.GetComponent<propMissile1>();
            if (propMissileInBlackMan!=null)
            {
                propMissileInBlackMan.MissileTarget = _attachHero;
            }
            player.tryDoBlackManSkill3();
        }
        var propMenu = SparkSingleton<UIManager>.Instance.getMenu<PropBattleMenu>();
        if (propMenu != null)
        {
            propMenu.UsePropMissile(_attachHero);
        }
    }

    /// <summary>
    /// Each call advances one step through the four effect paths, replacing whatever sits under the
    /// "speedUpHolder" child; once at the last path, further calls return immediately.
    /// </summary>
    public void SpeedLevelUp()
    {
        if (_speedLevel >= _speedUpEffectPath.Length - 1)
        {
            return;
        }
        _speedLevel++;
        var holder = transform.FindChild("speedUpHolder");
        holder.DestroyAllChildren();
        var effectInstance = UnityEngine.Resources.Load<GameObject>(_speedUpEffectPath[_speedLevel]).Clone();
        effectInstance.setParent(holder,1f);

        // Reaching the last level broadcasts message "1013" with the hero's name and colour.
        if (!_isShowedBestSpeedMessage && _speedLevel >= _speedUpEffectPath.Length - 1)
        {
            _isShowedBestSpeedMessage = true;
            string heroName = SparkSingleton<ClientBattleManager>.Instance.GetHeroName(_attachHero, 10);
            var heroColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(_attachHero);
            BroadcastManager.Instance.PopMessage("1013", heroName, heroColor);
        }
    }

    /// <summary>
    /// 方块变大时让头像也变大
    /// </summary>
    public void Morph(bool added = true, string morphName = "")
    {
        // With added set, shows the child under "change/" named morphName in place of the
        // portrait, changing nothing if no child matches. Otherwise restores the portrait and
        // hides every child of "change".
        if (added)
        {
            var icon = m_heroImg.transform.FindChild("change/" + morphName);
            if (icon != null)
            {
                m_heroImg.enabled = false;
                icon.gameObject.SetActive(true);
            }

        }
        else
        {
            m_heroImg.enabled = true;
            foreach (Transform tran in m_heroImg.transform.FindChild("change"))
            {
                tran.gameObject.SetActive(false);
            }
        }
    }
}
