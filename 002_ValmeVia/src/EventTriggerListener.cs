using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// UI input helper: the pointer events of the object it sits on go to the assigned delegates.
/// Assigning null removes a handler.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void PointerEventDataDelegate(PointerEventData eventData);

    public VoidDelegate onClick;
    public PointerEventDataDelegate onDragBeginPointerEventData;
    public PointerEventDataDelegate onDragPointerEventData;
    public PointerEventDataDelegate onDragEndPointerEventData;

    /// <summary>
    /// Returns the listener on go, adding one the first time.
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (onDragBeginPointerEventData != null)
        {
            onDragBeginPointerEventData(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (onDragPointerEventData != null)
        {
            onDragPointerEventData(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onDragEndPointerEventData != null)
        {
            onDragEndPointerEventData(eventData);
        }
    }
}
