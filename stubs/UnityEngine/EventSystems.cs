// Stand-in for the game engine's UI event system (UnityEngine.EventSystems): pointer handler
// interfaces and the host's hooks to press, drag and release an object.
using System;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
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

            PointerEventData data = new PointerEventData();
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
