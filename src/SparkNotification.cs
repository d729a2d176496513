using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// What a SparkNotification listener receives: who posted and the posted value.
public class SparkEvent
{
    public object sender;
    public object arg;
}

// The event bus of the game: listeners register for a key (an object, a string or an EvtType), and PostEvent
// calls the named method on every listener of that key. Listeners whose object was destroyed are dropped.
public class SparkNotification
{
    private static readonly SparkNotification own = new SparkNotification();

    public static SparkNotification Instance
    {
        get
        {
            return own;
        }
    }

    private readonly Dictionary<object, List<object>> listeners = new Dictionary<object, List<object>>();

    public void AddListener(object listener, object key)
    {
        lock (listeners)
        {
            List<object> list;
            if (!listeners.TryGetValue(key, out list))
            {
                list = new List<object>();
                listeners.Add(key, list);
            }
            if (!list.Contains(listener))
            {
                list.Add(listener);
            }
        }
    }

    public void Post(object sender, object key, string methodName, object arg)
    {
        List<object> targets;
        lock (listeners)
        {
            List<object> list;
            if (!listeners.TryGetValue(key, out list))
            {
                return;
            }
            list.RemoveAll(IsDestroyed);
            targets = new List<object>(list);
        }

        SparkEvent evt = new SparkEvent { sender = sender, arg = arg };
        foreach (object listener in targets)
        {
            if (!IsDestroyed(listener))
            {
                ListenerCall.Invoke(listener, methodName, evt);
            }
        }
    }

    internal static bool IsDestroyed(object listener)
    {
        UnityEngine.Object obj = listener as UnityEngine.Object;
        return listener == null || (!ReferenceEquals(obj, null) && obj == null);
    }
}

public static class SparkNotificationExtension
{
    // Calls methodName on every listener of key: with a SparkEvent {sender, arg} when the method takes one
    // parameter, without it when the method takes none.
    public static void PostEvent(this object sender, object key, string methodName, object arg = null)
    {
        SparkNotification.Instance.Post(sender, key, methodName, arg);
    }
}

// Calls a listener's method by name for both event buses (SparkNotification, NotificationCenter): public, private
// and inherited methods count, as with Unity's messages; a listener without the method is skipped.
internal static class ListenerCall
{
    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private static readonly Dictionary<(Type, string, Type), MethodInfo[]> cache = new Dictionary<(Type, string, Type), MethodInfo[]>();

    public static void Invoke(object listener, string methodName, object evt)
    {
        MethodInfo[] found = Find(listener.GetType(), methodName, evt.GetType());
        try
        {
            if (found[0] != null)
            {
                found[0].Invoke(listener, new object[] { evt });
            }
            else if (found[1] != null)
            {
                found[1].Invoke(listener, null);
            }
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    // [0]: the method taking the event, [1]: the method taking nothing.
    private static MethodInfo[] Find(Type type, string methodName, Type evtType)
    {
        var key = (type, methodName, evtType);
        lock (cache)
        {
            MethodInfo[] found;
            if (cache.TryGetValue(key, out found))
            {
                return found;
            }
            found = new MethodInfo[2];
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != methodName)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && found[0] == null && ps[0].ParameterType.IsAssignableFrom(evtType))
                    {
                        found[0] = m;
                    }
                    else if (ps.Length == 0 && found[1] == null)
                    {
                        found[1] = m;
                    }
                }
            }
            cache.Add(key, found);
            return found;
        }
    }
}
