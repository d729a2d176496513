using System.Collections.Generic;
using UnityEngine;

// What a NotificationCenter observer receives.
public class Notification
{
    public object sender;
    public string name;
    public object data;

    public Notification(object sender, string name, object data)
    {
        this.sender = sender;
        this.name = name;
        this.data = data;
    }
}

// The second event bus (battle HUD and tasks): observers register for a name, and a notification of that name
// calls the observer's method of the same name with the Notification. Destroyed observers are dropped.
public class NotificationCenter
{
    private static readonly NotificationCenter own = new NotificationCenter();

    public static NotificationCenter Default
    {
        get
        {
            return own;
        }
    }

    public static NotificationCenter DefaultCenter()
    {
        return own;
    }

    private readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public void AddObserver(Component observer, string name)
    {
        lock (observers)
        {
            List<Component> list;
            if (!observers.TryGetValue(name, out list))
            {
                list = new List<Component>();
                observers.Add(name, list);
            }
            if (!list.Contains(observer))
            {
                list.Add(observer);
            }
        }
    }

    public void PostNotification(object sender, string name, object data)
    {
        List<Component> targets;
        lock (observers)
        {
            List<Component> list;
            if (!observers.TryGetValue(name, out list))
            {
                return;
            }
            list.RemoveAll(o => o == null);
            targets = new List<Component>(list);
        }

        Notification notification = new Notification(sender, name, data);
        foreach (Component observer in targets)
        {
            if (observer != null)
            {
                ListenerCall.Invoke(observer, name, notification);
            }
        }
    }
}
