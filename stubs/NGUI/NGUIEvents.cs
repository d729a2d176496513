// Stand-in for NGUI's event side: UICamera (Notify sends an NGUI event to an object), UIEventListener, EventDelegate,
// UIButton, UIToggle, UIProgressBar/UISlider, UIInput and TypewriterEffect. Events come only from Notify (or a direct
// SendMessage of OnClick/OnPress/OnDrag...): there is no pointer or raycast.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();
    static int notifying;

    public bool allowMultiTouch = true;

    public static UICamera first { get { return list.Count > 0 ? list[0] : null; } }
    public static Camera mainCamera { get { UICamera c = first; return c != null ? c.cachedCamera : null; } }
    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    // Sends an NGUI event (OnClick, OnPress(bool), OnDrag(Vector2)...) to every script of an active object.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        // Unlike NGUI's UICamera.Notify, this does not also pass the event to genericEventHandler,
        // so only the object's own scripts receive it.
        if (notifying > 10 || go == null || !go.activeInHierarchy) return;
        notifying++;
        try { go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver); }
        finally { notifying--; }
    }

    // True unless the object has a collider that is switched off (NGUI's raycast would then miss it).
    internal static bool ColliderEnabled(GameObject go)
    {
        Collider c = go.GetComponent<Collider>();
        if (c != null) return c.enabled;
        Collider2D c2 = go.GetComponent<Collider2D>();
        return c2 == null || c2.enabled;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    /// <summary>
    /// Only click, press, drag and drag-end are forwarded here; NGUI's listener also has delegates
    /// such as onHover, onSelect, onScroll and onDoubleClick, which this stub lacks.
    /// </summary>
    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }

    bool Live { get { return UICamera.ColliderEnabled(gameObject); } }

    void OnClick() { if (Live && onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (Live && onPress != null) onPress(gameObject, isPressed); }
    void OnDrag(Vector2 delta) { if (Live && onDrag != null) onDrag(gameObject, delta); }
    void OnDragEnd() { if (Live && onDragEnd != null) onDragEnd(gameObject); }
}

// A call to make later: a C# callback, or a method (no arguments) named on a script.
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [NonSerialized] Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }
    public bool isEnabled
    {
        get
        {
            if (mCallback != null) return !(mCallback.Target is Behaviour b) || b.enabled;
            return mTarget != null && mTarget.enabled;
        }
    }

    void Set(Callback call)
    {
        mCallback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }
    void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        mTarget = target;
        mMethodName = methodName;
    }

    // A callback made from a script's method is called by name once the script was copied (Instantiate).
    public bool Execute()
    {
        if (mCallback != null && (ReferenceEquals(mTarget, null) || ReferenceEquals(mCallback.Target, mTarget)))
        {
            if (mCallback.Target is UnityEngine.Object o && o == null) return false;
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        for (Type t = mTarget.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            // Only parameterless methods are found, whereas NGUI's EventDelegate can also pass
            // parameters to the target method.
            MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, Type.EmptyTypes, null);
            if (m == null) continue;
            try { m.Invoke(mTarget, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
        Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
        return false;
    }

    public override bool Equals(object obj)
    {
        if (obj is Callback cb) return mCallback != null ? mCallback.Equals(cb) : mTarget == cb.Target as MonoBehaviour && mMethodName == cb.Method.Name;
        if (obj is EventDelegate d) return mCallback != null && d.mCallback != null ? mCallback.Equals(d.mCallback)
            : mTarget == d.mTarget && mMethodName == d.mMethodName && (mCallback == null) == (d.mCallback == null);
        return false;
    }
    public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }
    public override string ToString() { return mTarget != null ? mTarget.GetType().Name + "." + mMethodName : "[delegate]"; }

    // Calls every valid entry whose script is enabled.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        // This EventDelegate has no oneShot flag, so entries are never dropped after running the
        // way NGUI drops one-shot ones.
        for (int i = 0; i < list.Count;)
        {
            EventDelegate d = list[i];
            if (d == null) { list.RemoveAt(i); continue; }
            if (d.isValid && d.isEnabled) d.Execute();
            if (i < list.Count && list[i] == d) i++;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list != null) foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
        return false;
    }

    // Adds the callback unless the list already holds it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
        var ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }
}

/// <summary>
/// This button has no hover, pressed or disabled states, so its colors and sprites never change on
/// input, unlike NGUI's UIButton.
/// </summary>
public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public GameObject tweenTarget;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] Sprite mNormalSprite2D;
    bool started;

    // Enabled and clickable: switching it off turns off the collider (or, with none, the button itself).
    public bool isEnabled
    {
        get { return enabled && UICamera.ColliderEnabled(gameObject); }
        set
        {
            Collider c = GetComponent<Collider>();
            Collider2D c2 = GetComponent<Collider2D>();
            if (c != null) c.enabled = value;
            else if (c2 != null) c2.enabled = value;
            else enabled = value;
        }
    }

    // The sprite shown when the button is in its normal state.
    public Sprite normalSprite2D
    {
        get { if (!started) Init(); return mNormalSprite2D; }
        set
        {
            if (!started) Init();
            mNormalSprite2D = value;
            UI2DSprite s = tweenTarget != null ? tweenTarget.GetComponent<UI2DSprite>() : null;
            if (s != null) s.sprite2D = value;
        }
    }

    void Init()
    {
        started = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        UI2DSprite s = tweenTarget.GetComponent<UI2DSprite>();
        if (mNormalSprite2D == null && s != null) mNormalSprite2D = s.sprite2D;
    }

    void Awake() { if (!started) Init(); }

    void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}

/// <summary>
/// This toggle shows no check mark: unlike NGUI's UIToggle, there is no activeSprite or
/// activeAnimation that follows the value.
/// </summary>
public class UIToggle : MonoBehaviour
{
    public static readonly List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mIsActive;
    bool mStarted;

    // Checked or not. Before Start this sets startsActive; checking one of a group unchecks the others,
    // and a checked group member is only unchecked this way if optionCanBeNone.
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value, true);
        }
    }

    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle t in list) if (t != null && t.group == group && t.value) return t;
        return null;
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    void Start()
    {
        if (mStarted) return;
        mStarted = true;
        bool notify = EventDelegate.IsValid(onChange);
        mIsActive = !startsActive;
        if (notify) Set(startsActive, true);
        else { mIsActive = startsActive; if (startsActive) UncheckGroup(); }
    }

    void OnClick()
    {
        if (enabled && UICamera.ColliderEnabled(gameObject)) value = !value;
    }

    public void Set(bool state, bool notify = true)
    {
        if (!mStarted) { mIsActive = state; startsActive = state; return; }
        if (mIsActive == state) return;
        if (state) UncheckGroup();
        mIsActive = state;
        if (!notify) return;
        UIToggle previous = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = previous; }
    }

    void UncheckGroup()
    {
        if (group == 0) return;
        foreach (UIToggle t in list.ToArray())
            if (t != this && t != null && t.group == group) t.Set(false, true);
    }
}

/// <summary>
/// This progress bar draws nothing: unlike NGUI's, it has no foreground, thumb or numberOfSteps, so
/// value is any clamped float.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] protected float mValue = 1f;

    // 0..1; a change calls onChange.
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            if (current != null) return;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }
}

/// <summary>
/// This slider takes no press or drag on the bar, so its value only changes when code sets it,
/// unlike NGUI's slider.
/// </summary>
public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
    public UILabel label;

    // The typed text, shown by the label.
    public string value
    {
        get { Init(); return label.text; }
        // Setting the text applies no characterLimit or validation and fires no onChange, both of
        // which NGUI's UIInput does.
        set { Init(); label.text = value; }
    }

    void Awake() { Init(); }

    // A blank input is given a label to show its text, as the prefab would have wired one.
    void Init()
    {
        // NGUI's UIInput expects its label to be assigned; this stub looks among its children and
        // otherwise builds an empty child label, so value always has a label to read and write.
        if (label != null) return;
        label = GetComponentInChildren<UILabel>(true);
        if (label != null) return;
        var go = new GameObject("Label");
        go.transform.SetParent(transform, false);
        go.layer = gameObject.layer;
        label = go.AddComponent<UILabel>();
    }
}

// Shows a label's text a character at a time (unscaled time), then calls onFinished.
public class TypewriterEffect : MonoBehaviour
{
    public static TypewriterEffect current;

    /// <summary>
    /// Unlike NGUI's TypewriterEffect, there are no extra delays on periods or new lines and no
    /// fade-in; characters appear at this steady rate.
    /// </summary>
    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    UILabel mLabel;
    string mFullText = "";
    int mOffset;
    int mShown;
    float mTime;
    bool mReset = true;
    bool mActive;

    void OnEnable() { mReset = true; mActive = true; }

    // Starts over with the label's current text.
    public void ResetToBeginning()
    {
        mReset = true;
        mActive = true;
        enabled = true;
    }

    // Shows the whole text at once.
    public void Finish()
    {
        if (!mActive) return;
        if (mReset) Begin();
        mActive = false;
        if (mLabel != null) mLabel.text = mFullText;
        Done();
    }

    void Begin()
    {
        mReset = false;
        mLabel = GetComponent<UILabel>();
        mFullText = mLabel != null ? mLabel.text : "";
        mOffset = mShown = 0;
        mTime = 0f;
        if (mLabel != null) mLabel.text = "";
    }

    void Update()
    {
        if (!mActive) return;
        if (mReset) Begin();
        if (mLabel == null) { mActive = false; return; }
        mTime += Time.unscaledDeltaTime;
        int due = Mathf.FloorToInt(mTime * Mathf.Max(1, charsPerSecond));
        while (mShown < due && mOffset < mFullText.Length)
        {
            int end = mFullText[mOffset] == '[' ? mFullText.IndexOf(']', mOffset) : -1;
            if (end > mOffset) { mOffset = end + 1; continue; }
            mOffset++;
            mShown++;
        }
        mLabel.text = mFullText.Substring(0, mOffset);
        if (mOffset < mFullText.Length) return;
        mActive = false;
        Done();
    }

    void Done()
    {
        current = this;
        try { EventDelegate.Execute(onFinished); }
        finally { current = null; }
    }
}
