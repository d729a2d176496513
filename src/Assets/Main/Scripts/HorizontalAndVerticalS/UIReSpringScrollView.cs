/*
 * Springs a UIScrollView's content back into place when it holds few children. After each momentum
 * move, ReSpring counts the children of the grid, or of a UITable when no grid is found. Only if
 * that count is at most mActiveCount does it compute the offset that aligns the content with the
 * left and top edges of the panel's clip region, then spring the panel there. Start needs a
 * UIScrollView on the same object and also reads the UIPanel from it.
 */
using UnityEngine;
using System.Collections;

public class UIReSpringScrollView : SparkBehaviour
{
    private UIScrollView mScollView;
    public  UIGrid grid;
    /// <summary>
    /// Largest child count for which the spring-back applies; above it ReSpring returns at once.
    /// </summary>
    public int mActiveCount = 1;
    private bool mCalculatedBounds = false;
    private Bounds mBounds;
    UIPanel mPanel;

    /// <summary>
    /// Falls back to the first UIGrid under the scroll view when none is assigned.
    /// </summary>
    UIGrid mGrid
    {
        get
        {
            if (grid == null)
                grid = mScollView.GetComponentInChildren<UIGrid>();
            return grid;
        }
    }

    void Start()
    {
        mScollView = GetComponent<UIScrollView>();
        if (mScollView == null)
        {
            Spark.SparkLog.LogError("Please Attach UIScrollView On  GameObject!");
            return;
        }
        mScollView.onMomentumMove += ReSpring;

        mPanel = GetComponent<UIPanel>();
    }
    IEnumerator Init()
    {
        yield return null;
        ReSpring();
    }
    public virtual Bounds bounds
    {
        get
        {
            // Bounds are computed once and reused afterwards, so later changes to the content size
            // are not reflected.
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(mScollView.transform, mScollView.transform);
            }
            return mBounds;
        }
    }

    void ReSpring()
    {
        //Take childs count
        int mChilds = 0;
        if (mGrid != null)
        {
            mChilds = mGrid.GetChildList().Count;
        }
        else
        {
            UITable mTable = mScollView.GetComponentInChildren<UITable>();
            if (mTable == null) return;
            mChilds = mTable.GetChildList().Count;
        }
        if (mChilds > mActiveCount) return; // only spring back while childs don't exceed active childs
        Bounds b = bounds;
        Vector3 constraint = CalculateConstrainOffset(b.min, b.max);
        // Axes the scroll view cannot move on get no correction.
        if (!mScollView.canMoveHorizontally) constraint.x = 0f;
        if (!mScollView.canMoveVertically) constraint.y = 0f;
        // Offsets shorter than about 0.32 units (squared length 0.1) are ignored.
        if (constraint.sqrMagnitude > 0.1f)
        {
            Vector3 v = mScollView.transform.localPosition + constraint;
            // The spring target is rounded to whole units.
            v.x = Mathf.Round(v.x);
            v.y = Mathf.Round(v.y);
            SpringPanel.Begin(mPanel.gameObject, v, 13f).strength = 8f;
        }
    }
    private Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {

        // finalClipRegion holds the centre in x,y and the size in z,w, so half the size on each
        // side of the centre gives the clip rectangle.
        Vector4 call = mPanel.finalClipRegion;
        float offsetX = call.z * 0.5f;
        float offsetY = call.w * 0.5f;
        Vector2 minRect = new Vector2(min.x, min.y);
        Vector2 maxRect = new Vector2(max.x, max.y);
        Vector2 minArea = new Vector2(call.x - offsetX, call.y - offsetY);
        Vector2 maxArea = new Vector2(call.x + offsetX, call.y + offsetY);
        // With soft clipping and soft border padding, the usable area shrinks by the softness on
        // every side.
        if (mPanel.softBorderPadding && mPanel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            minArea.x += mPanel.clipSoftness.x;
            minArea.y += mPanel.clipSoftness.y;
            maxArea.x -= mPanel.clipSoftness.x;
            maxArea.y -= mPanel.clipSoftness.y;
        }
        // The Vector2 result becomes a Vector3 with z 0.
        return ConstrainRect(minRect, maxRect, minArea, maxArea);
    }

    private Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        Vector2 constraint = Vector2.zero;
        float contentX = maxRect.x - minRect.x;
        float contentY = maxRect.y - minRect.y;
        float areaX = maxArea.x - minArea.x;
        float areaY = maxArea.y - minArea.y;
        if (contentX > areaX)
        {
            float diffX = contentX - areaX;
            minArea.x += diffX;
            maxArea.x -= diffX;
        }
        if (contentY > areaY)
        {
            float diffY = contentY - areaY;
            minArea.y -= diffY;
            maxArea.y += diffY;
        }
        // Only the left edge decides x and only the top edge decides y. Example: clip area
        // (-200,-150)-(200,150) and content (-150,-100)-(100,100) give (-50, 50). That moves the
        // content's left edge to -200 and its top edge to 150.
        constraint.x -= minRect.x - minArea.x;
        constraint.y -= maxRect.y - maxArea.y;
        return constraint;
    }
}
