using UnityEngine;

// Yield instruction: waits until the Animator has played its current state once, or until the NGUI tween has
// finished (a finished tween disables itself). It ends at once if the object is no longer active.
public class WaitForAnimation : CustomYieldInstruction
{
    private readonly Animator animator;
    private readonly UITweener tween;
    private readonly float startTime;

    public WaitForAnimation(Animator animator)
    {
        this.animator = animator;
        startTime = Time.time;
    }

    public WaitForAnimation(UITweener tween)
    {
        this.tween = tween;
        startTime = Time.time;
    }

    public override bool keepWaiting
    {
        get
        {
            if (animator != null)
            {
                if (!animator.gameObject.activeInHierarchy)
                {
                    return false;
                }
                AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
                return state.normalizedTime < 1f && Time.time - startTime < state.length;
            }
            if (tween != null)
            {
                return tween.enabled && tween.gameObject.activeInHierarchy;
            }
            return false;
        }
    }
}
