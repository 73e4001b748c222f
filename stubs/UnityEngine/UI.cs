// Stand-in for the game engine's UI (UnityEngine.UI, Canvas, CanvasGroup) and its events
// (UnityEngine.Events): plain components that hold what the game sets. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners are called in the order they were added; a listener may add listeners.
    // As in the engine, listeners added by code are not copied by Instantiate: a clone starts empty.
    [System.Serializable]
    public class UnityEvent
    {
        private List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }

        // A control's value setter: only a change reaches the listeners.
        internal void Set(ref T0 field, T0 value)
        {
            if (!EqualityComparer<T0>.Default.Equals(field, value))
            {
                field = value;
                Invoke(value);
            }
        }
    }
}

namespace UnityEngine
{
    public class Canvas : MonoBehaviour
    {
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : MonoBehaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get
            {
                return transform as RectTransform;
            }
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    // The host clicks a button with onClick.Invoke() when it is active and interactable.
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        [SerializeField]
        private string m_Text = string.Empty;

        public string text
        {
            get
            {
                return m_Text;
            }
            set
            {
                onValueChanged.Set(ref m_Text, value == null ? string.Empty : value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        [SerializeField]
        private int m_Value;

        public int value
        {
            get
            {
                return m_Value;
            }
            set
            {
                onValueChanged.Set(ref m_Value, value);
            }
        }
    }

    public class Slider : Selectable
    {
        public float minValue = 0f;
        public float maxValue = 1f;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        [SerializeField]
        private float m_Value;

        public float value
        {
            get
            {
                return m_Value;
            }
            set
            {
                float newValue = Mathf.Clamp(value, minValue, maxValue);
                onValueChanged.Set(ref m_Value, wholeNumbers ? Mathf.Round(newValue) : newValue);
            }
        }
    }
}
