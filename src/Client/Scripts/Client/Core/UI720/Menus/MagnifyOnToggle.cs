/*
 * Scales the object up while its UIToggle is on and back to normal size when it is off.
 */
using UnityEngine;

/// <summary>
/// 选中toggle的时候使文字放大，不需要手动调用Magnify
/// </summary>
public class MagnifyOnToggle : SparkBehaviour
{
    UIToggle _toggle;

    UIToggle toggle
    {
        get
        {
            if(_toggle == null)
            {
                _toggle = GetComponent<UIToggle>();
            }
            return _toggle;
        }
    }

    float tweenTime = 0.2f;

    public float MagnifyScale = 1.2f;

    void Awake()
    {
        // Registered in Awake, so every later change of the toggle tweens the scale over 0.2
        // seconds to MagnifyScale (on) or 1 (off).
        EventDelegate.Add(toggle.onChange, Magnify);

    }

    public void Magnify()
    {
        if(toggle.value)
        {
            TweenScale.Begin(cachedGameObject, tweenTime, MagnifyScale*Vector3.one);
        }
        else
        {
            TweenScale.Begin(cachedGameObject,tweenTime,Vector3.one);
        }
    }
}
