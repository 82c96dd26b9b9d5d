// Stand-in for Unity's UI (UGUI: Canvas, UnityEngine.UI, events, EventSystems) and TextMeshPro (not served
// here, not rebuilt): the components and fields the plug-in sets, with Slider's and the events' rules.
// Nothing is laid out, drawn or clicked by a pointer; a click is onClick.Invoke().
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public bool pixelPerfect;
        public float scaleFactor = 1f;
        /// <summary>The outermost canvas among this one and its parents.</summary>
        public Canvas rootCanvas { get { Canvas root = this; for (Transform t = transform.parent; t != null; t = t.parent) root = t.GetComponent<Canvas>() ?? root; return root; } }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> calls = new();
        public void AddListener(Action call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (Action call in calls.ToArray()) call(); }
    }
    public class UnityEvent<T>
    {
        readonly List<Action<T>> calls = new();
        public void AddListener(Action<T> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T value) { foreach (Action<T> call in calls.ToArray()) call(value); }
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }
    }
    public sealed class EventTrigger : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new(1, 1, 1);
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }
    public sealed class Image : Graphic { }
    public sealed class RectMask2D : MonoBehaviour { }
    public sealed class GraphicRaycaster : MonoBehaviour { }
    public struct ColorBlock { public Color normalColor, highlightedColor; }
    public class Selectable : MonoBehaviour
    {
        public Graphic targetGraphic;
        public ColorBlock colors;
    }
    public sealed class Button : Selectable
    {
        public ButtonClickedEvent onClick { get; set; } = new();
        public sealed class ButtonClickedEvent : Events.UnityEvent { }
    }
    /// <summary>value is clamped to minValue..maxValue and raises onValueChanged when it changes.</summary>
    public sealed class Slider : Selectable
    {
        float current;
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged { get; set; } = new();
        public float value { get => current; set => Set(value, true); }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        /// <summary>
        /// wholeNumbers is ignored, and changing minValue or maxValue leaves value as it is;
        /// Unity's Slider rounds to whole numbers when asked and clamps value again when a bound
        /// changes.
        /// </summary>
        void Set(float input, bool notify) { input = Mathf.Clamp(input, minValue, maxValue); if (current == input) return; current = input; if (notify) onValueChanged.Invoke(input); }
        public sealed class SliderEvent : Events.UnityEvent<float> { }
    }
    public sealed class ScrollRect : MonoBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public bool horizontal = true;
        public MovementType movementType;
        public float scrollSensitivity = 1f, verticalNormalizedPosition;
        public RectTransform viewport, content;
    }
}

namespace TMPro
{
    public sealed class TMP_FontAsset : UnityEngine.Object { }
    public static class TMP_Settings { public static TMP_FontAsset defaultFontAsset { get; set; } }
    public enum TextOverflowModes { Overflow, Ellipsis, Truncate }
    public enum TextAlignmentOptions { TopLeft, TopRight, Center }
    public sealed class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
        public TMP_FontAsset font;
        public float fontSize = 36f;
        public bool enableWordWrapping = true;
        public TextOverflowModes overflowMode;
        public TextAlignmentOptions alignment;
    }
}
