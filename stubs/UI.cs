// Stand-in for Unity's UI (Canvas, CanvasGroup, UnityEngine.UI Image and Slider, UnityEvent),
// TextMeshPro (TMPro) and the event system (UnityEngine.EventSystems): their state, and the event
// system's raycast and pointer-down over the graphics of canvases.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    /// <summary>Value in 0..1.</summary>
    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float _value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float value
        {
            get => _value;
            set
            {
                // This stub always clamps to 0..1 and has no minValue or maxValue; Unity's Slider
                // clamps to its minValue..maxValue and rounds when wholeNumbers is set.
                float clamped = Mathf.Clamp01(value);
                if (clamped == _value) return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp01(input);
    }
}

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>value -1 means nothing chosen.</summary>
    public class TMP_Dropdown : MonoBehaviour
    {
        /// <summary>
        /// In this stub this is a plain field, so setting it neither clamps to the options, raises
        /// onValueChanged nor refreshes the caption, as TMP_Dropdown's value property does.
        /// </summary>
        public int value;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>The active graphics of canvases under the point, topmost (drawn last) first,
        /// skipping those under a CanvasGroup that blocks no raycasts.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (Graphic graphic in Engine.FindAll<Graphic>())
            {
                // Here any enabled graphic can be hit; Unity's GraphicRaycaster also skips
                // graphics whose raycastTarget is off and sorts hits by depth rather than by find
                // order.
                if (!graphic.enabled || graphic.rectTransform == null || !Raycastable(graphic.transform)) continue;
                graphic.rectTransform.ScreenRect(out Vector2 min, out Vector2 max);
                Vector2 p = eventData.position;
                if (p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y)
                    raycastResults.Insert(0, new RaycastResult { gameObject = graphic.gameObject });
            }
        }

        static bool Raycastable(Transform t)
        {
            bool onCanvas = false;
            for (; t is not null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return false;
                onCanvas |= t.GetComponent<Canvas>() != null;
            }
            return onCanvas;
        }

        /// <summary>OnPointerDown goes to the first handler on the topmost hit or its parents.</summary>
        internal void PointerDown(Vector2 position)
        {
            var data = new PointerEventData(this) { position = position };
            var hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            if (hits.Count == 0) return;
            for (Transform t = hits[0].gameObject.transform; t is not null; t = t.parent)
            {
                IPointerDownHandler handler = t.GetComponent<IPointerDownHandler>();
                if (handler == null) continue;
                Engine.Guard(() => handler.OnPointerDown(data));
                return;
            }
        }
    }
}
