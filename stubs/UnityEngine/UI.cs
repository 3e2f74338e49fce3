// Stand-in for Unity's events, uGUI, event system and TextMesh Pro (the host program, not rebuilt):
// state and events only, no rendering and no mouse.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>Instantiate's copy: the listeners that call into the copied tree, pointed at the copies.</summary>
        internal UnityEventBase CloneInto(UnityEventBase fresh, IDictionary<object, object> map)
        {
            fresh = fresh ?? (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in listeners)
            {
                if (d.Target != null && map.TryGetValue(d.Target, out var target)) fresh.listeners.Add(Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return fresh;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c) return c;
                }
                return null;
            }
        }
    }

    public class Text : Graphic
    {
        string content = "";
        readonly List<UnityAction> dirtyVertices = new List<UnityAction>();

        /// <summary>A change calls the dirty-vertices callbacks.</summary>
        public string text
        {
            get { return content; }
            set
            {
                if (content == value) return;
                content = value;
                foreach (var a in dirtyVertices.ToArray()) a();
            }
        }

        public void RegisterDirtyVerticesCallback(UnityAction action) { dirtyVertices.Add(action); }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        public bool isOn
        {
            get { return on; }
            set { if (on != value) { on = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float current;

        public float value
        {
            get { return current; }
            // Unlike Unity, the value is not clamped to a minimum and maximum (there are none
            // here), so any float is stored and passed to the listeners.
            set { if (current != value) { current = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int current;

        public int value
        {
            get { return current; }
            // Unlike Unity, which clamps the index to the options list, any int is stored and
            // reported, even with no options.
            set { if (current != value) { current = value; onValueChanged.Invoke(value); } }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    /// <summary>For the scene's drag wiring: calls its listeners when a drag begins, moves and ends.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        /// <summary>
        /// Unity's EventTrigger holds a list of entries keyed by event type; here there is one
        /// fixed event per drag phase, and nothing routes pointer input to them, so callers invoke
        /// OnBeginDrag, OnDrag and OnEndDrag themselves.
        /// </summary>
        public TriggerEvent beginDrag = new TriggerEvent();
        public TriggerEvent drag = new TriggerEvent();
        public TriggerEvent endDrag = new TriggerEvent();

        public void OnBeginDrag(PointerEventData eventData) { beginDrag.Invoke(eventData); }
        public void OnDrag(PointerEventData eventData) { drag.Invoke(eventData); }
        public void OnEndDrag(PointerEventData eventData) { endDrag.Invoke(eventData); }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
