/*
 * Streams the local player's head rotation, hand transforms, voice level, controller type and
 * pointer hit point to the room about twenty times a second. Update gates and throttles the sends.
 * SendData then gathers values from scene references and static managers and hands them to the
 * AvatarDataManager created in Awake. Nothing is sent until SmartfoxManager exists and a room is
 * joined.
 */
using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// Class to handle avatar data synchronization
/// </summary>
public class AvatarDataSender : MonoBehaviour
{
    public static AvatarDataSender Instance;

    private float timer = 0;
    public Transform lineEndTransform;
    public GameObject localPlayerHead;
    public Transform eyeTransform;  // Reference to VR Headset camera Transform
    public GameObject rightControllerObject;    // Reference to Right Hand VR Controller GameObject
    public GameObject leftControllerObject; // Reference to Left Hand VR Controller GameObject
    public Transform handLeft;
    public Transform handRight;
    public static float voiceAplitude = 0f;
    public AvatarDataManager p2pManager;

    [SerializeField]
    private LineRenderer rightLine;
    [SerializeField]
    private LineRenderer leftLine;

    public virtual void Awake()
    {
        Instance = this;
        DisableLocalAvatar();
        p2pManager = new AvatarDataManager();
    }


    public virtual void Update()
    {
        // Observers send nothing unless they occupy the pilot cockpit.
        if (DroneSettings.isObserver && !HandRaiseController.isPilotCockpit) return;

        timer += Time.deltaTime;

        // Sends at most once per 0.05 s, about 20 times a second. Resetting the timer to zero
        // instead of subtracting drops any overshoot, so a 0.07 s frame still yields one send.
        if (timer < 0.05f) return;
       
        timer = 0f;

        SendData();
    }

    private void SendData()
    {
        if (SmartfoxManager.instance == null) return;

        if (SmartfoxManager.instance.myRoom != null)
        {
            Vector3 hitPoint = Vector3.zero;
            GameStateManager.instace.UpdateLocalVoice(voiceAplitude);

            Vector3 eta = Vector3.zero;
            ControllerType controllerType = ControllerType.None;

            Vector3 lookAtPitchControllerRotation = localPlayerHead.transform.eulerAngles;

            controllerType = XRManager.Instance.controllerType;

            // The hit point is the far end, position index 1, of the active controller's line. The
            // left line is used whenever the right controller isn't active.
            if (XRManager.Instance.isRightActive)
            {
                hitPoint = rightLine.GetPosition(1);
            }
            else
            {
                hitPoint = leftLine.GetPosition(1);
            }

            // eta is always sent as zero here, and the last flag is true only while the game isn't
            // loading.
            p2pManager.SendAvatarUpdateCustom(SmartfoxManager.instance.myID, lookAtPitchControllerRotation, handRight, handLeft, eta, voiceAplitude, controllerType, hitPoint, !GameStateManager.instace.IsLoading());
        }
    }

    public void DisableLocalAvatar()
    {
    }


}
