/*
 * Applies the same seat switching as CrewCockpitController to a 3D cockpit. It changes the user
 * type, camera seat, voice settings and avatar and broadcasts the seat, but it swaps no cockpit
 * objects. In Update, the C and V keys feed made-up seat messages straight into the same handler.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class CrewCockpitController3D : MonoBehaviour
{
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
        // C acts as a RIGHT seat assignment, and V sends "0", which takes the crew branch; neither
        // goes through the server.
        if (Input.GetKeyDown(KeyCode.C))
        {
            ISFSObject sfs = new SFSObject();
            sfs.PutUtfString("availableSeat", "RIGHT");
            OnCockpitSeatUpdate(sfs);
          
        }
        else if (Input.GetKeyDown(KeyCode.V))
        {
            ISFSObject sfs = new SFSObject();
            sfs.PutUtfString("availableSeat", "0");
            OnCockpitSeatUpdate(sfs);
        }
    }

    /// <summary>
    /// LEFT and RIGHT act only when not already in the pilot cockpit; any other value, null
    /// included, acts only when in it, so pressing the same key twice changes nothing the second
    /// time.
    /// </summary>
    void OnCockpitSeatUpdate(ISFSObject sfso)
    {
        string seat = sfso.GetUtfString("availableSeat");
        AvatarManager.Instance.avatarSeat = seat;
        if (seat == "LEFT")
        {
            if (!HandRaiseController.isPilotCockpit)
            {
                // Without this room variable, the user type stays as it was before.
                var roomVariable = Network.NetworkManager.Instance.GetRoomVariable("left_seat_pilot_type");
                if (roomVariable != null)
                {
                    string behaviour = roomVariable.GetStringValue();
                    // Set before ChangeToPilotCockpit, so the control and avatar updates there run
                    // after the new type is in place.
                    SetPilotType(behaviour);
                }
                CameraController.Instance.PlaceInLeftSeat();
                DroneSettings.seatPlace = SeatPlace.LEFT;
                ChangeToPilotCockpit();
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
    /// Only pilot sets isMainPilot and canControl; copilot and camera leave them untouched, and an
    /// unknown type changes nothing.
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
    /// The avatar is refreshed before HandRaiseController.UserModeUpdate, and no cockpit layout is
    /// loaded.
    /// </summary>
    void ChangeToPilotCockpit()
    {
        HandRaiseController.isPilotCockpit = true;
        SmartfoxManager.instance.UpdateUserControl();
        AvatarManager.Instance.UpdateLocalCustomAvatar();
        HandRaiseController.UserModeUpdate();
        DroneSettings.isPushToTalk = false;
        DroneSettings.micEnabled = true;
        DroneSettings.canSpeak = true;
        UIMic.UpdateMicIcon();
    }

    /// <summary>
    /// Returns the user to a public observer with no control and push-to-talk with the mic off;
    /// canSpeak is not reset.
    /// </summary>
    void ChangeToCrewCockpit()
    {
        HandRaiseController.isPilotCockpit = false;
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
    /// Broadcasts the seat with server id, name and avatar id, also when the seat came from a test
    /// key.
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
