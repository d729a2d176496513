/*
 * Shows or hides the object's first child, captured in Awake, through IHideable.
 * PropBoxShowHideController drives it.
 */
using UnityEngine;

public class Hideable : SparkBehaviour, IHideable
{
    GameObject showHideTarget;

    public void Awake()
    {
        showHideTarget = cachedTransform.GetChild(0).gameObject;
    }

    public void setVisible(bool visible)
    {
        if (showHideTarget != null)
        {
            showHideTarget.SetActive(visible);
        }

    }

}
