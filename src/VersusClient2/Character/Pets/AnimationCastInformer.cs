/*
 * Animation events call these to send AniCast or AniEnd to this object and its parents.
 */
using UnityEngine;

public class AnimationCastInformer : MonoBehaviour {
    
    public void AnimationCastEvent()
    {
        SendMessageUpwards("AniCast");
    }

    public void AnimationEndEvent()
    {
        Debug.Log("Animation End");
        SendMessageUpwards("AniEnd");
    }
}
