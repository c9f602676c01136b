/*
 * Creates, places and removes avatars for remote crew members in response to "crewseatupdate"
 * network messages. OnCrewSeatUpdate records seat names and ids in DroneSettings and forwards them
 * to SmartfoxManager. It then calls AddRemoteUser or RemoveRemoteUser, which keep the remoteUsers
 * dictionary, keyed by user id, in step with the avatar objects spawned under avatarRoot. The
 * listener is added in Awake and removed in OnDestroy, so the network manager must already exist
 * when this component wakes.
 */
using UnityEngine;
using UnityEngine.XR;
using Sfs2X.Entities;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using System.Collections.Generic;
using Sfs2X.Requests;
using Mapbox.VectorTile.ExtensionMethods;
using Sfs2X.Entities.Managers;
using Dissonance.Config;
using static UnityEngine.GraphicsBuffer;

/// <summary>
/// A class to handle creation and destruction of remote crew avatars in the cockpit seats
/// </summary>
public class AvatarManager : MonoBehaviour
{

    public static AvatarManager Instance;

    public CustomAvatar remoteCustomAvatarPrefab;
    public CustomAvatar remoteCustomAvatarPrefab2;
    public CustomAvatar remoteCustomAvatarPrefab3;
    public static CustomAvatar leftCustomAvatar;

    [SerializeField]
    private GameObject avatarRoot;

    // Map to track remote users
    protected Dictionary<int, AvatarUser> remoteUsers = new Dictionary<int, AvatarUser>();

    CustomAvatar localCustomAvatar;

    public string avatarSeat = "";
    void Awake()
    {
        Instance = this;
        Network.NetworkManager.Instance.AddMessageListener("crewseatupdate", OnCrewSeatUpdate);
    }

    void OnDestroy()
    {
        Network.NetworkManager.Instance.RemoveMessageListener("crewseatupdate", OnCrewSeatUpdate);
    }
    
    private void OnCrewSeatUpdate(BaseEvent evt)
    {
        User user = (User)evt.Params["sender"];
        // Seat updates sent by the local user are ignored.
        if (user.IsItMe)
        {
            return;
        }

        SFSObject data = (SFSObject)evt.Params["data"];

        string seat = data.GetUtfString("seat");
        int sfsId = data.GetInt("sId");
        int avatarId = data.GetInt("avatarId");
        string pName = data.GetUtfString("name");
        

        // Seat "0" means the sender left: the avatar is removed, and the name is cleared for
        // whichever seat's stored id matches the sender. The stored id itself is left unchanged.
        // "LEFT" or "RIGHT" records the sender as that seat's pilot and spawns or replaces their
        // avatar. Any other seat string changes nothing.
        if(seat =="0")
        {
            Instance.RemoveRemoteUser(sfsId);
            if (DroneSettings.leftSeatPilotId == sfsId)
            {
                DroneSettings.leftPilotName = "";
                SmartfoxManager.instance.LeftUserUpdate(sfsId, "",avatarId);
            }
            else if (DroneSettings.rightSeatPilotId == sfsId)
            {
                DroneSettings.rightpilotName = "";
                SmartfoxManager.instance.RightUserUpdate(sfsId, "", avatarId);
            }
        }
        else
        {

            if (seat == "LEFT")
            {
                DroneSettings.leftPilotName = pName;
                DroneSettings.leftSeatPilotId = sfsId;

                SmartfoxManager.instance.LeftUserUpdate(sfsId, pName, avatarId);
                AddRemoteUser(sfsId, avatarId, true);
            }
            else if (seat == "RIGHT")
            {
                DroneSettings.rightpilotName = pName;
                DroneSettings.rightSeatPilotId = sfsId;

                SmartfoxManager.instance.RightUserUpdate(sfsId, pName, avatarId);
                AddRemoteUser(sfsId, avatarId, false);
            }
        }
    }

    public void UpdateLocalCustomAvatar()
    {
    }

    /// <summary>
    /// Nothing is spawned while no room is joined. An existing entry is reused and its old avatar
    /// destroyed before a new one is made, so repeated seat updates for one user swap the model
    /// instead of stacking copies.
    /// </summary>
    public void AddRemoteUser(int userID, int avatarID, bool isLeft)
    {
        Debug.Log("remote id " + userID);
        if (SmartfoxManager.instance.myRoom == null) return;

        AvatarUser avatarUser = GetRemoteUser(userID);

        // isNew becomes true only when the user already has an entry. In that case the dictionary
        // Add below is skipped, which avoids a duplicate-key exception.
        bool isNew=false;

        if (avatarUser == null)
        {
            avatarUser = new AvatarUser();
        }
        else
        {
            isNew = true;
        }

        avatarUser.isLeft = isLeft;

        if(avatarUser.RemoteCustomAvatar != null)
        {
            Destroy(avatarUser.RemoteCustomAvatar.gameObject);
            avatarUser.line = null;
        }

        // new Avatar add
        switch (avatarID)
        {
            case 0: avatarUser.RemoteCustomAvatar = Instantiate(remoteCustomAvatarPrefab); break;
            case 1: avatarUser.RemoteCustomAvatar = Instantiate(remoteCustomAvatarPrefab2); break;
            case 2: avatarUser.RemoteCustomAvatar = Instantiate(remoteCustomAvatarPrefab3); break;
        }

        avatarUser.line = avatarUser.RemoteCustomAvatar.gameObject.GetComponentInChildren<RemoteAvatarLine>();
        avatarUser.remoteUserID = userID;
        
        if(!isNew)
            remoteUsers.Add(userID, avatarUser);

        // Parenting with worldPositionStays false keeps the prefab's local transform, so the seat
        // offsets below are relative to avatarRoot.
        avatarUser.RemoteCustomAvatar.transform.SetParent(avatarRoot.transform, false);

        //privacy settings
        if(DroneSettings.isGunner)
            avatarUser.line.gameObject.SetActive(false);

        // In two-seat mode the left avatar sits at x 0 and the right one 0.72 to its side, at the
        // same height and depth. leftCustomAvatar tracks the latest left-seat avatar. Outside
        // two-seat mode the prefab's own local position is kept.
        if (DroneSettings.twoseat)
        {
            if (isLeft)
            {
                avatarUser.RemoteCustomAvatar.transform.localPosition = new Vector3(0,0.43f, -0.302f);
                leftCustomAvatar = avatarUser.RemoteCustomAvatar;
            }
            else
            {
                avatarUser.RemoteCustomAvatar.transform.localPosition = new Vector3(0.72f, 0.43f, -0.302f);
            }
        }

            avatarUser.RemoteCustomAvatar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unknown ids are ignored. The avatar object goes away at the end of the frame, while the
    /// dictionary entry is removed at once.
    /// </summary>
    public void RemoveRemoteUser(int userID)
    {
        AvatarUser avatarUser = new AvatarUser();
        if (remoteUsers.TryGetValue(userID, out avatarUser))
        {
            Destroy(avatarUser.RemoteCustomAvatar.gameObject, 0f);
            remoteUsers.Remove(userID);
        }
    }
    /// <summary>
    /// Toggling the shared root shows or hides every remote avatar together without destroying any.
    /// </summary>
    public void SetRemoteAvatarActive(bool val)
    {
        avatarRoot.SetActive(val);
    }

    public void RemoveAllRemoteUsers()
    {
        // Keys are copied first because removing from a Dictionary while enumerating it throws
        // InvalidOperationException.
        List<int> removingIds = new List<int>();

        foreach (KeyValuePair<int, AvatarUser> entry in remoteUsers)
        {
            removingIds.Add(entry.Key);
        }

        foreach (int id in removingIds)
        {
            RemoveRemoteUser(id);
        }
    }
    //
    // Summary:
    //     Return the remote user with the given id.
    //
    // Returns:
    //     The remote user with the given id or null if not found.
    public AvatarUser GetRemoteUser(int userID)
    {
        AvatarUser avatarUser = new AvatarUser();

        if (remoteUsers.TryGetValue(userID, out avatarUser))
        {
            return avatarUser;
        }
        return null;
    }

    public void DisableLocal()
    {
    }
}

/// <summary>
/// Per-user record linking a remote user id to its spawned avatar, that avatar's pointer line and
/// its seat side.
/// </summary>
public class AvatarUser
{
    public int remoteUserID;
    public CustomAvatar RemoteCustomAvatar;
    public int sfsUserId;
    public RemoteAvatarLine line;
    public bool isLeft;
}
