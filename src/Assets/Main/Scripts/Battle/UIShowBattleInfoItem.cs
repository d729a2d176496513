/*
 * Shows one battle notice row: a hero icon, a name coloured by the battle manager for that hero,
 * and an effect icon. After five seconds it fades out while rising 55 units over one second. It
 * then destroys itself and invokes the callback given to ShowItem. HideItem can also be started
 * directly to end the row early.
 */
using UnityEngine;
using System.Collections;
using Spark;
using System;

public class UIShowBattleInfoItem : SparkBehaviour
{
    public UI2DSprite HeroIcon;
    public UILabel HeroName;
    public UI2DSprite PropIcon;
    Action OnFinishHide;
    public IEnumerator ShowItem(Hero hero, Sprite heroicon, string heroname, Sprite propicon, Action onFinishHide)
    {
        HeroIcon.sprite2D = heroicon;
        HeroName.text = heroname;
        this.HeroName.color = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(hero);
        PropIcon.sprite2D = propicon;
        this.OnFinishHide = onFinishHide;
        yield return new WaitForSeconds(5.0f);
        yield return StartCoroutine(HideItem());
    }

    public IEnumerator HideItem()
    {
        // The tweens ignore time scale, while the WaitForSeconds calls run on scaled time.
        TweenAlpha.Begin(cachedGameObject, 1.0f, 0.0f).ignoreTimeScale = true;
        TweenPosition.Begin(cachedGameObject, 1.0f, cachedTransform.localPosition + Vector3.up * 55).ignoreTimeScale = true;
        yield return new WaitForSeconds(1.0f);
        DestroyObject();
        if (OnFinishHide!=null)
        {
            OnFinishHide();
        }
    }
}
