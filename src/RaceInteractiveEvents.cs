/*
 * Button handlers for observer reactions, each sending a short code through the same SmartFox
 * extension request. SendExtenstion plays a click sound, wraps the pilot name, a fixed observer
 * tag, the room id and the code in a nested requestData object, and sends it as
 * "$Admin.TwitchEmo".
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class RaceInteractiveEvents : MonoBehaviour
{

    public void ShieldFrontClicked()
    {
        SendExtenstion("sf");
    }

    public void ShieldBackClicked()
    {
        SendExtenstion("sb");
    }

    public void ShieldLeftClicked()
    {
        SendExtenstion("sl");
    }

    public void ShieldRightClicked()
    {
        SendExtenstion("sr");
    }

    public void HappyClicked()
    {
        SendExtenstion("ha");
    }

    public void LikeClicked()
    {
        SendExtenstion("th");
    }

    private void SendExtenstion(string sendValue)
    {
        Debug.Log("sending  "+ sendValue);
        SoundManager.instance.PlayButtonClick();
        ISFSObject dataClass = new SFSObject();
        ISFSObject dataClass2 = new SFSObject();
        dataClass2.PutUtfString("twN", DroneSettings.pilotName);
        dataClass2.PutUtfString("twA", "PublicObserver");
        dataClass2.PutInt("srId", DroneSettings.roomID);
        dataClass2.PutUtfString("ret", sendValue);

        dataClass.PutSFSObject("requestData", dataClass2);

        // Without a joined room the click sound still plays and the log still prints, but nothing
        // is sent.
        if (SmartfoxManager.instance.myRoom != null)
            SmartfoxManager.instance.SendExtentionResponce("$Admin.TwitchEmo", dataClass, false);
    }
}
