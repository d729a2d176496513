/*
 * Each frame, snaps the widget on this object to the world position of a target widget, writing
 * only when the two positions differ.
 */
using UnityEngine;

public class GuideWidgetFollower : MonoBehaviour
{

    public UIWidget target;
    public UIWidget follower;
    public void Awake()
    {
        follower = GetComponent<UIWidget>();
    }

    void Update()
    {
        if (follower != null && target != null && follower.cachedTransform.position != target.cachedTransform.position)
        {
            follower.cachedTransform.position = target.cachedTransform.position;
        }
    }
}
