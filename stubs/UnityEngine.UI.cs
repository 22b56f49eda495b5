// Stand-in for Unity's UI library (UnityEngine.UI), written for this project from the calls the game
// makes. It is not Unity's UI itself: nothing is drawn or laid out; the components hold their values.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI components that draw something: colour, raycast flag and RectTransform.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Legacy UI text.</summary>
    public class Text : Graphic
    {
        string mText = "";
        public virtual string text { get => mText; set => mText = value ?? ""; }
    }

    /// <summary>A UI control the player can use while interactable.</summary>
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    /// <summary>A slider between 0 and maxValue; setting value clamps it and, if it changed, fires onValueChanged.</summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float mValue;
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => mValue;
            set
            {
                float v = Math.Clamp(value, Math.Min(0f, maxValue), Math.Max(0f, maxValue));
                if (v == mValue) return;
                mValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
