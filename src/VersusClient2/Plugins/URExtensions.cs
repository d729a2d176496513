/*
 * Extension helpers for the UI layer. They cover serializer deserialization, main-menu and popup
 * loading through UIManager, and a static queue of menus shown one per call. They also run
 * coroutine-driven NGUI slider and fill animations, cache random player faces, and convert a
 * colour to a bracketed hex tag. The menu queue and the tracked slider coroutine are static and
 * shared by every caller.
 */
using UnityEngine;
using System.IO;
using RalbeTia.Models;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Extension
/// </summary>
public static class URExtensions
{
    /// <summary>
    /// Deserialize to class T
    /// </summary>
    /// <typeparam name="T">Class</typeparam>
    static public T Deserialize<T>(this Serializer ser, byte[] body) where T : class, new()
    {
        // A fresh T is passed as the target instance, and the result is cast back with "as",
        // giving null if the serializer returns another type.
        T newInstance = new T();
        return ser.Deserialize(new MemoryStream(body), newInstance, typeof(T)) as T;
    }

	public static void LoadMainMenuUI(this UIManager manager, string menuName, string backMenu)
	{
        // Keeps the screen awake and switches to main UI music whenever a main menu loads.
        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
        SparkSingleton<AudioManager>.Instance.PlayMusic(AudioManager.MusicType.MainUI);
		StartMenuLogic startmenu = manager.getMenu<StartMenuLogic>();
		// The start menu and the upper bar are created only when absent, so repeated loads reuse
		// them.
		if (startmenu == null)
		{
			startmenu = manager.popMenu<StartMenuLogic>("StartMenu", true);
			startmenu.onFinished = manager.UnPopStartMenu;
            startmenu.isInstantiateObj = true;
            startmenu.level = 999;
            startmenu.isShowCenterTextTip = true;
		}
		if (UpperBarLogic.Instance == null)
		{
			manager.popMenu<UpperBarLogic>("UpperBar", false);
		}
        // backMenu is popped before menuName, so menuName opens last; the one-argument overload
        // passes null here.
        manager.popMenu(backMenu, true);
        manager.popMenu(menuName, true);
	}

	// the main menus with no menu to go back to
	public static void LoadMainMenuUI(this UIManager manager, string menuName)
	{
		manager.LoadMainMenuUI(menuName, null);
	}

	public static void UnloadMainMenuUI(this UIManager manager)
	{
        if (UpperBarLogic.Instance != null)
        {
            UpperBarLogic.Instance.unpopMe();
        }
	}

    /// <summary>
    /// 弹出小菜单
    /// </summary>
    public static void PopCommonMenu(this UIManager manager, string message, System.Action callback = null)
    {
        CommonMenuLogic Common = manager.popMenu<CommonMenuLogic>("CommonMenu", true);
        Common.setText(message);
        Common.onOKClicked = callback;
    }


    public static void PopFloatingBar(this UIManager manager, string message)
    {
        FloatingBarMenu menu = manager.popMenu<FloatingBarMenu>("FloatingBar", false);
        menu.setText(message);
    }

    public static void FloatBar(this UIManager manager, string message)
    {
        // Destroys any floating bar already shown, so only the newest message is visible;
        // PopFloatingBar does not do this.
        if(FloatingBarMenu.me != null)
        {
            FloatingBarMenu.me.DestroyObject();
        }
        FloatingBarMenu menu = manager.popMenu("FloatingBar", false).GetComponent<FloatingBarMenu>();
        menu.setText(message);
    }

    public static CommonChooseMenu PopChooseMenu(this UIManager manager, string message, System.Action<bool> callback = null)
    {
        CommonChooseMenu chooseMenu = manager.popMenu<CommonChooseMenu>("CommonChooseMenu", true);
        chooseMenu.setContent(message, callback);
        return chooseMenu;
    }

    /// <summary>
    /// Static, so queued names stay here across managers until DoBack dequeues them.
    /// </summary>
    static Queue<string> _queueMenus = new Queue<string>();

    public static void QueueMenus(this UIManager manager, List<string> names)
    {
        foreach (string name in names)
        {
            _queueMenus.Enqueue(name);
        }
        // When no menu is open, the first queued name is shown at once through the UIManager
        // singleton; otherwise it waits for a later DoBack.
        if (SparkSingleton<UIManager>.Instance.getMenuCount() == 0)
        {
            DoBack(SparkSingleton<UIManager>.Instance);
        }
    }

    public static MenuBase DoBack(this UIManager manager)
    {
        // Shows one queued menu per call and flags it as a popup if it implements IPopupMenu;
        // returns null on an empty queue.
        if (_queueMenus.Count > 0)
        {
            SparkSingleton<AudioManager>.Instance.PlayMusic(AudioManager.MusicType.MainUI);
            GameObject go = manager.popMenu(_queueMenus.Dequeue(), true);
            MenuBase menu = go.GetComponent<MenuBase>();
            if (menu is IPopupMenu)
            {
                ((IPopupMenu)menu).IsPopup = true;
            }
            return menu;
        }
        return null;
    }
    /// <summary>
    /// Holds the last LerpToValue coroutine, so the next call stops it before starting another.
    /// </summary>
    static IEnumerator lerp = null;
    /// <summary>
    /// Treats the slider as a wrapping bar: each time the running total passes 1, it fills to 1,
    /// resets to 0 and continues with the remainder. E.g. 0.6 plus 0.9 makes 1.5, so it fills to 1,
    /// resets, then fills to 0.5, each step taking time seconds. With loop false, it stops at full.
    /// </summary>
    public static IEnumerator sliderAdd(this UISlider slider, float val, float time, bool loop = true)
    {
        float temp = val + slider.value;
        bool start = true;
        if (val > 0)
        {
            while (start)
            {
                if (temp >= 1)
                {
                    yield return slider.StartCoroutine(lerpSlider(slider, 1, time));
                    temp -=1;
                    if (!loop)
                    {
                        start = false;
                        yield break;
                    }
                    slider.value = 0;
                }
                else
                {
                    
                    yield return slider.StartCoroutine(lerpSlider(slider, temp, time));
                    start = false;
                }
            }
        }
        else
        {
            // Zero or negative val takes this branch and wraps downward. E.g. 0.2 minus 0.5 drains
            // to 0, jumps to 1, then slides to 0.7.
            while(start)
            {
                if (temp < 0)
                {
                    yield return slider.StartCoroutine(LeftSlider(slider, 0, time));
                    temp ++;
                    slider.value = 1;
                }
                else
                {
                    yield return slider.StartCoroutine(LeftSlider(slider, temp, time));
                    start = false;
                }
            }
        }
    }

    public static Coroutine LerpToValue(this UISlider slider, float val, float time)
    {
        if (lerp != null)
        {
            slider.StopCoroutine(lerp);
        }
        lerp = lerpSlider(slider, val, time);
        return slider.StartCoroutine(lerp);
    }

    static IEnumerator lerpSlider(UISlider slider, float val, float time)
    {
        float old = slider.value;
        float start = Time.time;
        // Mathf.Lerp clamps t, and the final assignment lands exactly on val even if the last
        // frame fell short.
        while (Time.time - start < time)
        {
            slider.value = Mathf.Lerp(old, val, (Time.time - start) / time);
            yield return null;
        }
        slider.value = val;
    }
    static IEnumerator LeftSlider(UISlider slider, float val, float time)
    {
        float old = slider.value;
        float start = Time.time;
        while (Time.time - start < time)
        {
            slider.value = Mathf.Lerp(old, val, (Time.time - start) / time);
            yield return null;
        }
        slider.value = val;
    }
    public static Coroutine FillLerpToValue(this UI2DSprite uiSprite, float val, float time)
    {
        return uiSprite.StartCoroutine(lerpFill(uiSprite, val, time));
    }

    static IEnumerator lerpFill(UI2DSprite uiSprite, float val, float time)
    {
        float old = uiSprite.fillAmount;
        float start = Time.time;
        // The loop ends only once fillAmount reaches val, so it raises the fill; if the fill is
        // already at or above val, nothing changes.
        while(uiSprite.fillAmount < val)
        {
            uiSprite.fillAmount = Mathf.Lerp(old, val, (Time.time - start) / time);
            yield return null;
        }
    }

    static Dictionary<int, int> _faceIcons = new Dictionary<int, int>();
    public static Sprite GetPlayerFace(this int id)
    {
        if(id == (int)UserData.Instance.id)
        {
            return RalbeTia.GameConfig.UserConfig.Instance.GetUserImg();
        }
        // Other players get a face index from 1 to 8, because Random.Range's int maximum is
        // exclusive. The index is cached per id, so it stays the same.
        if(!_faceIcons.ContainsKey(id))
        {
            _faceIcons[id] = UnityEngine.Random.Range(1, 9);
        }
        return SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(_faceIcons[id].ToString());
    }

    public static string Color2String(this Color color)
    {
        // Builds an NGUI-style colour tag with lower-case hex. Channels are truncated, not
        // rounded, e.g. (1, 0.5, 0) gives 255, 127, 0 and so "[ff7f00]".
        string result = "[{0}{1}{2}]";
        string R = Convert.ToString((int)(color.r * 255), 16);
        string G = Convert.ToString((int)(color.g * 255), 16);
        string B = Convert.ToString((int)(color.b * 255), 16);
        if (R.Length == 1)
        {
            R = "0" + R;
        }
        if (G.Length == 1)
        {
            G = "0" + G;
        }
        if (B.Length == 1)
        {
            B = "0" + B;
        }
        result = string.Format(result, R, G, B);
        return result;
    }
}
