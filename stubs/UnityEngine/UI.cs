// Stand-in for Unity's UI, events and event-system types: they hold their values, and a button's
// onClick runs its listeners when the host clicks it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var l in listeners.ToList())
            {
                l();
            }
        }
    }

    public class UnityEvent<T0, T1>
    {
        readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var l in listeners.ToList())
            {
                l(arg0, arg1);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current => Engine.All<EventSystem>().FirstOrDefault();

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stores the object: Unity's EventSystem also sends deselect to the old selection and
        /// select to the new one, so OnSelect is never reached through this stub.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Canvas : Behaviour
    {
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);

        public virtual void OnSelect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
    }
}
