// Stand-in for Unity's UI (UnityEngine.UI, the canvas and canvas group): components that hold their state; nothing is
// drawn and nothing is laid out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        // False: pointers pass through this object and everything under it (see Host.Click).
        public bool blocksRaycasts = true;
    }

    public class Canvas : Behaviour
    {
        // The camera a screen-space-camera canvas is seen through; null for an overlay canvas, drawn in screen pixels.
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        // Where the ray through screenPoint meets the rectangle's plane; with no camera the ray goes straight into the
        // screen from that pixel.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 from = cam == null ? new Vector3(screenPoint.x, screenPoint.y, -100f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 dir = cam == null ? Vector3.forward : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - from;
            Vector3 normal = rect.forward;
            float along = Vector3.Dot(normal, dir);
            if (Mathf.Abs(along) < 1e-6f) return false;
            float t = Vector3.Dot(normal, rect.position - from) / along;
            if (t < 0f) return false;
            worldPoint = from + dir * t;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public enum Type { Simple = 0, Filled = 3 }

        public Sprite sprite;
        // Filled: a bar that shows fillAmount of itself.
        public Type type;
        float m_FillAmount = 1f;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        // The stand-in's sprites carry no pixel size, so the rectangle keeps the size it has.
        public void SetNativeSize() { }
    }

    public class RawImage : Graphic { }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // The graphic the button shows: the Image on its own object.
        public Image image { get { return GetComponent<Image>(); } }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    // Drags move the content with the pointer along the allowed axes; there is no inertia and no elastic edge.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStart, m_ContentStart;

        RectTransform viewRect { get { return transform as RectTransform; } }

        // The pointer in the view's own plane and units.
        bool LocalPointer(PointerEventData eventData, out Vector2 local)
        {
            Vector3 world;
            bool hit = RectTransformUtility.ScreenPointToWorldPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out world);
            local = viewRect.InverseTransformPoint(world);
            return hit;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || content == null || !LocalPointer(eventData, out m_PointerStart)) return;
            m_ContentStart = content.anchoredPosition;
            m_Dragging = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 pointer;
            if (!m_Dragging || !isActiveAndEnabled || !LocalPointer(eventData, out pointer)) return;
            Vector2 target = m_ContentStart + (pointer - m_PointerStart);
            Vector2 old = content.anchoredPosition;
            if (!vertical) target.y = old.y;
            if (target == old) return;
            content.anchoredPosition = target;
            onValueChanged.Invoke(NormalizedPosition());
        }

        public void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

        // Nothing keeps moving after a drag, so there is nothing to stop.
        public void StopMovement() { }

        // How far the content is scrolled on each axis, 0 to 1 (0 where it fits in the view).
        Vector2 NormalizedPosition()
        {
            Rect view = viewRect.rect, c = content.rect;
            Vector2 min = content.anchoredPosition + new Vector2(c.xMin, c.yMin);
            return new Vector2(Scrolled(view.xMin - min.x, c.width - view.width), Scrolled(view.yMin - min.y, c.height - view.height));
        }

        static float Scrolled(float offset, float hidden) { return hidden <= 0f ? 0f : offset / hidden; }
    }
}
