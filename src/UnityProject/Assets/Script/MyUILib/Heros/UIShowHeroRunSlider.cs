/*
 * Moves a progress slider for one hero along the track every frame. Outside PVE it broadcasts two
 * one-time messages as a hero passes set fractions of the distance. Init picks which thumb shows:
 * the local player, an IsBlackMan hero, or any other hero. It also stores the start position and
 * total distance that progress is measured against.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// pk2那个赛道的对象
/// </summary>
public class UIShowHeroRunSlider : SparkBehaviour {

    public UISlider m_slider;
    public GameObject m_ThumbMyself;
    public GameObject m_ThumbOthers;
    public GameObject m_ThumbBlackman;
    
    /// <summary>
    /// Default that stays in place until Init overwrites it; progress is divided by this value.
    /// </summary>
    private float _totalDistance = 1000;
    private float _startPos;
    private Hero _attachHero;

    /// <summary>
    /// Static, so every slider shares these flags: once any hero triggers a message, no slider
    /// sends it again, and nothing in this class resets them.
    /// </summary>
    public static Dictionary<int, bool> IsPopMessage = new Dictionary<int, bool>()
    {
        {1006,false},
        {1007,false},
    };

    public Hero AttachHero
    {
        get
        {
            return _attachHero;
        }
    }

    public void Init(Hero attachHero, float startPos,float totalDis)
    {
        _attachHero = attachHero;
        _startPos = startPos;
        _totalDistance = totalDis;
        if (attachHero is Player)
        {
            m_ThumbMyself.SetActive(true);
            m_ThumbOthers.SetActive(false);
            m_ThumbBlackman.SetActive(false);
        }
        else if (attachHero.IsBlackMan)
        {
            m_ThumbMyself.SetActive(false);
            m_ThumbOthers.SetActive(false);
            m_ThumbBlackman.SetActive(true);
        }
        else
        {
            m_ThumbMyself.SetActive(false);
            m_ThumbOthers.SetActive(true);
            m_ThumbBlackman.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (_attachHero != null)
        {
            // Progress is the hero's x offset from the start divided by the total distance: start
            // 0, total 1000 and x 700 give 0.7.
            var value = (_attachHero.cachedTransform.position.x - _startPos) / _totalDistance;
            m_slider.value = value;
            if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
            {
                // Message 1006 fires at 0.7 unless selectedPVPType is 6; message 1007 fires at
                // 0.85 for any type.
                if (!IsPopMessage[1006] && PVPPrepareMenu.selectedPVPType!=6 && value >= 0.7f)
                {
                    IsPopMessage[1006] = true;
                    string heroName = SparkSingleton<ClientBattleManager>.Instance.GetHeroName(_attachHero, 10);
                    var heroColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(_attachHero);
                    BroadcastManager.Instance.PopMessage("1006", heroName, heroColor);
                }
                if (!IsPopMessage[1007] && value >= 0.85f)
                {
                    IsPopMessage[1007] = true;
                    string heroName = SparkSingleton<ClientBattleManager>.Instance.GetHeroName(_attachHero, 10);
                    var heroColor = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(_attachHero);
                    BroadcastManager.Instance.PopMessage("1007", heroName, heroColor);
                }
            }
        }
    }

}
