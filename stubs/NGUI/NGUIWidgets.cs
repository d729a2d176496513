// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, UIBasicSprite, UI2DSprite, UISprite, UILabel, UIPanel,
// UIRoot, UIDrawCall): they keep size, depth, color, text, anchors and clipping; nothing is drawn.
using System;
using System.Text;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    // One side of a rect, placed at a fraction (relative) of the target's side plus pixels (absolute).
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;
    bool anchorsStarted;

    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }
    public virtual float alpha { get; set; } = 1f;
    public bool isAnchored
    {
        get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; }
    }

    // The nearest UIRect above this one.
    public UIRect parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect r = t.GetComponent<UIRect>();
                if (r != null) return r;
            }
            return null;
        }
    }

    // The rect's corners in its own local space: left, bottom, right, top.
    public virtual Vector4 localRect { get { return Vector4.zero; } }

    public virtual void Invalidate(bool includeChildren) { }

    public void SetAnchor(GameObject go) { SetAnchor(go != null ? go.transform : null); }
    public void SetAnchor(Transform t)
    {
        leftAnchor.Set(t, 0f, 0f);
        rightAnchor.Set(t, 1f, 0f);
        bottomAnchor.Set(t, 0f, 0f);
        topAnchor.Set(t, 1f, 0f);
        ResetAndUpdateAnchors();
    }

    public void ResetAndUpdateAnchors() { UpdateAnchors(); }

    // Places the rect's sides from the anchor targets' rects (in this rect's parent space).
    public void UpdateAnchors()
    {
        if (!isAnchored) return;
        float left = Side(leftAnchor, true), right = Side(rightAnchor, true);
        float bottom = Side(bottomAnchor, false), top = Side(topAnchor, false);
        Vector4 r = localRect;
        Vector3 s = transform.localScale;
        if (!leftAnchor.target) left = transform.localPosition.x + r.x * s.x;
        if (!rightAnchor.target) right = transform.localPosition.x + r.z * s.x;
        if (!bottomAnchor.target) bottom = transform.localPosition.y + r.y * s.y;
        if (!topAnchor.target) top = transform.localPosition.y + r.w * s.y;
        OnAnchorRect(left, bottom, right, top);
    }

    protected virtual void OnAnchorRect(float left, float bottom, float right, float top) { }

    float Side(AnchorPoint a, bool horizontal)
    {
        if (!a.target) return 0f;
        UIRect rect = a.target.GetComponent<UIRect>();
        Vector4 tr = rect != null ? rect.localRect : Vector4.zero;
        float from = horizontal ? tr.x : tr.y, to = horizontal ? tr.z : tr.w;
        float along = Mathf.Lerp(from, to, a.relative) + a.absolute;
        Vector3 local = horizontal ? new Vector3(along, (tr.y + tr.w) * 0.5f, 0f) : new Vector3((tr.x + tr.z) * 0.5f, along, 0f);
        Vector3 world = a.target.TransformPoint(local);
        Vector3 mine = transform.parent != null ? transform.parent.InverseTransformPoint(world) : world;
        return horizontal ? mine.x : mine.y;
    }

    protected virtual void OnEnable()
    {
        if (updateAnchors == AnchorUpdate.OnEnable || anchorsStarted) UpdateAnchors();
    }

    protected virtual void Start()
    {
        anchorsStarted = true;
        UpdateAnchors();
    }

    protected virtual void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors();
    }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [NonSerialized] public bool hasChanged = true;
    Material mMaterial;

    public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; MarkAsChanged(); } } }
    public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
    public int depth { get { return mDepth; } set { if (mDepth != value) { mDepth = value; MarkAsChanged(); } } }
    public virtual int width { get { return mWidth; } set { if (mWidth != value) { mWidth = Mathf.Max(value, 2); MarkAsChanged(); } } }
    public virtual int height { get { return mHeight; } set { if (mHeight != value) { mHeight = Mathf.Max(value, 2); MarkAsChanged(); } } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
    public virtual Material material { get { return mMaterial; } set { mMaterial = value; MarkAsChanged(); } }

    // Offset of the pivot inside the rect: (0,0) bottom-left to (1,1) top-right.
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    public override Vector4 localRect
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * width, y0 = -po.y * height;
            return new Vector4(x0, y0, x0 + width, y0 + height);
        }
    }

    // Corners in world space: bottom-left, top-left, top-right, bottom-right.
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 r = localRect;
            return new[]
            {
                transform.TransformPoint(r.x, r.y, 0f), transform.TransformPoint(r.x, r.w, 0f),
                transform.TransformPoint(r.z, r.w, 0f), transform.TransformPoint(r.z, r.y, 0f)
            };
        }
    }

    public virtual void MarkAsChanged() { hasChanged = true; }
    public void SetDirty() { MarkAsChanged(); }
    public override void Invalidate(bool includeChildren) { MarkAsChanged(); }
    /// <summary>
    /// Empty in this stub. NGUI's UIWidget version rounds the local position to whole units, and
    /// overrides such as UI2DSprite's build on it.
    /// </summary>
    public virtual void MakePixelPerfect() { }

    // Places the rect in local coordinates: x, y is the bottom-left corner relative to the parent.
    public void SetRect(float x, float y, float width, float height)
    {
        Vector2 po = pivotOffset;
        this.width = Mathf.RoundToInt(width);
        this.height = Mathf.RoundToInt(height);
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(x + po.x * width, y + po.y * height, p.z);
    }

    protected override void OnAnchorRect(float left, float bottom, float right, float top)
    {
        Vector2 po = pivotOffset;
        Vector3 s = transform.localScale;
        float w = (right - left) / (s.x != 0f ? s.x : 1f), h = (top - bottom) / (s.y != 0f ? s.y : 1f);
        mWidth = Mathf.Max(2, Mathf.RoundToInt(w));
        mHeight = Mathf.Max(2, Mathf.RoundToInt(h));
        Vector3 p = transform.localPosition;
        Vector3 next = new Vector3(Mathf.Lerp(left, right, po.x), Mathf.Lerp(bottom, top, po.y), p.z);
        if (next != p) transform.localPosition = next;
        MarkAsChanged();
    }
}

public class UIBasicSprite : UIWidget
{
    [SerializeField] protected float mFillAmount = 1f;

    public float fillAmount { get { return mFillAmount; } set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; MarkAsChanged(); } } }
}

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] Sprite mSprite;

    public Sprite sprite2D { get { return mSprite; } set { if (mSprite != value) { mSprite = value; MarkAsChanged(); } } }

    // Takes the sprite's own pixel size.
    public override void MakePixelPerfect()
    {
        if (mSprite == null) return;
        Rect r = mSprite.rect;
        if (r.width > 0f) width = Mathf.RoundToInt(r.width);
        if (r.height > 0f) height = Mathf.RoundToInt(r.height);
    }
}

/// <summary>
/// Empty in this stub. NGUI's UISprite also holds an atlas and a sprite name and draws from them;
/// here it has only the basic sprite's size, color, depth and fill amount.
/// </summary>
public class UISprite : UIBasicSprite
{
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] int mSpacingY;
    [SerializeField] bool mEncoding = true;

    public string text
    {
        get { return mText; }
        set { string v = value ?? ""; if (mText != v) { mText = v; ProcessText(); } }
    }
    public int fontSize { get { return mFontSize; } set { if (mFontSize != value) { mFontSize = Mathf.Max(value, 0); ProcessText(); } } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; MarkAsChanged(); } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; MarkAsChanged(); } }
    public override int width { get { return base.width; } set { base.width = value; ProcessText(); } }
    public override int height { get { return base.height; } set { base.height = value; ProcessText(); } }

    // Fits the size to the text where the overflow method lets the label grow: a Latin character is
    // half the font size wide, any other a full font size; a line is the font size plus the spacing.
    public void ProcessText()
    {
        MarkAsChanged();
        // The size comes only from character counts here. NGUI measures the text with the label's
        // font, and under ShrinkContent it scales the text down to fit the rect, which this stub
        // never does.
        if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
        string shown = mEncoding ? StripCodes(mText) : mText;
        string[] lines = shown.Replace("\\n", "\n").Split('\n');
        float maxWidth = mOverflow == Overflow.ResizeHeight ? mWidth : float.MaxValue;
        int lineCount = 0;
        float widest = 0f;
        foreach (string line in lines)
        {
            float w = 0f;
            int rows = 1;
            foreach (char c in line)
            {
                float cw = c < 0x2E80 ? mFontSize * 0.5f : mFontSize;
                if (w + cw > maxWidth && w > 0f) { rows++; w = 0f; }
                w += cw;
                widest = Mathf.Max(widest, w);
            }
            lineCount += rows;
        }
        if (mOverflow == Overflow.ResizeFreely) mWidth = Mathf.Max(2, Mathf.CeilToInt(widest));
        mHeight = Mathf.Max(2, lineCount * mFontSize + (lineCount - 1) * mSpacingY);
    }

    static string StripCodes(string s)
    {
        var sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '[')
            {
                int end = s.IndexOf(']', i);
                if (end > i && IsCode(s.Substring(i + 1, end - i - 1))) { i = end; continue; }
            }
            sb.Append(s[i]);
        }
        return sb.ToString();
    }

    static bool IsCode(string c)
    {
        switch (c)
        {
            case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
            case "sub": case "/sub": case "sup": case "/sup": case "c": case "/c": case "/url": return true;
        }
        if (c.StartsWith("url=")) return true;
        if (c.Length != 6 && c.Length != 8) return false;
        foreach (char ch in c) if (!Uri.IsHexDigit(ch)) return false;
        return true;
    }
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] int mDepth;
    public bool softBorderPadding = true;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

    // The visible area in the panel's space: center x, center y, width, height. Unclipped, it is the screen.
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping == UIDrawCall.Clipping.None)
            {
                Vector2 size = GetViewSize();
                return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
            }
            return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
        }
    }

    public Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        UIRoot root = GetComponentInParent<UIRoot>();
        if (root != null) return new Vector2(root.activeHeight * Screen.width / (float)Mathf.Max(Screen.height, 1), root.activeHeight);
        return new Vector2(Screen.width, Screen.height);
    }

    public float width { get { return GetViewSize().x; } }
    public float height { get { return GetViewSize().y; } }

    public override Vector4 localRect
    {
        get
        {
            Vector4 cr = finalClipRegion;
            return new Vector4(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f, cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
        }
    }
}

// The UI's top object: it keeps the virtual screen height the UI is laid out for.
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    /// <summary>
    /// Always manualHeight in this stub. In NGUI the active height depends on the root's scaling
    /// style, and under the flexible style it follows the screen height within set bounds.
    /// </summary>
    public int activeHeight { get { return manualHeight; } }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}
