/*
 * Plays an ink mask Appear animation, then after the given seconds unpops the menu and plays
 * Disappear.
 */
using UnityEngine;

public class InkMaskMenuLogic : MenuBase
{
    private Animator inkAni;
    public override void onStart()
    {
        base.onStart();
    }

    public void InitInkMask(float duration)
    {
        inkAni = GetComponent<Animator>();
		inkAni.Play("Appear");
		Invoke("DisapearInk", duration);
    }

    public void DisapearInk()
    {
        unpopMe();
		inkAni.Play("Disappear");
    }
}
