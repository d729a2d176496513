/*
 * Keeps the effect object active exactly while the UIToggle on the same object is on. Awake
 * registers ActiveEffect on the toggle's change event, and the toggle is looked up lazily once.
 */
using UnityEngine;
using URP;

public class EffectOnToggle : SparkBehaviour
{
    UIToggle _toggle;
    public Transform effect;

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

    void Awake()
    {
        EventDelegate.Add(toggle.onChange, ActiveEffect);
    }

    public void ActiveEffect()
    {
        if (toggle.value)
        {
            effect.gameObject.SetActive(true);
        }
        else
        {
            effect.gameObject.SetActive(false);
        }
    }
}
