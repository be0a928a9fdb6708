// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: the widgets' state and events, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new();
        protected void InvokeAll(params object[] args)
        {
            foreach (var d in listeners.ToList()) d.DynamicInvoke(args);
        }
        // Listeners bound to a component's method follow the copy; other (runtime) listeners are not copied, as in Unity.
        internal UnityEventBase CloneFor(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in listeners.Where(d => d.Target is Object))
                copy.listeners.Add(Delegate.CreateDelegate(d.GetType(), remap(d.Target), d.Method));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => InvokeAll();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem
    {
        public static EventSystem current { get; } = new();
        // The Player clicks UI by name, never with the pointer, so the pointer is never over it.
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string value = "";
        public virtual string text { get => value; set => this.value = value ?? ""; }
    }

    public class Image : Graphic { }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new();
        bool state;
        public bool isOn
        {
            get => state;
            set { if (state == value) return; state = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new();
        float current, min, max = 1;
        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        // Clamped to minValue..maxValue; onValueChanged only when the value changes.
        public float value
        {
            get => current;
            set
            {
                var v = Mathf.Clamp(value, min, max);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
        public void SetValueWithoutNotify(float input) => current = Mathf.Clamp(input, min, max);
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new();
        string value = "";
        /// <summary>
        /// Setting text raises no event, whereas Unity's InputField.text setter raises
        /// onValueChanged.
        /// </summary>
        public string text { get => value; set => this.value = value ?? ""; }
    }

    public class Dropdown : Selectable
    {
        /// <summary>
        /// A plain field, so setting it neither clamps to the options nor raises an event. Unity's
        /// Dropdown.value does both.
        /// </summary>
        public int value;
    }
}
