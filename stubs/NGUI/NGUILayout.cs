// Stand-in for NGUI's layout and scrolling: UIGrid, UITable, UIScrollView, UIDragScrollView, UICenterOnChild and
// SpringPanel. A scroll view moves its own transform and shifts its panel's clipOffset the other way, as NGUI's do;
// positions are in the UI's local units (one unit a pixel of the virtual screen).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Lays the children out in cells of cellWidth x cellHeight, maxPerLine to a row (Horizontal) or column (Vertical).
public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    /// <summary>
    /// There is no Custom sorting, so NGUI's onCustomSort comparer has no counterpart here.
    /// </summary>
    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public OnReposition onReposition;
    bool mReposition;

    // Setting it asks for a Reposition at the next Update.
    public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

    // The children in layout order: active ones only when hideInactive, sorted as asked.
    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        switch (sorting)
        {
            case Sorting.Alphabetic: return list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
            case Sorting.Horizontal: return list.OrderBy(t => t.localPosition.x).ToList();
            case Sorting.Vertical: return list.OrderByDescending(t => t.localPosition.y).ToList();
        }
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    public int GetIndex(Transform t) { return GetChildList().IndexOf(t); }

    public void AddChild(Transform t) { AddChild(t, true); }
    public void AddChild(Transform t, bool sort)
    {
        if (t == null) return;
        t.parent = transform;
        ResetPosition(GetChildList());
    }

    // Takes the child out of the layout; it stays a child (the caller moves or destroys it).
    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        if (!list.Remove(t)) return false;
        ResetPosition(list);
        return true;
    }

    void Start() { Reposition(); }

    void Update() { if (mReposition) Reposition(); }

    /// <summary>
    /// Unlike NGUI's UIGrid, this places children at once, with no animateSmoothly tweening and no
    /// keepWithinPanel restriction of a parent scroll view.
    /// </summary>
    public void Reposition()
    {
        mReposition = false;
        ResetPosition(GetChildList());
        if (onReposition != null) onReposition();
    }

    void ResetPosition(List<Transform> list)
    {
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            Vector3 p = t.localPosition;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0f) p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
                if (cellHeight > 0f) p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
            }
            else if (arrangement == Arrangement.Horizontal) p = new Vector3(cellWidth * x, -cellHeight * y, p.z);
            else p = new Vector3(cellWidth * y, -cellHeight * x, p.z);
            t.localPosition = p;
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
        }
        if (pivot == UIWidget.Pivot.TopLeft || arrangement == Arrangement.CellSnap) return;
        int p0 = (int)pivot;
        Vector2 po = new Vector2((p0 % 3) * 0.5f, 1f - (p0 / 3) * 0.5f);
        float w = (arrangement == Arrangement.Horizontal ? maxX : maxY) * cellWidth;
        float h = (arrangement == Arrangement.Horizontal ? maxY : maxX) * cellHeight;
        Vector3 shift = new Vector3(Mathf.Lerp(0f, w, po.x), Mathf.Lerp(-h, 0f, po.y), 0f);
        foreach (Transform t in list) t.localPosition -= shift;
    }
}

// Lays the children out in rows of `columns` cells sized by the widgets they hold, top down.
public class UITable : MonoBehaviour
{
    public delegate void OnReposition();

    /// <summary>
    /// Unlike NGUI's UITable, there is no direction or sorting setting, so rows always run
    /// downwards in child order.
    /// </summary>
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public OnReposition onReposition;
    bool mReposition;

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        return list;
    }

    void Start() { Reposition(); }

    void Update() { if (mReposition) Reposition(); }

    public void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
        var bounds = list.Select(t => NGUIMath.CalculateRelativeWidgetBounds(t, t)).ToList();
        var colWidth = new float[cols];
        var rowHeight = new float[(list.Count + cols - 1) / cols];
        for (int i = 0; i < list.Count; i++)
        {
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
        }
        float y = 0f;
        for (int r = 0; r < rowHeight.Length; r++)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < list.Count; c++)
            {
                int i = r * cols + c;
                Bounds b = bounds[i];
                Vector3 p = list[i].localPosition;
                list[i].localPosition = new Vector3(x + padding.x - b.min.x, -(y + padding.y) - b.max.y, p.z);
                x += colWidth[c] + padding.x * 2f;
            }
            y += rowHeight[r] + padding.y * 2f;
        }
        if (onReposition != null) onReposition();
    }
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    /// <summary>
    /// This stub has no dragEffect setting and no horizontalScrollBar or verticalScrollBar fields,
    /// unlike NGUI's scroll view.
    /// </summary>
    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public float scrollWheelFactor = 0.25f;
    public float momentumAmount = 35f;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UICenterOnChild centerOnChild;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;
    Vector3 mMomentum;
    bool mPressed;
    bool mDragStarted;
    const float Damping = 9f;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }
    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }
    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

    // The content's bounds in the scroll view's space.
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    // Whether the content is larger than the view along a direction it may move in.
    public bool shouldMove
    {
        get
        {
            if (!disableDragIfFits) return true;
            Vector4 cr = panel.finalClipRegion;
            Vector3 size = bounds.size;
            return (canMoveHorizontally && size.x > cr.z) || (canMoveVertically && size.y > cr.w);
        }
    }

    // Moves the content by rel (in the scroll view's parent space) while the clip area stays where it is.
    public void MoveRelative(Vector3 rel)
    {
        transform.localPosition += rel;
        UIPanel p = panel;
        p.clipOffset = new Vector2(p.clipOffset.x - rel.x, p.clipOffset.y - rel.y);
    }

    // 0,0 shows the content's top-left, 1,1 its bottom-right.
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        // updateScrollbars is ignored because this scroll view has no scroll bars to update.
        DisableSpring();
        mMomentum = Vector3.zero;
        Bounds b = bounds;
        if (b.size.x == 0f && b.size.y == 0f) return;
        Vector4 cr = panel.finalClipRegion;
        float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
        float cx = Mathf.LerpUnclamped(b.min.x + hx, b.max.x - hx, x);
        float cy = Mathf.LerpUnclamped(b.max.y - hy, b.min.y + hy, y);
        MoveRelative(new Vector3(canMoveHorizontally ? cr.x - cx : 0f, canMoveVertically ? cr.y - cy : 0f, 0f));
    }

    public void ResetPosition()
    {
        if (!gameObject.activeInHierarchy) return;
        SetDragAmount(0f, 0f, false);
    }

    public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        Vector3 c = ConstrainOffset(bounds);
        if (!horizontal || !canMoveHorizontally) c.x = 0f;
        if (!vertical || !canMoveVertically) c.y = 0f;
        if (c.sqrMagnitude <= 0.1f) return false;
        mMomentum = Vector3.zero;
        if (instant) { DisableSpring(); MoveRelative(c); }
        else SpringPanel.Begin(gameObject, transform.localPosition + c, 13f).strength = 8f;
        return true;
    }

    // How far the content must move so that it covers the view (when larger) or stays inside it (when smaller).
    Vector3 ConstrainOffset(Bounds b)
    {
        UIPanel p = panel;
        Vector4 cr = p.finalClipRegion;
        Vector2 inset = p.clipping == UIDrawCall.Clipping.SoftClip && p.softBorderPadding ? p.clipSoftness : Vector2.zero;
        float hx = Mathf.Max(0f, cr.z * 0.5f - inset.x), hy = Mathf.Max(0f, cr.w * 0.5f - inset.y);
        Vector3 offset = Vector3.zero;
        offset.x = Axis(b.min.x, b.max.x, cr.x - hx, cr.x + hx, false);
        offset.y = Axis(b.min.y, b.max.y, cr.y - hy, cr.y + hy, true);
        return offset;
    }

    static float Axis(float min, float max, float areaMin, float areaMax, bool topFirst)
    {
        if (max - min > areaMax - areaMin)
        {
            if (min > areaMin) return areaMin - min;
            if (max < areaMax) return areaMax - max;
            return 0f;
        }
        if (topFirst) { if (max > areaMax) return areaMax - max; if (min < areaMin) return areaMin - min; }
        else { if (min < areaMin) return areaMin - min; if (max > areaMax) return areaMax - max; }
        return 0f;
    }

    // A mouse-wheel turn: one unit moves the content by scrollWheelFactor of the view, gliding to a stop.
    public void Scroll(float delta)
    {
        if (!enabled || !gameObject.activeInHierarchy || scrollWheelFactor == 0f) return;
        DisableSpring();
        Vector4 cr = panel.finalClipRegion;
        mMomentum += new Vector3(canMoveHorizontally ? delta * cr.z : 0f, canMoveVertically ? -delta * cr.w : 0f, 0f)
            * scrollWheelFactor * Damping;
    }

    // Pressing stops the content; releasing after a drag recenters, restricts or lets it glide.
    public void Press(bool pressed)
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        if (pressed)
        {
            mPressed = true;
            mDragStarted = false;
            mMomentum = Vector3.zero;
            DisableSpring();
            return;
        }
        mPressed = false;
        if (!mDragStarted) return;
        mDragStarted = false;
        if (centerOnChild != null) { mMomentum = Vector3.zero; centerOnChild.Recenter(); }
        else if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(false);
        if (onDragFinished != null) onDragFinished();
    }

    internal void Drag(Vector2 delta)
    {
        // The delta is applied as given in the view's local units, where NGUI's scroll view
        // projects the current touch onto the panel's plane.
        if (!enabled || !mPressed || !shouldMove) return;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        Vector3 rel = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
        if (restrictWithinPanel && ConstrainOffset(bounds).sqrMagnitude > 0.1f) rel *= 0.5f;
        MoveRelative(rel);
        mMomentum = Vector3.Lerp(mMomentum, rel / Mathf.Max(Time.unscaledDeltaTime, 0.001f) * (momentumAmount / 35f), 0.5f);
    }

    void LateUpdate()
    {
        if (mPressed || mMomentum.sqrMagnitude <= 0.01f) return;
        float decay = Mathf.Exp(-Damping * Time.unscaledDeltaTime);
        MoveRelative(mMomentum * ((1f - decay) / Damping));
        mMomentum *= decay;
        if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None && ConstrainOffset(bounds).sqrMagnitude > 0.1f)
        {
            RestrictWithinBounds(false);
            mMomentum = Vector3.zero;
        }
        if (onMomentumMove != null) onMomentumMove();
        if (mMomentum.sqrMagnitude > 0.01f) return;
        mMomentum = Vector3.zero;
        if (onStoppedMoving != null) onStoppedMoving();
    }

    void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }
}

// Forwards presses and drags on an item to the scroll view it sits in.
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnEnable() { if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>(); }
    void OnPress(bool pressed) { if (scrollView != null && enabled) scrollView.Press(pressed); }
    void OnDrag(Vector2 delta) { if (scrollView != null && enabled) scrollView.Drag(delta); }
    void OnScroll(float delta) { if (scrollView != null && enabled) scrollView.Scroll(delta); }
}

// Springs the scroll view so that one of this object's children sits in the middle of the view.
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public SpringPanel.OnFinished onStart;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;
    UIScrollView mScrollView;
    GameObject mCenteredObject;
    bool mStarted;

    public GameObject centeredObject { get { return mCenteredObject; } }

    void Start() { mStarted = true; Recenter(); }
    void OnEnable() { if (mStarted) Recenter(); }

    bool FindScrollView()
    {
        if (mScrollView == null) mScrollView = GetComponentInParent<UIScrollView>();
        if (mScrollView == null) return false;
        mScrollView.centerOnChild = this;
        return true;
    }

    // Centers on the child nearest the view's middle, then calls onStart (which may center on another).
    public void Recenter()
    {
        // Unlike NGUI's UICenterOnChild, there is no nextPageThreshold, so a short drag never
        // pages to the neighbouring child; only the child nearest the middle is chosen.
        if (!FindScrollView()) return;
        Transform panelT = mScrollView.transform;
        Vector4 cr = mScrollView.panel.finalClipRegion;
        Vector3 middle = panelT.TransformPoint(cr.x, cr.y, 0f);
        UIGrid grid = GetComponent<UIGrid>();
        IEnumerable<Transform> children = grid != null ? grid.GetChildList() : transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy);
        Transform closest = null;
        float best = float.MaxValue;
        foreach (Transform t in children)
        {
            float d = (t.position - middle).sqrMagnitude;
            if (d < best) { best = d; closest = t; }
        }
        if (closest != null) CenterOn(closest, middle);
        if (onStart != null) onStart();
    }

    public void CenterOn(Transform target)
    {
        if (target == null || !FindScrollView()) return;
        Vector4 cr = mScrollView.panel.finalClipRegion;
        CenterOn(target, mScrollView.transform.TransformPoint(cr.x, cr.y, 0f));
    }

    void CenterOn(Transform target, Vector3 middle)
    {
        Transform panelT = mScrollView.transform;
        mCenteredObject = target.gameObject;
        Vector3 offset = panelT.InverseTransformPoint(target.position) - panelT.InverseTransformPoint(middle);
        if (!mScrollView.canMoveHorizontally) offset.x = 0f;
        if (!mScrollView.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        mScrollView.currentMomentum = Vector3.zero;
        SpringPanel.Begin(mScrollView.gameObject, panelT.localPosition - offset, springStrength).onFinished = onFinished;
        if (onCenter != null) onCenter(mCenteredObject);
    }
}

// Moves a panel's object towards a target local position over frames (unscaled time), keeping the clip area in place.
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        transform.localPosition = after;
        UIPanel p = GetComponent<UIPanel>();
        Vector3 moved = after - before;
        if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - moved.x, p.clipOffset.y - moved.y);
        if (!done) return;
        enabled = false;
        if (onFinished == null) return;
        current = this;
        try { onFinished(); }
        finally { current = null; }
    }
}
