// Stand-in for the Unity engine's UI and events (not Unity's code): graphics store what the game
// writes; a Button's onClick calls its listeners, the persistent ones set by the host included.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public object argument;
    }

    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>Host: a call set in the inspector, kept across Instantiate with its target
        /// pointed at the copy.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>Host: a call set in the inspector with a fixed argument.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });
        }

        protected void InvokePersistent(object dynamicArgument)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object arg = call.hasArgument ? call.argument : dynamicArgument;
                var method = call.target.GetType().GetMethod(call.methodName, arg == null ? Type.EmptyTypes : new[] { arg.GetType() })
                    ?? call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes);
                if (method == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                try { method.Invoke(call.target, method.GetParameters().Length == 0 ? null : new[] { arg }); }
                catch (System.Reflection.TargetInvocationException e) { Host.Fail(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        /// <summary>
        /// Nothing in this stub invokes onClick on a click or checks interactable; in Unity, a
        /// pointer click on an active, interactable Button invokes it.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// A plain field in this stub, so setting isOn invokes nothing; in Unity, isOn is a
        /// property whose setter invokes onValueChanged when the value changes.
        /// </summary>
        public bool isOn;
    }

    public class BaseMeshEffect : MonoBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Vector2 effectDistance = new Vector2(1, -1);
    }

    public class Outline : Shadow { }
}
