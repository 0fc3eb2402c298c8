using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drop target for dragged weapons, holding at most one item as child 0.
/// </summary>
public class WeaponSlot : MonoBehaviour, IDropHandler
{
    [Header("Settings")]
    public bool useEffects;

    private bool hasNewChild;
    private bool bootedUp;
    private GameObject previousChild;

    public GameObject item
    {
        get
        {
            if (transform.childCount > 0)
            {
                return transform.GetChild(0).gameObject;
            }
            // With no child, previousChild is cleared, so the next item placed here counts as new.
            previousChild = null;
            return null;
        }
    }

    /// <summary>
    /// Plays the equip effects one frame after a different item becomes child 0.
    /// </summary>
    private void Update()
    {
        if (!useEffects)
            return;

        if (hasNewChild)
        {
            if (transform.childCount > 0)
            {
                previousChild = transform.GetChild(0).gameObject;
            }
            Effects();
        }

        

        if (transform.childCount > 0 && transform.GetChild(0).gameObject != previousChild)
        {
            hasNewChild = true;
        }
        else if (transform.childCount == 0)
        {
            hasNewChild = false;
            // Empty at load: there is no load-time item, so the next one is a real equip.
            bootedUp = true;
        }


    }

    /// <summary>
    /// Until the slot has booted a call only records it, so the item placed at load time gets no
    /// sound or particles.
    /// </summary>
    void Effects()
    {
        if (bootedUp)
        {
            GetComponent<Animator>().Play("Weapon Slot Update", -1, 0);
            SaveManager.Instance.equipSound.Play();
            hasNewChild = false;
            GetComponent<ParticleSystem>().Play();
        }
        else
        {
            hasNewChild = false;
            bootedUp = true;
        }

    }


    /// <summary>
    /// Dropping on a filled slot swaps the items: the old one goes back to the dragged item's
    /// starting parent.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (!item)
        {
            DragHandler.ItemBeingDragged.transform.SetParent(transform);
        }
        else
        {
            transform.GetChild(0).transform.SetParent(DragHandler.ItemBeingDraggedStartParent);
            DragHandler.ItemBeingDragged.transform.SetParent(transform);

        }
    }
}
