using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// Sends the local avatar state to the room and applies the packets that arrive from the other
/// crew members.
/// </summary>
public class AvatarDataManager
{
    /// <summary>
    /// Extension command the avatar packets travel on, over UDP.
    /// </summary>
    private const string AvatarCommand = "$Udp.av";

    /// <summary>
    /// Packs head rotation, both hand poses, the pointer hit point, the voice level and the
    /// controller type, and sends them to the room.
    /// </summary>
    public void SendAvatarUpdateCustom(int userId, Vector3 headEuler, Transform handRight, Transform handLeft, Vector3 eta, float voice, ControllerType controllerType, Vector3 hitPoint, bool notLoading)
    {
        if (SmartfoxManager.instance == null || SmartfoxManager.instance.myRoom == null)
        {
            return;
        }

        ISFSObject sfso = new SFSObject();
        sfso.PutInt("uId", userId);
        sfso.PutFloatArray("h", ToArray(headEuler));
        sfso.PutFloatArray("rh", PoseArray(handRight));
        sfso.PutFloatArray("lh", PoseArray(handLeft));
        sfso.PutFloatArray("eta", ToArray(eta));
        sfso.PutFloat("v", voice);
        sfso.PutInt("ct", (int)controllerType);
        sfso.PutFloatArray("hp", ToArray(hitPoint));
        sfso.PutBool("nl", notLoading);
        SmartfoxManager.instance.SendExtentionResponce(AvatarCommand, sfso, true);
    }

    /// <summary>
    /// Applies a packet from another user: their avatar takes the head and hand poses, and their
    /// voice level drives the voice display of the seat they sit in. Packets from unknown users and
    /// from the local user are ignored.
    /// </summary>
    public void GetRemotePackets(ISFSObject sfso)
    {
        if (sfso == null || !sfso.ContainsKey("uId"))
        {
            return;
        }
        int userId = sfso.GetInt("uId");
        if (SmartfoxManager.instance != null && userId == SmartfoxManager.instance.myID)
        {
            return;
        }
        if (AvatarManager.Instance == null || GameStateManager.instace == null)
        {
            return;
        }
        AvatarUser user = AvatarManager.Instance.GetRemoteUser(userId);
        if (user == null)
        {
            return;
        }

        CustomAvatar avatar = user.RemoteCustomAvatar;
        if (avatar != null)
        {
            if (avatar.head != null && sfso.ContainsKey("h"))
            {
                avatar.head.localEulerAngles = ToVector(sfso.GetFloatArray("h"), 0);
            }
            ApplyPose(avatar.handRight, sfso, "rh");
            ApplyPose(avatar.handLeft, sfso, "lh");
        }

        float voice = sfso.ContainsKey("v") ? sfso.GetFloat("v") : 0f;
        if (user.isLeft)
        {
            GameStateManager.instace.UpdateRemoteVoiceLeft(voice);
        }
        else
        {
            GameStateManager.instace.UpdateRemoteVoiceRight(voice);
        }
    }

    private static void ApplyPose(Transform hand, ISFSObject sfso, string key)
    {
        if (hand == null || !sfso.ContainsKey(key))
        {
            return;
        }
        float[] pose = sfso.GetFloatArray(key);
        hand.localPosition = ToVector(pose, 0);
        hand.localEulerAngles = ToVector(pose, 3);
    }

    private static Vector3 ToVector(float[] values, int start)
    {
        return new Vector3(values[start], values[start + 1], values[start + 2]);
    }

    private static float[] ToArray(Vector3 v)
    {
        return new float[] { v.x, v.y, v.z };
    }

    /// <summary>
    /// Local position then local euler angles; zeros when the hand is missing.
    /// </summary>
    private static float[] PoseArray(Transform hand)
    {
        if (hand == null)
        {
            return new float[6];
        }
        Vector3 p = hand.localPosition;
        Vector3 r = hand.localEulerAngles;
        return new float[] { p.x, p.y, p.z, r.x, r.y, r.z };
    }
}
