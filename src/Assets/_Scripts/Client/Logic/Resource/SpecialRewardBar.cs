/*
 * Shows an item icon and count with a fade-in and holds for 1.5 seconds. It then fades out over
 * 0.5 seconds and closes itself; the caller must run DisSpecailReward as a coroutine.
 */
using UnityEngine;
using System.Collections;


public class SpecialRewardBar : URMenuBase
{
    public UI2DSprite itemIcon;
    public UILabel itemCount;
    public Animator ani;

    public IEnumerator DisSpecailReward(Sprite icon, int count)
    {
        ani.Play("FadeIn");

        itemIcon.sprite2D = icon;
        itemCount.text = count.ToString();

        yield return new WaitForSeconds(1.5f);

        ani.Play("FadeOut");

        yield return new WaitForSeconds(0.5f);

        unpopMe();
    }
}
