// Stand-in for the Unity engine: UI components, the event system and UnityEvent (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }

        // Instantiate's copy: listeners on objects inside the copied hierarchy are moved to their copies.
        internal UnityEvent CloneFor(Dictionary<Object, Object> map)
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (var call in calls)
                e.calls.Add(call.Target is Object o && map.TryGetValue(o, out var copy)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), copy, call.Method)
                    : call);
            return e;
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// This stub only stores the object, whereas Unity also sends deselect and select events to
        /// the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        // As in Unity, setting a new value raises onValueChanged; setting the same value does not.
        float current;
        /// <summary>
        /// Unlike Unity's Slider, which clamps the value to minValue..maxValue (0 to 1 by default),
        /// this stub stores any float as given.
        /// </summary>
        public float value
        {
            get => current;
            set
            {
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// Setting isOn raises no event here, unlike Unity's Toggle, which invokes onValueChanged
        /// when the value changes.
        /// </summary>
        public bool isOn { get; set; }
    }
}
