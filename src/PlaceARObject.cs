/*
 * Turns an XR controller trigger press into a point on the ground. A ray from the hand must hit
 * the cockpit video screen, and the hit is mapped through the virtual camera to a direction. A
 * second ray from the drone along that direction then finds the ground. In add mode the point, in
 * arParent's local space, becomes a new marker; otherwise onScreenClicked reports it.
 */
using System;
using UnityEngine;

public class PlaceARObject : MonoBehaviour
{

    public static event Action<Vector3, Vector3> onScreenClicked = (Vector3 a, Vector3  b) => { };

    [SerializeField]
    GameObject bulletPrefab;

    Transform shootingTransform;
    Transform handTransform;


    ARObject currentTarget;
    float objectSelectTime;

    bool shoot;


    Vector3 lastTargetPoint = Vector3.zero;
    // Start is called before the first frame update
    void Start()
    {
        handTransform = XRManager.Instance.rightHand;
        shootingTransform = GameStateManager.instace.mainDrone;
    }

    // Update is called once per frame
    void Update()
    {
        // No input is read before take-off, after mission completion, in tourism mode or for
        // observers.
        if (!SmartfoxManager.instance.isTakeOff || GameStateManager.instace.isMissionCompleted || GameStateManager.gameMode == GameStateManager.TourismMode ||
           DroneSettings.isObserver
            )
        {
            return;
        } 

        // The left trigger wins if both are pressed in the same frame, and the pressing hand is
        // used for the ray.
        if (XRManager.Instance.GetLeftDown(XRManager.Button.PrimaryIndexTrigger))
        {
            shoot = true;
            handTransform = XRManager.Instance.leftHand;
        }
        else
        if (XRManager.Instance.GetRightDown(XRManager.Button.PrimaryIndexTrigger))
        {
            shoot = true;
            handTransform = XRManager.Instance.rightHand;
        }


        Vector3 pos = Vector3.zero;
        if (shoot)
        {
            Debug.Log(" not PC");


            Vector3 p = handTransform.position;
            Vector3 dir = handTransform.forward;


            Vector3 v = Vector3.zero;
            bool hit = false;
            RaycastHit hit2;
            // The hand ray reaches only 10 units, and only a collider tagged screen counts.
            if (Physics.Raycast(p, dir, out hit2, 10f))
            {
                Debug.Log(" collider  " + hit2.collider.name);
                if (hit2.collider.tag == "screen")
                {
                    RectTransform rectTransform = CockpitController.instance.videoScreen;

                    Vector2 localPoint = rectTransform.InverseTransformPoint(hit2.point);
                    Vector2 localPoint2 = VideoScreenRect.Instance.panel.InverseTransformPoint(hit2.point);

                    // Rect.PointToNormalized maps the hit into 0–1 viewport coordinates. The
                    // screen's centre gives (0.5, 0.5), which is a ray straight down the virtual
                    // camera's view.
                    if (rectTransform.rect.Contains(localPoint))
                    {


                        v = GameStateManager.instace.virtualCamera.GetComponent<Camera>().ViewportPointToRay(Rect.PointToNormalized(rectTransform.rect, localPoint)).direction;
                        Debug.Log(" hit" + localPoint);
                    }
                    hit = true;
                }
            }

            if (hit)
            {
                GameObject aGo = bulletPrefab;
                RaycastHit hit3;

                // The drone-side ray uses a fixed layer mask and has no distance limit.
                if (Physics.Raycast(shootingTransform.position, v, out hit3, Mathf.Infinity, 16896))
                {
                    lastTargetPoint = hit3.point;
                    Debug.Log("  ground hit");

                    if (ARMarkerManager.Instance.isAddActive)
                    {
                        ARMarkerManager.AddMarker(ClientARObjectManager.instance.arParent.InverseTransformPoint(hit3.point));
                    }
                    else
                    {
                        onScreenClicked(pos, ClientARObjectManager.instance.arParent.InverseTransformPoint(hit3.point));
                    }

                }

            }


        }


        // Reset every frame so one trigger press acts only once.
        shoot = false;
    }
}
