// Stand-in for the game engine's UI event system (UnityEngine.EventSystems): pointer handler
// interfaces, EventTrigger entries, and the host's hooks to press, drag and release an object.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        PointerDown,
        PointerUp,
        Drag
    }

    // Calls the callbacks of its entries whose eventID matches the pointer event it receives.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerDown;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Execute(EventTriggerType.Drag, eventData);
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }

    // Host hooks: each sends its event to the enabled handlers on the target, or, when the target
    // has none, on its nearest parent that has one. Nothing happens for an inactive target.
    public class EventSystem : MonoBehaviour
    {
        public static void Press(GameObject target, Vector2 position)
        {
            Send<IPointerDownHandler>(target, position, (handler, data) => handler.OnPointerDown(data));
        }

        public static void Drag(GameObject target, Vector2 position)
        {
            Send<IDragHandler>(target, position, (handler, data) => handler.OnDrag(data));
        }

        public static void Release(GameObject target, Vector2 position)
        {
            Send<IPointerUpHandler>(target, position, (handler, data) => handler.OnPointerUp(data));
        }

        private static void Send<T>(GameObject target, Vector2 position, Action<T, PointerEventData> call) where T : class
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }

            PointerEventData data = new PointerEventData(null);
            data.position = position;

            for (Transform node = target.transform; node != null; node = node.parent)
            {
                bool handled = false;
                foreach (MonoBehaviour behaviour in node.gameObject.GetComponents<MonoBehaviour>())
                {
                    T handler = behaviour as T;
                    if (handler != null && behaviour.enabled)
                    {
                        call(handler, data);
                        handled = true;
                    }
                }
                if (handled)
                {
                    return;
                }
            }
        }
    }
}
