using System;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;

/// <summary>
/// Crew seat state of the local user: whether they sit in the pilot cockpit, plus the events for
/// seat offers and hand-raise changes. In a scene it listens for the server's seat offer, the
/// extension response "cockpitSeatUpdate" {availableSeat}.
/// </summary>
public class HandRaiseController : MonoBehaviour
{
    /// <summary>
    /// Raised with the server's seat offer; "availableSeat" is "LEFT", "RIGHT" or anything else
    /// for the back seat.
    /// </summary>
    public static event Action<ISFSObject> onCockpitSeatUpdate;

    /// <summary>
    /// Raised when the local user's hand is raised (true) or lowered (false).
    /// </summary>
    public static event Action<bool> HandUpdate;

    /// <summary>
    /// True while the local user sits in a pilot seat rather than in the crew cabin.
    /// </summary>
    public static bool isPilotCockpit;

    void Awake()
    {
        Network.NetworkManager.Instance.AddExtensionListener("cockpitSeatUpdate", OnCockpitSeatUpdate);
    }

    private void OnDestroy()
    {
        Network.NetworkManager.Instance.RemoveExtensionListener("cockpitSeatUpdate", OnCockpitSeatUpdate);
    }

    private void OnCockpitSeatUpdate(BaseEvent evt)
    {
        onCockpitSeatUpdate?.Invoke((ISFSObject)evt.Params["params"]);
    }

    /// <summary>
    /// Publishes the local user's mode after a seat change: the "us" user variable gets the new
    /// observer flag and seat side, so the other clients see where this user now sits.
    /// </summary>
    public static void UserModeUpdate()
    {
        if (SmartfoxManager.instance == null || SmartfoxManager.instance.sfs == null)
        {
            return;
        }
        var me = SmartfoxManager.instance.sfs.MySelf;
        if (me == null)
        {
            return;
        }

        ISFSObject info = null;
        UserVariable current = me.GetVariable("us");
        if (current != null)
        {
            info = current.GetSFSObjectValue();
        }
        if (info == null)
        {
            info = new SFSObject();
        }
        info.PutBool("ob", DroneSettings.isObserver);
        info.PutBool("isLeft", DroneSettings.seatPlace == SeatPlace.LEFT);

        me.SetVariable(new SFSUserVariable("us", info));
        SmartfoxManager.instance.sfs.Send(new SetUserVariablesRequest(me.GetVariables()));
    }
}
