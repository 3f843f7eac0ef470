// Stand-in for UnityEngine.Events and UnityEngine.UI: events with listeners, and UI controls that
// hold their values and raise their events (Button.onClick, Toggle, Dropdown, InputField). Nothing
// is drawn. Written from the game scripts' calls; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public abstract class UnityEventBase
    {
        /// <summary>A copy made by Instantiate takes the listeners that the scene set, with their targets mapped.</summary>
        internal virtual void CopyFrom(UnityEventBase src, Func<Delegate, Delegate> map) { }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => m_calls.Add(a);
        public void RemoveListener(UnityAction a) => m_calls.Remove(a);
        public void RemoveAllListeners() => m_calls.Clear();
        public int ListenerCount => m_calls.Count;
        public void Invoke() { foreach (var c in m_calls.ToArray()) c(); }
        internal override void CopyFrom(UnityEventBase src, Func<Delegate, Delegate> map) { foreach (var c in ((UnityEvent)src).m_calls) m_calls.Add((UnityAction)map(c)); }
    }

    public class UnityEvent<T> : UnityEventBase
    {
        readonly List<UnityAction<T>> m_calls = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> a) => m_calls.Add(a);
        public void Invoke(T v) { foreach (var c in m_calls.ToArray()) c(v); }
        internal override void CopyFrom(UnityEventBase src, Func<Delegate, Delegate> map) { foreach (var c in ((UnityEvent<T>)src).m_calls) m_calls.Add((UnityAction<T>)map(c)); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// A plain field that stays null until set, unlike Unity, whose Graphic.material falls back
        /// to a default material.
        /// </summary>
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = "";
        /// <summary>
        /// Gives the shown text, unlike Unity, whose ToString gives the object's name and type.
        /// </summary>
        public override string ToString() => text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        /// <summary>True when a player could press it now.</summary>
        public bool IsInteractable() => interactable && enabled && gameObject.activeInHierarchy;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>A player's tap: ignored while the button cannot be pressed.</summary>
        public bool Press()
        {
            if (!IsInteractable()) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_isOn;
        public bool isOn
        {
            get => m_isOn;
            set { if (m_isOn == value) return; m_isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        internal override void CopyFieldsFrom(Component src, Dictionary<Object, Object> map)
        {
            base.CopyFieldsFrom(src, map);
            options = ((Dropdown)src).options.ConvertAll(o => new OptionData(o.text));
        }
        int m_value;
        public int value
        {
            get => m_value;
            set
            {
                var v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == m_value) return;
                m_value = v; onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public string text = "";
        /// <summary>A player types the text and leaves the field.</summary>
        public void Type(string s) { text = s; onEndEdit.Invoke(s); }
    }

    public class CanvasScaler : Behaviour { }

    public class RectOffset { public int left, right, top, bottom; }
    public class GridLayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();
        public Vector2 spacing;
        public Vector2 cellSize;
    }
}
