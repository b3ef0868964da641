// Stand-in for UnityEngine.EventSystems: pointer event data and the handler interfaces, with the host's pointer (a
// click or a drag on an object) delivered to the handlers as Unity's input module does.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        // How far the pointer moved since the last event.
        public Vector2 delta;
        // The camera of the canvas the press landed on; null on an overlay canvas.
        public Camera pressEventCamera { get; internal set; }

        internal Vector2 m_PressPosition;
        internal GameObject m_Press, m_Drag;
        internal bool m_Dragging, m_EligibleForClick;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine
{
    public static partial class Host
    {
        // Pixels the pointer must move from the press before a drag begins.
        const float k_DragThreshold = 10f;

        // A tap on target at the mouse position: pointer down, up, then click. False if the pointer cannot reach it
        // (see Reachable).
        public static bool Click(GameObject target)
        {
            if (!Reachable(target)) return false;
            Release(Press(target, Input.mousePosition), target);
            return true;
        }

        // Presses target at from, moves to to in steps (a frame each, the mouse following), and releases there.
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, int steps)
        {
            if (!Reachable(target)) return false;
            SetMouse(from, true);
            Frame();
            PointerEventData data = Press(target, from);
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
                SetMouse(p, true);
                Frame();
                data.delta = p - data.position;
                data.position = p;
                if (data.m_Drag == null) continue;
                if (!data.m_Dragging)
                {
                    if ((p - data.m_PressPosition).magnitude < k_DragThreshold) continue;
                    Execute<IBeginDragHandler>(data.m_Drag, h => h.OnBeginDrag(data));
                    data.m_Dragging = true;
                }
                if (data.m_Press != data.m_Drag)
                {
                    // The press turned into a drag elsewhere: its object gets no click.
                    Execute<IPointerUpHandler>(data.m_Press, h => h.OnPointerUp(data));
                    data.m_EligibleForClick = false;
                    data.m_Press = null;
                }
                Execute<IDragHandler>(data.m_Drag, h => h.OnDrag(data));
            }
            SetMouse(to, false);
            Frame();
            data.delta = Vector2.zero;
            Release(data, target);
            return true;
        }

        // Whether a pointer can reach target: active, under no CanvasGroup that lets pointers through, at no scale 0
        // (itself or a parent), and not wholly off its canvas.
        public static bool Reachable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return false;
                if (t.localScale.x == 0f || t.localScale.y == 0f) return false;
            }
            return OnCanvas(target.transform);
        }

        // Whether some of t's rect (its point, where it has no size) lies on the rect of the canvas it is under.
        static bool OnCanvas(Transform t)
        {
            var canvas = t.GetComponentInParent<Canvas>();
            var area = canvas == null ? null : canvas.transform as RectTransform;
            if (area == null) return true;
            Rect r = t is RectTransform rt ? rt.rect : new Rect();
            Vector3 a = area.InverseTransformPoint(t.TransformPoint(new Vector3(r.xMin, r.yMin, 0f)));
            Vector3 b = area.InverseTransformPoint(t.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)));
            Rect screen = area.rect;
            return Math.Max(a.x, b.x) >= screen.xMin && Math.Min(a.x, b.x) <= screen.xMax
                && Math.Max(a.y, b.y) >= screen.yMin && Math.Min(a.y, b.y) <= screen.yMax;
        }

        static PointerEventData Press(GameObject target, Vector2 position)
        {
            var canvas = target.GetComponentInParent<Canvas>();
            var data = new PointerEventData { position = position, m_PressPosition = position, m_EligibleForClick = true };
            data.pressEventCamera = canvas != null ? canvas.worldCamera : null;
            data.m_Press = Execute<IPointerDownHandler>(HandlerOf<IPointerDownHandler>(target), h => h.OnPointerDown(data))
                ?? HandlerOf<IPointerClickHandler>(target);
            data.m_Drag = HandlerOf<IDragHandler>(target);
            return data;
        }

        // Up on the pressed object, a click if the release is over the object that took the press, then the drag's end.
        static void Release(PointerEventData data, GameObject over)
        {
            Execute<IPointerUpHandler>(data.m_Press, h => h.OnPointerUp(data));
            if (data.m_EligibleForClick && data.m_Press != null && data.m_Press == HandlerOf<IPointerClickHandler>(over))
                Execute<IPointerClickHandler>(data.m_Press, h => h.OnPointerClick(data));
            if (data.m_Dragging) Execute<IEndDragHandler>(data.m_Drag, h => h.OnEndDrag(data));
        }

        // The nearest object, going up from target, with a live handler of T.
        static GameObject HandlerOf<T>(GameObject target) where T : class
        {
            for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.m_Components)
                    if (c is T && Live(c)) return t.gameObject;
            return null;
        }

        static bool Live(Component c) { return !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled); }

        // Calls every live handler of T on go, reporting a handler's exception as Unity does; returns go.
        static GameObject Execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null) return null;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is T handler) || !Live(c)) continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return go;
        }
    }
}
