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

    /// <summary>Shows a sprite; fillAmount is kept between 0 and 1 as Unity does.</summary>
    public class Image : Graphic
    {
        float mFillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => mFillAmount; set => mFillAmount = Math.Clamp(value, 0f, 1f); }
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

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>A slider between minValue and maxValue; setting value clamps it and, if it changed, fires onValueChanged.</summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float mValue;
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => mValue;
            set
            {
                float v = Math.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
                if (v == mValue) return;
                mValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
