// Stand-in for Unity's engine API (headless): the uGUI widgets (UnityEngine.UI) as plain state holders with their events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    // Toggles whose parent carries a ToggleGroup (or whose group field points at one) form one group:
    // turning one on turns the others off; unless allowSwitchOff, the last one on cannot be turned off
    // (a tap on it sends onValueChanged(true) again, as in Unity).
    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
        internal List<Toggle> linked = new List<Toggle>(); // toggles that named this group in their group field
        internal override void AfterClone() => linked = new List<Toggle>();

        internal List<Toggle> Members()
        {
            var list = new List<Toggle>();
            foreach (var t in transform.children)
            {
                var tg = t.GetComponent<Toggle>();
                if (tg != null && (tg.group is null || ReferenceEquals(tg.group, this))) list.Add(tg);
            }
            foreach (var tg in linked) if (tg != null && ReferenceEquals(tg.group, this) && !list.Contains(tg)) list.Add(tg);
            return list;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool on;

        ToggleGroup Group => group != null ? group : transform?.parent?.GetComponent<ToggleGroup>();

        // Fires onValueChanged only when the value changes.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                var g = Group;
                if (g != null && ReferenceEquals(g, group) && !g.linked.Contains(this)) g.linked.Add(this);
                if (g != null && !value && !g.allowSwitchOff)
                {
                    bool othersOn = false;
                    foreach (var t in g.Members()) if (t != this && t.on) othersOn = true;
                    // As Unity's Toggle: a tap on the one toggle on stays on and still sends onValueChanged(true).
                    if (!othersOn) { onValueChanged.Invoke(true); return; }
                }
                on = value;
                if (g != null && value)
                    foreach (var t in g.Members()) if (t != this && t.on) t.isOn = false;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float min, max = 1, val;

        public float minValue { get => min; set { min = value; Set(val); } }
        public float maxValue { get => max; set { max = value; Set(val); } }
        // Clamped to [minValue, maxValue]; fires onValueChanged only when it changes.
        public float value { get => val; set => Set(value); }

        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (v == val) return;
            val = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        int val;

        public void ClearOptions() { options.Clear(); val = 0; }
        public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); }

        // Clamped to the options; fires onValueChanged only when it changes.
        public int value
        {
            get => val;
            set
            {
                var v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == val) return;
                val = v;
                onValueChanged.Invoke(v);
            }
        }

        internal override void AfterClone()
        {
            var copy = new List<OptionData>();
            foreach (var o in options) copy.Add(new OptionData(o.text));
            options = copy;
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        string val = "";

        public string text { get => val; set => val = value ?? ""; }
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
