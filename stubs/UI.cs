// Stand-in for Unity's UnityEngine.UI: Graphic, Text, Image, RawImage, Button, Toggle, Slider, Canvas, CanvasRenderer (state only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        float _value;
        /// <summary>
        /// Unity re-clamps value when minValue or maxValue changes; this stub does not, so value
        /// can lie outside a narrowed range.
        /// </summary>
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public float value { get => _value; set => _value = Mathf.Clamp(value, minValue, maxValue); }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasRenderer : Component
    {
        float _alpha = 1f;
        public void SetAlpha(float alpha) => _alpha = alpha;
        public float GetAlpha() => _alpha;
    }
}
