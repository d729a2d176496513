/*
 * Springs a UIScrollView's panel so that this object's position, plus an offset, is brought into
 * view. Check stores the scroll view, offsets and child count, scrolls once and subscribes
 * CheckItemCount to momentum moves. While the list has no more than minCount children, each
 * momentum move springs back to the same spot. OnDestroy or RemoveFun unsubscribe.
 */
using UnityEngine;

public class ScrollMyRank : MonoBehaviour {

    public int minCount = 3; //至少3条数据，不够的话，滑动到最底部

    UIPanel panel;
    public float addX = 0;
    public float addY = 0;

    // Use this for initialization
    void Start()
    {

    }

    UIScrollView sv;
    public int nowCount;
    public void Check(UIScrollView getScrollview, UIPanel getPanel, int getChildCount, float offsetX, float offsetY)
    {
        sv = getScrollview;
        panel = getPanel;
        addX = offsetX;
        addY = offsetY;

        ScrollerMyRank(getScrollview, offsetX, offsetY);
        sv.onMomentumMove += CheckItemCount; //滑动回调
        nowCount= getChildCount;
    }
    public void CheckItemCount()
    {
        // With minCount 3 and nowCount 5 the player scrolls freely; with nowCount 2 every momentum
        // move snaps back.
        if (nowCount> minCount)
        {
            return;
        }

        ScrollerMyRank(sv, addX, addY);

    }

    public void ScrollerMyRank(UIScrollView sv, float addX, float addY)
    {
        panel = sv.GetComponent<UIPanel>();

        // This converts the target's world point into panel-local space and negates it, giving the
        // panel offset that puts the target at the panel origin. A target at local (0,-300) moves
        // the panel to (0,300).
        Vector3 vector3 = -panel.cachedTransform.InverseTransformPoint(new Vector2(this.transform.position.x + addX, this.transform.position.y + addY));

        // An axis that cannot scroll keeps its current panel position, so only scrollable axes
        // move.
        if (!sv.canMoveHorizontally) { vector3.x = panel.cachedTransform.localPosition.x; }
        if (!sv.canMoveVertically) { vector3.y = panel.cachedTransform.localPosition.y; }
        SpringPanel.Begin(panel.cachedGameObject, vector3, 20f);
    }


    void OnDestroy()
    {
        if (sv != null)
        {
            sv.onMomentumMove -= CheckItemCount; //滑动回调
           
        }
    }

    public void RemoveFun()
    {
        // Unlike OnDestroy this does not check sv, so Check must have run first.
        sv.onMomentumMove -= CheckItemCount; //滑动回调
    }


}
