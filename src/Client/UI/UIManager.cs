using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Opens and closes the menus. A menu is a copy of the prefab Client/UI720/<name>, named <name>, placed under
// UIManager (which is kept across scene loads and also hosts coroutines that outlive the menus).
// A menu popped with topContainer goes on the focus stack: the one below gets OnMenuFocusChange(false), the new one
// OnMenuFocusChange(true); when the top is closed, the new top is activated and then gets OnMenuFocusChange(true);
// when the last one is closed, the queue of URExtensions.QueueMenus moves on (DoBack). Overlays (topContainer false:
// UpperBar, FloatingBar...) take no focus.
public class UIManager : SparkSingleton<UIManager>
{
    private const string MENU_PATH = "Client/UI720/";

    // every open menu in popping order, and the focus stack (top last)
    private readonly List<MenuBase> menus = new List<MenuBase>();
    private readonly List<MenuBase> stack = new List<MenuBase>();

    void Awake()
    {
        // The manager is kept across scene loads, so the menus under it and its coroutines
        // (LoadUIMenu) outlive the scene change.
        DontDestroyOnLoad(cachedGameObject);
    }

    public MenuBase CurrentMenu
    {
        get
        {
            // Prune first: a menu destroyed elsewhere would otherwise be returned as the top.
            Prune();
            return stack.Count > 0 ? stack[stack.Count - 1] : null;
        }
    }

    public T popMenu<T>(string name, bool topContainer = true) where T : MenuBase
    {
        GameObject go = popMenu(name, topContainer);
        return go != null ? go.GetComponent<T>() : null;
    }

    // The root of the menu's copy; a prefab may carry no MenuBase (GuideDialogMenu2), then it is only placed.
    // No name, no menu (LoadMainMenuUI with no menu to go back to).
    public GameObject popMenu(string name, bool topContainer = true)
    {
        if (name == null)
        {
            return null;
        }
        // The prefab is looked up by this path each time. A name with no prefab logs an error and
        // returns null.
        GameObject prefab = Resources.Load<GameObject>(MENU_PATH + name);
        if (prefab == null)
        {
            Debug.LogError("UIManager: no menu prefab " + MENU_PATH + name);
            return null;
        }
        GameObject go = Instantiate(prefab, cachedTransform);
        // Instantiate names the copy "<name>(Clone)". Renaming it lets getMenu(string) and
        // unpopAllExcept match on the plain name.
        go.name = name;
        MenuBase menu = go.GetComponent<MenuBase>();
        if (menu != null)
        {
            Prune();
            menus.Add(menu);
            if (topContainer)
            {
                // The previous top is read before the Add; after the Add, CurrentMenu would be the
                // new menu.
                MenuBase previous = CurrentMenu;
                stack.Add(menu);
                if (previous != null)
                {
                    previous.OnMenuFocusChange(false);
                }
                menu.OnMenuFocusChange(true);
            }
        }
        return go;
    }

    // The open menu of this type (active or not); null when there is none.
    public T getMenu<T>() where T : MenuBase
    {
        Prune();
        for (int i = menus.Count - 1; i >= 0; i--)
        {
            if (menus[i] is T)
            {
                return (T)menus[i];
            }
        }
        return null;
    }

    public MenuBase getMenu(string name)
    {
        Prune();
        for (int i = menus.Count - 1; i >= 0; i--)
        {
            if (menus[i].name == name)
            {
                return menus[i];
            }
        }
        return null;
    }

    // The unpop forms do nothing when the menu is not open.
    public void unpopMenu<T>() where T : MenuBase
    {
        unpopMenu(getMenu<T>());
    }

    public void unpopMenu(string name)
    {
        unpopMenu(getMenu(name));
    }

    // Closes the menu on top.
    public void unpopMenu()
    {
        unpopMenu(CurrentMenu);
    }

    public void unpopMenu(MenuBase menu)
    {
        if (menu == null)
        {
            return;
        }
        // Both values are read before removeAndDestroy, which changes the stack and so
        // CurrentMenu.
        bool wasTop = menu == CurrentMenu;
        bool wasStacked = stack.Contains(menu);
        removeAndDestroy(menu);
        // Closing an overlay or an unstacked menu never moves the focus.
        if (!wasStacked)
        {
            return;
        }
        MenuBase top = CurrentMenu;
        if (top == null)
        {
            // The last stacked menu is gone, so the menu queue moves on.
            this.DoBack();
        }
        else if (wasTop)
        {
            // The new top may be inactive while it was covered, so it is activated before it gets
            // the focus.
            top.cachedGameObject.SetActive(true);
            top.OnMenuFocusChange(true);
        }
    }

    // Closes every menu of the focus stack (the overlays stay: callers unload the UpperBar themselves).
    public void unpopAll()
    {
        Prune();
        // The loop works on a copy because removeAndDestroy changes the stack. No focus change or
        // DoBack follows.
        foreach (MenuBase menu in stack.ToArray())
        {
            removeAndDestroy(menu);
        }
    }

    public void unpopAllExcept(string name)
    {
        Prune();
        MenuBase top = CurrentMenu;
        foreach (MenuBase menu in stack.ToArray())
        {
            if (menu.name != name)
            {
                removeAndDestroy(menu);
            }
        }
        MenuBase newTop = CurrentMenu;
        // The top is refocused only when it changed. A kept top still has its focus.
        if (newTop != null && newTop != top)
        {
            newTop.cachedGameObject.SetActive(true);
            newTop.OnMenuFocusChange(true);
        }
    }

    // Closes the menu without passing the focus on.
    public void removeAndDestroy(MenuBase menu)
    {
        if (menu == null)
        {
            return;
        }
        // The lists are updated at once. Destroy takes effect at the end of the frame, and lookups
        // in the same frame must not find the menu.
        menus.Remove(menu);
        stack.Remove(menu);
        Destroy(menu.gameObject);
    }

    // The number of menus on the focus stack (overlays are not counted).
    public int getMenuCount()
    {
        Prune();
        return stack.Count;
    }

    // StartMenuLogic.onFinished: the loading screen of LoadMainMenuUI has preloaded the main menus.
    public void UnPopStartMenu()
    {
        unpopMenu<StartMenuLogic>();
    }

    // LoadMainMenuUI as a coroutine, after going back to the empty UI scene when reloadScene is set.
    public IEnumerator LoadUIMenu(string menuName, string backMenu, bool reloadScene)
    {
        if (reloadScene)
        {
            SceneManager.LoadScene("Client_Empty");
            // LoadScene finishes on the next frame. Waiting one frame opens the menus after the
            // scene change, not before it.
            yield return null;
        }
        this.LoadMainMenuUI(menuName, backMenu);
    }

    // Menus destroyed without UIManager (Destroy(gameObject), scene objects) leave the lists.
    private void Prune()
    {
        // A destroyed Unity object compares equal to null, so this drops the menus destroyed
        // without UIManager.
        menus.RemoveAll(m => m == null);
        stack.RemoveAll(m => m == null);
    }
}
