// Replacements for the two third-party scripts that the game calls and src/ does not hold,
// written from their callers: NotificationCenter (an observer registry that sends each
// notification's name as a message to its observers) and GlitchEffect (a camera image effect;
// only its switch and intensity are kept).
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : MonoBehaviour
{
    static NotificationCenter defaultCenter;
    readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public class Notification
    {
        public Component sender;
        public string name;

        public Notification(Component aSender, string aName)
        {
            sender = aSender;
            name = aName;
        }
    }

    public static NotificationCenter DefaultCenter
    {
        get
        {
            if (defaultCenter == null)
            {
                defaultCenter = new GameObject("Default Notification Center").AddComponent<NotificationCenter>();
            }
            return defaultCenter;
        }
    }

    public void AddObserver(Component observer, string name)
    {
        List<Component> list;
        if (!observers.TryGetValue(name, out list))
        {
            list = new List<Component>();
            observers[name] = list;
        }
        if (!list.Contains(observer)) list.Add(observer);
    }

    public void PostNotification(Component aSender, string aName)
    {
        PostNotification(new Notification(aSender, aName));
    }

    public void PostNotification(Notification aNotification)
    {
        List<Component> list;
        if (!observers.TryGetValue(aNotification.name, out list)) return;
        list.RemoveAll(observer => observer == null);
        foreach (Component observer in list.ToArray())
        {
            if (observer != null) Host.SendMessage(observer.gameObject, aNotification.name, aNotification);
        }
    }
}

public class GlitchEffect : MonoBehaviour
{
    public float intensity;
}
