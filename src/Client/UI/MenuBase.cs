using System;
using UnityEngine;

// Base of the menus. UIManager pops them from their prefab (Client/UI720/<name>); some are pieces inside other
// prefabs (LevelMap, UIShowStarBox). Awake wires every child button (a child with a BoxCollider; a button inside a
// menu piece belongs to that piece) through UIEventListener: click -> DoButtonClick -> PlayClickSound + OnClick, press -> OnKeyDown, drag -> OnDrag/OnDragEnd;
// then it calls OnAwake. Start calls onStart, so onStart runs after what the caller set on the popped menu.
public class MenuBase : SparkBehaviour
{
    // Stays shown under a menu popped over it; a URMenuBase that is not stacking fades out and hides instead.
    public bool isStacking;

    // The menu's back button (URMenuBase adds it from Client/UI720/btnReturn); the back key clicks it.
    public UIWidget BackButton { get; set; }

    private bool isClosing;

    // False once the menu is being closed, so that a second click does not act on it again.
    public bool OnClickEnable
    {
        get
        {
            return !isClosing && cachedGameObject.activeInHierarchy;
        }
    }

    void Awake()
    {
        foreach (BoxCollider box in GetComponentsInChildren<BoxCollider>(true))
        {
            if (box.gameObject == cachedGameObject || box.GetComponentInParent<MenuBase>() != this)
            {
                continue;
            }
            UIEventListener listener = UIEventListener.Get(box.gameObject);
            listener.onClick += DoButtonClick;
            listener.onPress += OnKeyDown;
            listener.onDrag += OnDrag;
            listener.onDragEnd += OnDragEnd;
        }
        OnAwake();
    }

    void Start()
    {
        onStart();
    }

    // The back key (Android) clicks the back button of the menu on top.
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && BackButton != null && UIManager.instance != null && UIManager.instance.CurrentMenu == this)
        {
            UICamera.Notify(BackButton.gameObject, "OnClick", null);
        }
    }

    protected virtual void OnAwake()
    {
    }

    public virtual void onStart()
    {
    }

    protected virtual void DoButtonClick(GameObject btn)
    {
        if (!OnClickEnable)
        {
            return;
        }
        PlayClickSound(btn);
        OnClick(btn);
    }

    public virtual void PlayClickSound(GameObject btn)
    {
        SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.click);
    }

    public virtual void OnClick(GameObject btn)
    {
    }

    public virtual void OnKeyDown(GameObject btn, bool state)
    {
    }

    public virtual void OnDrag(GameObject btn, Vector2 delta)
    {
    }

    public virtual void OnDragEnd(GameObject btn)
    {
    }

    // The page or tab the menu shows (the guide compares it with the state its route expects).
    public virtual int getMenuState(int param)
    {
        return 0;
    }

    // UIManager calls it when the menu loses the top of the focus stack, and when it gets it back.
    public virtual void OnMenuFocusChange(bool isCurrentFocus)
    {
    }

    public virtual void unpopMe()
    {
        isClosing = true;
        SparkSingleton<UIManager>.Instance.unpopMenu(this);
    }

    protected GameObject popMenu(string name)
    {
        return SparkSingleton<UIManager>.Instance.popMenu(name);
    }

    // Closes this menu and opens the named one in its place.
    protected void popNextMenu(string name)
    {
        unpopMe();
        SparkSingleton<UIManager>.Instance.popMenu(name);
    }

    // Where a point of the game world shows on the UI (for effects that fly from a hero to the HUD).
    protected Vector3 WorldPosToUIPos(Vector3 world)
    {
        Vector3 viewport = Camera.main.WorldToViewportPoint(world);
        Vector3 pos = UICamera.mainCamera.ViewportToWorldPoint(viewport);
        pos.z = 0f;
        return pos;
    }

    // Milliseconds as "mm:ss:ff" (minutes, seconds, hundredths); a countdown shows Substring(3), "ss:ff".
    public static string ConvertTimeToStringHMMs(int ms)
    {
        TimeSpan time = TimeSpan.FromMilliseconds(Math.Max(ms, 0));
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds / 10);
    }

    // The guide raises the menu on top above its mask: the menu's panel gets this depth.
    public static void SetCurMenuDepth(int depth)
    {
        MenuBase menu = SparkSingleton<UIManager>.Instance.CurrentMenu;
        if (menu == null)
        {
            return;
        }
        UIPanel panel = menu.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.depth = depth;
        }
    }
}
