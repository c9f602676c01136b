/*
 * Drags a UI element across a world-space screen with a VR controller ray, not with pointer
 * events. Each LateUpdate, while control is allowed, a held index trigger casts a ray from that
 * hand. A hit on a collider tagged "screen" either moves the element to the hit point or starts a
 * drag if the hit is close enough. Releasing the trigger, hitting anything else, releasing the
 * mouse or pressing Escape resets the element to the parent's origin.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SGCoreCS;
using System;

public class VRDraggable : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Starting with an empty handler means invoking the event needs no null check.
    /// </summary>
    public static event System.Action<bool> onDragActive = (a => { });
    public bool IsDragged { get { return isDragged; } }
    [SerializeField]
    private RectTransform parentRectTrans;
    private RectTransform rectTrans;
    private Vector2 savedVector;
    private bool isDragged = false;

    private bool triggerDown = false;
    private void Awake()
    {
        rectTrans = gameObject.GetComponent<RectTransform>();
    }

    public void OnBeginDrag(PointerEventData data)
    {
    }


    public void OnDrag(PointerEventData data)
    {

    }

    public void OnEndDrag(PointerEventData data)
    {

    }

    private void OnDisable()
    {
        isDragged = false;
        // Every reset snaps the element back to local zero and raises onDragActive(false); with no
        // trigger held this happens on every frame.
        transform.localPosition = Vector2.zero;
        onDragActive(isDragged);
    }

    public void ResetDrag()
    {
        OnDisable();
    }
     void LateUpdate()
    {
        if (!DroneSettings.canControl)
        {
            return;
        }
        Transform rayT = null;
            // The left trigger is checked first, so the left hand's ray is used when both triggers
            // are held.
            if (XRManager.Instance.GetLeft(XRManager.Button.PrimaryIndexTrigger))
            {
                triggerDown = true;
                rayT = XRManager.Instance.leftHand;
            }
            else if (XRManager.Instance.GetRight(XRManager.Button.PrimaryIndexTrigger))
            {
                triggerDown = true;
                rayT = XRManager.Instance.rightHand;
            }
            else
            {
            triggerDown = false;
                OnDisable();
            }

        if (triggerDown)
        {
            Vector3 trStartPosition = rayT.position;
            Vector3 trDirection = rayT.forward;
            RaycastHit hit;
            // If the ray hits nothing within 10 units, the drag state and the element's position
            // stay unchanged for this frame.
            if (Physics.Raycast(trStartPosition, trDirection, out hit, 10))
            {
                if (hit.collider.tag == "screen")
                {
                    // The hit point is converted into the parent rect's local space, and z is
                    // dropped by the Vector2 conversion.
                    Vector2 newPos = parentRectTrans.InverseTransformPoint(hit.point);
                    if (isDragged)
                    {
                        rectTrans.localPosition = newPos;
                    }
                    else
                    {
                        float dis = Vector2.Distance(rectTrans.localPosition, newPos);
                        // A drag starts only near the element's current position: from local
                        // (0,0), a hit at (60,50) is about 78 away and starts it, while (80,50) is
                        // about 94 away and does not.
                        if (dis < 89)
                        {
                            isDragged = true;
                            onDragActive(isDragged);
                        }
                    }
                }
                else
                {
                    triggerDown = false;
                    OnDisable();
                }
            }
        }
        else
        {
            if (!isDragged)
            {
                return;
            }
        }

        if (Input.GetMouseButtonUp(0)||Input.GetKeyDown(KeyCode.Escape))
        {
            OnDisable();
        }

    }

    void RaycastPosition(out Vector2 newPos)
    {

        newPos = Vector2.zero;

    }
}
