using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

// Helpers the scripts call on GameObjects, Transforms, MonoBehaviours, lists and times.
public static class SparkExtensions
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // Colours of the widgets BeGray turned gray, for BeColours to give back.
    private static readonly ConditionalWeakTable<UIWidget, object> grayedColours = new ConditionalWeakTable<UIWidget, object>();

    #region GameObject
    public static GameObject Clone(this GameObject go)
    {
        return UnityEngine.Object.Instantiate(go);
    }

    public static GameObject Clone(this GameObject go, Vector3 position, Quaternion rotation)
    {
        return UnityEngine.Object.Instantiate(go, position, rotation);
    }

    // Puts go under parent at the parent's origin, keeping its own scale.
    public static void setParent(this GameObject go, Transform parent)
    {
        Transform trans = go.transform;
        trans.SetParent(parent, false);
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
    }

    // Puts go under parent at the parent's origin with a uniform local scale.
    public static void setParent(this GameObject go, Transform parent, float scale)
    {
        setParent(go, parent);
        go.transform.localScale = Vector3.one * scale;
    }

    // The child at path ("a/b"), active or not; null if there is none.
    public static GameObject FindChild(this GameObject go, string path)
    {
        Transform child = go.transform.Find(path);
        return child != null ? child.gameObject : null;
    }

    // The first object named name anywhere below go (depth first); null if there is none.
    public static GameObject FindDescendant(this GameObject go, string name)
    {
        foreach (Transform child in go.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = child.gameObject.FindDescendant(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // Turns the widgets of go and its children gray; their colliders (what makes NGUI buttons clickable) are
    // enabled or disabled as colliderEnabled says.
    public static void BeGray(this GameObject go, bool colliderEnabled = true)
    {
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
        {
            object saved;
            if (!grayedColours.TryGetValue(widget, out saved))
            {
                grayedColours.Add(widget, widget.color);
            }
            Color c = widget.color;
            float gray = c.grayscale;
            widget.color = new Color(gray, gray, gray, c.a);
        }
        foreach (BoxCollider box in go.GetComponentsInChildren<BoxCollider>(true))
        {
            box.enabled = colliderEnabled;
        }
    }

    // Undoes BeGray: the widgets get their colours back and the colliders are enabled.
    public static void BeColours(this GameObject go)
    {
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
        {
            object saved;
            if (grayedColours.TryGetValue(widget, out saved))
            {
                widget.color = (Color)saved;
                grayedColours.Remove(widget);
            }
        }
        foreach (BoxCollider box in go.GetComponentsInChildren<BoxCollider>(true))
        {
            box.enabled = true;
        }
    }

    public static void SetPosition(this GameObject go, Vector3 position)
    {
        go.transform.position = position;
    }

    // The first component of go that implements T.
    public static T GetInterface<T>(this GameObject go) where T : class
    {
        return go.GetComponents<Component>().OfType<T>().FirstOrDefault();
    }

    // Every component of go and its children (active or not) that implements T.
    public static T[] GetInterfaces<T>(this GameObject go) where T : class
    {
        return go.GetComponentsInChildren<Component>(true).OfType<T>().ToArray();
    }
    #endregion

    #region Transform
    public static void DestroyAllChildren(this Transform trans)
    {
        foreach (Transform child in trans.Cast<Transform>().ToList())
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static void DestroyAllChildrenImmediate(this Transform trans)
    {
        foreach (Transform child in trans.Cast<Transform>().ToList())
        {
            UnityEngine.Object.DestroyImmediate(child.gameObject);
        }
    }

    // Puts trans and everything below it on the named layer (the layer a camera draws: "Character" for the views).
    public static void SetAllChildLayer(this Transform trans, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        foreach (Transform t in trans.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }

    // Shows a view (a hero, pet or mount) on the named layer: its renderers are drawn again. The view's scripts run
    // on while it is hidden, unlike SetActive(false).
    public static void ShowGameObject(this Transform trans, string layerName)
    {
        trans.SetAllChildLayer(layerName);
        foreach (Renderer renderer in trans.GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = true;
        }
    }

    public static void HideGameObject(this Transform trans)
    {
        foreach (Renderer renderer in trans.GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = false;
        }
    }
    #endregion

    #region MonoBehaviour
    // The T on the object of the network view with this id; null if there is none.
    public static T GetComponentByViewID<T>(this Component self, uLink.NetworkViewID viewID)
    {
        foreach (uLink.NetworkView view in UnityEngine.Object.FindObjectsOfType<uLink.NetworkView>())
        {
            if (view.viewID == viewID)
            {
                return view.GetComponent<T>();
            }
        }
        return default(T);
    }

    public static T GetComponentByViewID<T>(this uLink.NetworkViewID viewID, Component self)
    {
        return GetComponentByViewID<T>(self, viewID);
    }

    // Waits the given seconds of real time, whatever Time.timeScale is.
    public static IEnumerator WaitForRealSeconds(this MonoBehaviour mb, float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }

    // A number of stars or levels in Chinese numerals (3 -> "三", 12 -> "十二"), as the unlock tips show it.
    public static string Num2NumCode(this MonoBehaviour mb, int num)
    {
        const string digits = "零一二三四五六七八九";
        if (num < 0 || num >= 100)
        {
            return num.ToString();
        }
        if (num < 10)
        {
            return digits[num].ToString();
        }
        string tens = num / 10 == 1 ? "十" : digits[num / 10] + "十";
        return num % 10 == 0 ? tens : tens + digits[num % 10];
    }

    // Runs the routine on mb through SparkCoroutineManager (which also waits for the SparkCoroutines it yields).
    public static Coroutine StartSparkCoroutine(this MonoBehaviour mb, IEnumerator routine)
    {
        return mb.StartCoroutine(SparkCoroutineManager.Run(routine));
    }

    public static Coroutine StartSparkCoroutine(this MonoBehaviour mb, Func<IEnumerator> routine)
    {
        return mb.StartSparkCoroutine(routine());
    }

    // Posts a NotificationCenter notification from sender.
    public static void postNotification(this object sender, string name, object data = null)
    {
        NotificationCenter.DefaultCenter().PostNotification(sender, name, data);
    }
    #endregion

    #region List
    // A random element; the default value when the list is empty.
    public static T PickRandom<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    // A random element other than exclude; the default value when there is none.
    public static T PickRandomExclude<T>(this IList<T> list, T exclude)
    {
        if (list == null)
        {
            return default(T);
        }
        return list.Where(item => !EqualityComparer<T>.Default.Equals(item, exclude)).ToList().PickRandom();
    }
    #endregion

    #region Time
    // Unix time (seconds since 1970-01-01 UTC). A local time is turned to UTC first; other times are taken as UTC,
    // as ClientTime.Now and FromUnixTime are.
    public static long DataTime2UnixTime(this DateTime time)
    {
        if (time.Kind == DateTimeKind.Local)
        {
            time = time.ToUniversalTime();
        }
        return (long)Math.Floor((time - UnixEpoch).TotalSeconds);
    }

    public static int toUnixtimestamp(this DateTime time)
    {
        return (int)time.DataTime2UnixTime();
    }

    // The UTC time of a unix time; the receiver is not used (callers write DateTime.MinValue.FromUnixTime(t)).
    public static DateTime FromUnixTime(this DateTime ignored, long unixTime)
    {
        return UnixEpoch.AddSeconds(unixTime);
    }
    #endregion
}
