/*
 * Shows shared pointers on a video screen panel. Each non-observer casts a ray from its active
 * hand. Where the ray hits a collider tagged "screen" inside the panel rect, it moves its own
 * local pointer there and broadcasts the spot as an "spointer" message, at most once every 0.1 s.
 * The coordinates are divided by the panel's half width and half height. Messages from other users
 * are scaled back by the receiving panel's half size and stored as targets. Update eases the
 * remote pointers toward those targets and hides each one once a second passes with no update for
 * it.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// ScreenPointers class.
/// </summary>
public class ScreenPointers : MonoBehaviour
{
    /// <summary>
    /// Remote pointer positions
    /// </summary>
    private Vector2 leftPosTarget = new Vector2(-100, -100);
    private Vector2 rightPosTarget = new Vector2(-100, -100);

    private Transform shootingTransform;
    private Transform handTransform;
    public RectTransform leftPointer;
    public RectTransform rightPointer;

    public RectTransform leftPointerLocal;
    public RectTransform rightPointerLocal;

    /// <summary>
    /// Last ray hit in the panel's local space; only the x and y of InverseTransformPoint survive
    /// the conversion to Vector2.
    /// </summary>
    private Vector2 localPos1 = Vector2.zero;
    float lastSentTime = 0;

    /// <summary>
    /// Starting at zero keeps both remote pointers hidden from the first second of play until their
    /// first message arrives.
    /// </summary>
    private float leftReceiveTimestamp = 0;
    private float rightReceiveTimestamp = 0;

    /// <summary>
    /// Registers the remote pointer listener and shows the local pointer of this seat.
    /// </summary>
    void Start()
    {
        handTransform = XRManager.Instance.rightHand;
        shootingTransform = GameStateManager.instace.mainDrone;

        Network.NetworkManager.Instance.AddMessageListener("spointer", SPointerEvent);
        
        if (DroneSettings.seatPlace == SeatPlace.LEFT)
            leftPointerLocal.gameObject.SetActive(true);
        else if (DroneSettings.seatPlace == SeatPlace.RIGHT)
            rightPointerLocal.gameObject.SetActive(true);

    }

    void OnDestroy()
    {
        Network.NetworkManager.Instance.RemoveMessageListener("spointer", SPointerEvent);
    }

    private void SPointerEvent(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];


        // The local pointer is drawn directly in Update, so this user's own echoed messages are
        // ignored.
        if (sender.IsItMe)
        {
            return;
        }

        var data = (SFSObject)evt.Params["data"];

        // Example: a received x of 0.5 on a panel 1000 units wide gives 0.5 * 500 = 250 units from
        // the panel origin.
        float finalX = SmartfoxManager.getFloatValue(data, "x") * (VideoScreenRect.Instance.panel.rect.width * .5f);
        float finalY = SmartfoxManager.getFloatValue(data, "y") * (VideoScreenRect.Instance.panel.rect.height * .5f);

        // The sender fills isLeft from whether it is the main pilot, not from its seat, so the
        // main pilot's pointer always lands in the left slot.
        if (data.GetInt("isLeft") == 1)
        {
            leftPosTarget = new Vector2(finalX, finalY);
            leftReceiveTimestamp = Time.time;
        }
        else
        {
            rightPosTarget = new Vector2(finalX, finalY);
            rightReceiveTimestamp = Time.time;
        } 
    }

    /// <summary>
    /// Moves the remote pointers, places the local pointer where the hand points at the screen and sends its position to the network.
    /// </summary>
    void Update()
    {
        if (Time.time - leftReceiveTimestamp > 1f)
        {
            leftPointer.gameObject.SetActive(false);
        }
        else
        {
            leftPointer.gameObject.SetActive(true);
            // Moves 20% of the remaining distance each frame, so a pointer 100 units away is 80
            // away after one frame; the speed therefore depends on frame rate.
            leftPointer.anchoredPosition = Vector2.Lerp(leftPointer.anchoredPosition, leftPosTarget, 0.2f);
        }



        if (Time.time - rightReceiveTimestamp > 1f)
        {
            rightPointer.gameObject.SetActive(false);
        }
        else
        {
            rightPointer.gameObject.SetActive(true);
            rightPointer.anchoredPosition = Vector2.Lerp(rightPointer.anchoredPosition, rightPosTarget, 0.2f);
        }

        // Observers see remote pointers but never aim or send their own.
        if (DroneSettings.isObserver)
        {
            return;
        }

        if (XRManager.Instance.isRightActive)
        {
            handTransform = XRManager.Instance.rightHand;
        }
        else
        {
            handTransform = XRManager.Instance.leftHand;
        }

        bool hitScreenTag = false;
        Debug.Log(" not PC");
        Vector3 pos = handTransform.position;
        Vector3 dir = handTransform.transform.forward;
        RaycastHit hit2;

        // Only hits within 10 units of the hand count.
        if (Physics.Raycast(pos, dir, out hit2, 10))
        {
            if(hit2.collider.tag == "screen")
            {
                var rect = VideoScreenRect.Instance.panel;
                localPos1 = rect.InverseTransformPoint(hit2.point);

                hitScreenTag = true;
            }
        }

        if (hitScreenTag)
        {
            // The hit must lie inside the panel's own rect; hits on other parts of a "screen"
            // collider fall through to parking the pointer.
            if (VideoScreenRect.Instance.panel.rect.Contains(localPos1))
            {
                if (DroneSettings.seatPlace == SeatPlace.LEFT)
                    leftPointerLocal.anchoredPosition = localPos1;
                else if (DroneSettings.seatPlace == SeatPlace.RIGHT)
                    rightPointerLocal.anchoredPosition = localPos1;

                // Throttles network sends to one per 0.1 s, while the local pointer itself still
                // moves every frame.
                if (Time.time - lastSentTime > 0.1f)
                {
                    lastSentTime = Time.time;
                    // Example: a local x of 200 on a panel 800 units wide is sent as 200 / 400 =
                    // 0.5.
                    float finalX = localPos1.x / (VideoScreenRect.Instance.panel.rect.width * .5f);
                    float finalY = localPos1.y / (VideoScreenRect.Instance.panel.rect.height * .5f);
                    ISFSObject data = new SFSObject();
                    data.PutDouble("x", finalX);
                    data.PutDouble("y", finalY);

                    data.PutInt("isLeft", DroneSettings.isMainPilot ? 1 : 0);

                    Network.NetworkManager.Instance.SendPublicMessage("spointer", data);
                }
                // Returns early so that the parking step below runs only on a miss.
                return;
            }
        }

        // Parks this seat's local pointer at (2000, 0) instead of deactivating it whenever the ray
        // misses the screen or lands outside the panel rect.
        if (DroneSettings.seatPlace == SeatPlace.LEFT)
            leftPointerLocal.anchoredPosition = new Vector2(2000, 0);
        else if (DroneSettings.seatPlace == SeatPlace.RIGHT)
            rightPointerLocal.anchoredPosition = new Vector2(2000, 0);
        
    }
}
