/*
 * Battle tip panel with three tips, for items, skills and stamina. Each Show method sets the text,
 * then tweens its label from wherever it is to a fixed position at full scale over tweenTime, and
 * turns on its slider or the item effect. The matching Hide method tweens the label back to the
 * origin at zero scale and turns those parts off again. The skill effect can be toggled on its
 * own, and hiding the skill tip also hides it. When the panel is destroyed, the tip configuration
 * is saved locally.
 */
using RalbeTia.GameConfig;
using UnityEngine;

public class BattleTipMenuLogic : MenuBase
{
    public UILabel itemTip;
    public UILabel skillTip;
    public UILabel StaTip;
    public UISlider skillSlider;
    public UISlider StaSlider;
    public Transform itemEffect;
    public Transform skillEffect;
    UISlider battleSkillSlider;
    UISlider battleStaSlider;

    /// <summary>
    /// Duration in seconds shared by every show and hide tween in this panel.
    /// </summary>
    static float tweenTime = 0.3f;

    public override void onStart()
    {
        // Both sliders start hidden and appear only together with their tip.
        skillSlider.gameObject.SetActive(false);
        StaSlider.gameObject.SetActive(false);
        BattleMenuLogic battleMenu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
    }

    public void ShowItemTip(string text)
    {
        itemTip.text = text;
        TweenPosition.Begin(itemTip.cachedGameObject, tweenTime, new Vector3(100, 137, 0));
        TweenScale.Begin(itemTip.cachedGameObject, tweenTime, Vector3.one);
        itemEffect.gameObject.SetActive(true);
    }

    public void ShowSkillTip(string text)
    {
        skillTip.text = text;
        TweenPosition.Begin(skillTip.cachedGameObject, tweenTime, new Vector3(114, -82, 0));
        TweenScale.Begin(skillTip.cachedGameObject, tweenTime, Vector3.one);
        skillSlider.gameObject.SetActive(true);
    }

    public void ShowStaTip(string text)
    {
        StaTip.text = text;
        TweenPosition.Begin(StaTip.cachedGameObject, tweenTime, new Vector3(63, -120, 0));
        TweenScale.Begin(StaTip.cachedGameObject, tweenTime, Vector3.one);
        StaSlider.gameObject.SetActive(true);
    }

    public void HideStaTip()
    {
        HideTip(StaTip.cachedGameObject);
        StaSlider.gameObject.SetActive(false);
    }

    public void HideItemTip()
    {
        HideTip(itemTip.cachedGameObject);
        HideItemEffect();
    }

    public void HideSkillTip()
    {
        HideTip(skillTip.cachedGameObject);
        skillSlider.gameObject.SetActive(false);
        HideSkillEffect();
    }

    public void HideItemEffect()
    {
        itemEffect.gameObject.SetActive(false);
    }

    public void ShowSkillEffect()
    {
        skillEffect.gameObject.SetActive(true);
    }

    public void HideSkillEffect()
    {
        skillEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Scaling to zero at the origin hides the label without deactivating it, so the next Show call
    /// can tween it straight back out.
    /// </summary>
    void HideTip(GameObject obj)
    {
        TweenPosition.Begin(obj, tweenTime, new Vector3(0, 0, 0));
        TweenScale.Begin(obj, tweenTime, Vector3.zero);
    }

    void OnDestroy()
    {
        BattleTipConfig.Instance.LocalSave();
    }
}
