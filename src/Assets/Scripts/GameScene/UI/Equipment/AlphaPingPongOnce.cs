using UnityEngine;

// A TweenAlpha that, played once, goes from its start alpha to its end alpha and back.
public class AlphaPingPongOnce : TweenAlpha
{
    protected override void OnUpdate(float factor, bool isFinished)
    {
        base.OnUpdate(1f - Mathf.Abs(2f * factor - 1f), isFinished);
    }
}
