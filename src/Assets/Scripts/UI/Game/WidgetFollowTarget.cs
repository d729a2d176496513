using UnityEngine;

// A widget of the battle panel that stays over a world object (a hero's rank pad, damage label, buff text): each
// frame it moves to where Target shows on the UI. Subclasses hear when it gets a target (onShown) and loses it
// (onHide: Target set to null or destroyed).
public class WidgetFollowTarget : SparkBehaviour
{
    private Transform target;
    private bool shown;

    public Transform Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
        }
    }

    public virtual void Start()
    {
    }

    void LateUpdate()
    {
        if (target == null)
        {
            if (shown)
            {
                shown = false;
                onHide();
            }
            return;
        }
        if (!shown)
        {
            shown = true;
            onShown();
        }
        Vector3 pos = UICamera.mainCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(target.position));
        pos.z = cachedTransform.position.z;
        cachedTransform.position = pos;
    }

    protected virtual void onShown()
    {
    }

    protected virtual void onHide()
    {
    }
}
