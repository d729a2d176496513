/*
 * On every Player entry, this activates the DifficultyControl object and parents it to the hero.
 * It initialises the control with the current PVE level and the hard-mode-only setting. If the
 * hero has an AdjustAITrig child, that trigger is disabled and reset.
 */
using Spark;
using UnityEngine;

public class TrigGetDifficultyControl : SparkBehaviour
{
    public DifficultyControl m_ControlGo;

    void OnTriggerEnter2D(Collider2D other)
    {
        var hero = other.GetComponent<Player>();
        if (hero == null)
        {
            return;
        }

        m_ControlGo.cachedGameObject.SetActive(true);
        SparkExtensions.setParent(m_ControlGo.cachedGameObject, hero.cachedTransform, 1f);

        m_ControlGo.Init(SparkSingleton<PVELevelConfig>.Instance.level, RalbeTia.GameConfig.UserConfig.Instance.IsOnlyHardMode);

        var trig = hero.cachedTransform.Find("AdjustAITrig");
        if (trig != null)
        {
            trig.GetComponent<TrigToAdjustAIPower>().DisableAndResetAll();
        }

    }
	
}
