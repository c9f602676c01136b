/*
 * Moves the local user between the crew cockpit and a pilot seat when a seat change arrives.
 * OnCockpitSeatUpdate receives it through HandRaiseController.onCockpitSeatUpdate, reads the
 * seat's pilot type from a room variable and places the camera. It then swaps the two cockpit
 * objects and broadcasts the new seat to the room. HandRaiseController.isPilotCockpit is the
 * shared switch that stops a repeated message from running the same change twice.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class CrewCockpitController : MonoBehaviour
{
    public GameObject CrewCokpit;
    public GameObject pilotCockpit;
    /// <summary>
    /// The handler stays subscribed for the object's lifetime; OnDestroy removes it so a destroyed
    /// controller is not called.
    /// </summary>
    void Start()
    {
        HandRaiseController.onCockpitSeatUpdate += OnCockpitSeatUpdate;
    }

    private void OnDestroy()
    {
        HandRaiseController.onCockpitSeatUpdate -= OnCockpitSeatUpdate;
    }
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// LEFT and RIGHT act only when the user is not yet in the pilot cockpit. Any other value, null
    /// included, returns the user to the crew cockpit only when they are in the pilot cockpit.
    /// </summary>
    void OnCockpitSeatUpdate(ISFSObject sfso)
    {
        string seat = sfso.GetUtfString("availableSeat");
        AvatarManager.Instance.avatarSeat = seat;
        if (seat == "LEFT")
        {
            if (!HandRaiseController.isPilotCockpit)
            {
                // Without this room variable, the user type stays whatever it was before.
                var roomVariable = Network.NetworkManager.Instance.GetRoomVariable("left_seat_pilot_type");
                if (roomVariable != null)
                {
                    string behaviour = roomVariable.GetStringValue();
                    // The type is set first, so the control and avatar updates in
                    // ChangeToPilotCockpit run after it is in place.
                    SetPilotType(behaviour);
                }
                CameraController.Instance.PlaceInLeftSeat();
                DroneSettings.seatPlace = SeatPlace.LEFT;
                ChangeToPilotCockpit();
                // The broadcast comes last, once all local state has changed.
                CrewseatUpdate(seat);
            }
        }
        else if (seat == "RIGHT")
        {
            if (!HandRaiseController.isPilotCockpit)
            {
                var roomVariable = Network.NetworkManager.Instance.GetRoomVariable("right_seat_pilot_type");
                if (roomVariable != null)
                {
                    string behaviour = roomVariable.GetStringValue();
                    SetPilotType(behaviour);
                }
                CameraController.Instance.PlaceInRightSeat();
                DroneSettings.seatPlace = SeatPlace.RIGHT;
                ChangeToPilotCockpit();
                CrewseatUpdate(seat);
            }
        }
        else
        {
            if (HandRaiseController.isPilotCockpit)
            {
                ChangeToCrewCockpit();
                CameraController.Instance.PlaceInBackSeat();
                DroneSettings.seatPlace = SeatPlace.BACK;
                CrewseatUpdate(seat);
            }
        }
    }

    /// <summary>
    /// Only pilot sets isMainPilot and canControl; copilot and camera leave those two as they were,
    /// and an unknown type changes nothing.
    /// </summary>
    void SetPilotType(string type)
    {
        Debug.Log("pilot type " + type);
        switch (type)
        {
            case "pilot":
                DroneSettings.userType = UserType.PILOT;
                DroneSettings.isMainPilot = true;
                DroneSettings.canControl = true;
                DroneSettings.isObserver = false;
                break;
            case "copilot":
                DroneSettings.userType = UserType.COPILOT;
                DroneSettings.isObserver = false;
                break;
            case "camera":
                DroneSettings.userType = UserType.CAMERA_OBSERVER;
                DroneSettings.isObserver = false;
                break;
            case "observer":
                DroneSettings.userType = UserType.OBSERVER;
                DroneSettings.isObserver = true;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Turns voice on for the seat: push-to-talk off, mic on, speaking allowed.
    /// </summary>
    void ChangeToPilotCockpit()
    {
        HandRaiseController.isPilotCockpit = true;
        SmartfoxManager.instance.UpdateUserControl();
        HandRaiseController.UserModeUpdate();
        DroneSettings.isPushToTalk = false;
        DroneSettings.micEnabled = true;
        DroneSettings.canSpeak = true;
        AvatarManager.Instance.UpdateLocalCustomAvatar();
        // Shown before its layout is loaded, so the loaded buttons wake (an inactive parent holds back their Awake).
        pilotCockpit.SetActive(true);
        pilotCockpit.GetComponent<CockpitObjectLoader>().Load();
        CrewCokpit.SetActive(false);
        UIMic.UpdateMicIcon();
    }

    /// <summary>
    /// Resets the user to a public observer with no control, and to push-to-talk with the mic off;
    /// canSpeak is left as it was.
    /// </summary>
    void ChangeToCrewCockpit()
    {
        HandRaiseController.isPilotCockpit = false;
        pilotCockpit.SetActive(false);
        CrewCokpit.SetActive(true);
        DroneSettings.canControl = false;
        DroneSettings.userType = UserType.PUBLIC_OBSERVER;
        DroneSettings.isObserver = true;
        DroneSettings.isMainPilot = false;
        AvatarManager.Instance.UpdateLocalCustomAvatar();
        HandRaiseController.UserModeUpdate();
        DroneSettings.isPushToTalk = true;
        DroneSettings.micEnabled = false;
        UIMic.UpdateMicIcon();
    }

    /// <summary>
    /// Tells the room which seat this user now holds, along with server id, name and avatar id; for
    /// a return to the crew the seat value is whatever non-seat string arrived.
    /// </summary>
    void CrewseatUpdate(string seat)
    {
        ISFSObject p1 = new SFSObject();
        p1.PutUtfString("seat", seat);
        p1.PutInt("sId", SmartfoxManager.instance.myID);
        p1.PutUtfString("name", DroneSettings.pilotName);
        p1.PutInt("avatarId", DroneSettings.AvatarId);

        Network.NetworkManager.Instance.SendPublicMessage("crewseatupdate", p1);

    }
}
