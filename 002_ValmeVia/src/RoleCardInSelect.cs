/*
 * Role card in a scrollable selection list that decides, for each drag, whether the card itself
 * moves or the gesture passes to the list's ScrollRect. Init must be called first: it sets the
 * data, the owning SelectRoleCtrl and the begin and end callbacks, and hooks the three drag
 * events. canDrag, set at drag begin, keeps the rest of the gesture on the same route.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class RoleCardInSelect : RoleCardBase
{
    public Transform cardParent;

    private SelectRoleCtrl selectRoleCtrl;

    [SerializeField]
    private RectTransform rectTransform;

    private Action<RoleCardInSelect> onBeginDrag;

    private Action<RoleCardInSelect> onEndDrag;

    private bool canDrag;

    public void Init(int _roleId, Action<RoleCardInSelect> _onBeginDrag, Action<RoleCardInSelect> _onEndDrag, SelectRoleCtrl _selectRoleCtrl)
    {
        SetData(_roleId);
        onBeginDrag = _onBeginDrag;
        onEndDrag = _onEndDrag;
        selectRoleCtrl = _selectRoleCtrl;
        EventTriggerListener.Get(gameObject).onDragBeginPointerEventData = OnBeginDrag;
        EventTriggerListener.Get(gameObject).onDragPointerEventData = OnDrag;
        EventTriggerListener.Get(gameObject).onDragEndPointerEventData = OnEndDrag;
    }

    public void SetParent(Transform parent, bool changeCardParent = true)
    {
        transform.SetParent(parent);
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
        // Pass false to reparent while leaving the recorded cardParent unchanged.
        if (changeCardParent)
            cardParent = parent;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Cards that are not available are always dragged, and available ones only when the drag
        // starts upward more steeply than |y/x| 0.09. For example, delta (10, 2) gives 0.2 and
        // drags the card, while (10, 0.5) gives 0.05 and scrolls the list.
        if (!selectRoleCtrl.IsAvailable(this) || (eventData.delta.y > 0 && Mathf.Abs(eventData.delta.normalized.y / eventData.delta.normalized.x) > 0.09f))
        {
            canDrag = true;
            if (onBeginDrag != null)
            {
                onBeginDrag(this);
            }
        }
        else
        {
            canDrag = false;
            selectRoleCtrl.GetScrollRect().OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (canDrag)
            SetDraggedPosition(eventData);
        else if (selectRoleCtrl.IsAvailable(this))
            selectRoleCtrl.GetScrollRect().OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (canDrag)
        {
            if (onEndDrag != null)
            {
                onEndDrag(this);
            }
        }
        else
        {
            if (selectRoleCtrl.IsAvailable(this))
                selectRoleCtrl.GetScrollRect().OnEndDrag(eventData);
        }
    }

    private void SetDraggedPosition(PointerEventData eventData)
    {
        // Unity's bool conversion also treats a destroyed RectTransform as false.
        if (rectTransform == false)
            return;

        Vector3 globalMousePos;
        // Places the card under the pointer in world space, using the camera that received the
        // press.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            rectTransform.position = globalMousePos;
        }
    }
}
