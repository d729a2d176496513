/*
 * A skip popup: any button click runs the callback passed to Init, when there is one, and then
 * closes the popup.
 */
using UnityEngine;
using System;

public class SkipMenuLogic : MenuBase 
{
    private Animator skipAnim;
    private Action OnSkiped;

    public void Init(Animator controlAnim, Action onSkiped)
    {
        skipAnim = controlAnim;
        OnSkiped = onSkiped;
    }

	public override void OnClick (GameObject btn)
	{
        if (OnSkiped != null)
            OnSkiped();

        unpopMe();
	}
}
