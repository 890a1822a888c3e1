// Stand-in of the Unity engine's UI widgets (UnityEngine.UI): plain holders of what the scripts
// set. A Button's onClick, a Toggle's onValueChanged and an InputField's onValueChanged call the
// script methods that a layout binds to them; a Slider keeps its value within its range; a Toggle
// in a ToggleGroup turns the group's other toggles off.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize() { }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (on && group != null)
                    foreach (GameObject go in EngineLoop.AllObjects())
                    {
                        Toggle other = go.GetComponent<Toggle>();
                        if (other != null && other != this && other.group == group && go.activeInHierarchy) other.isOn = false;
                    }
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Slider : Selectable
    {
        float min, max = 1, current;

        public float minValue { get { return min; } set { min = value; this.value = current; } }

        public float maxValue { get { return max; } set { max = value; this.value = current; } }

        public float value
        {
            get { return current; }
            set { current = Math.Max(min, Math.Min(max, value)); }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string current = "";

        public string text
        {
            get { return current; }
            set
            {
                value = value ?? "";
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(current);
            }
        }
    }
}
