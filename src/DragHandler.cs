/*
 * Lets a UI item be dragged by mouse or first touch. The static ItemBeingDragged marks the single
 * item in flight, so no second drag starts until OnEndDrag clears it; WeaponSlot.OnDrop reads it
 * and ItemBeingDraggedStartParent to swap items. An item still under parentPanel at the end,
 * because no slot took it, snaps back to its start parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

    public Transform parentPanel;

    public static GameObject ItemBeingDragged;
    public static Transform ItemBeingDraggedStartParent;
    private Transform startParent;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (ItemBeingDragged == null)
        {
            ItemBeingDraggedStartParent = transform.parent;
            ItemBeingDragged = gameObject;
            startParent = transform.parent;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (gameObject == ItemBeingDragged)
        {
            transform.SetParent(parentPanel);
            Vector3 dragMousePos;

            if (Input.touchCount > 0)
            {
                dragMousePos = Input.GetTouch(0).position;
            }
            else
            {
                dragMousePos = Input.mousePosition;
            }

            // ScreenToWorldPoint treats z as distance from the camera, placing the item 5 units in
            // front of it.
            dragMousePos.z = 5f;
            transform.position = Camera.main.ScreenToWorldPoint(dragMousePos);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (gameObject == ItemBeingDragged)
        {
            ItemBeingDragged = null;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            if (transform.parent == parentPanel)
            {
                transform.parent = startParent;
                transform.localPosition = Vector3.zero;
            }
        }
    }
}
