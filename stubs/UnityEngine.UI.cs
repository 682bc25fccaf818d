/*
 * Stand-in for Unity's UI (UnityEngine.UI): plain components that hold what the code sets. A button
 * raises onClick when clicked, and setting a slider's value clamps it, rounds it when whole and
 * raises onValueChanged; nothing is drawn or laid out.
 */
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public sealed class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced
        }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
    }

    public class Selectable : Behaviour
    {
        public Graphic targetGraphic { get; set; }
    }

    public sealed class Button : Selectable
    {
        public sealed class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new();
    }

    public sealed class Slider : Selectable
    {
        public sealed class SliderEvent : UnityEvent<float>
        {
        }

        private float _value;

        public SliderEvent onValueChanged { get; } = new();
        /// <summary>
        /// In this stub, changing minValue or maxValue leaves the current value as it was. Unity's
        /// slider re-sets its value inside the new range, which can raise onValueChanged.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }

        public float value
        {
            get => _value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float next = System.Math.Clamp(input, minValue, maxValue);
            if (wholeNumbers)
            {
                next = System.MathF.Round(next);
            }
            if (next == _value)
            {
                return;
            }
            _value = next;
            if (notify)
            {
                onValueChanged.Invoke(next);
            }
        }
    }

    public sealed class LayoutElement : Behaviour
    {
        public bool ignoreLayout { get; set; }
        public float minHeight { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public sealed class VerticalLayoutGroup : Behaviour
    {
        public float spacing { get; set; }
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
        public bool childForceExpandHeight { get; set; } = true;
    }

    public sealed class ContentSizeFitter : Behaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode verticalFit { get; set; }
    }

    public sealed class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
    }

    public sealed class RectMask2D : Behaviour
    {
    }

    public sealed class CanvasScaler : Behaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize
        }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; }
    }

    public sealed class GraphicRaycaster : Behaviour
    {
    }
}
