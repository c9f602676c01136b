/*
 * Toggles a shared video-stream flag between ON and OFF and keeps every client's button in step. A
 * non-observer click flips the flag and broadcasts it as s = 1 or 0, and messages from other users
 * set it.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using UnityEngine.UI;
using TMPro;
using Sfs2X.Core;
using UnityEngine.Events;

public class SourceVideoStreamOnOff : MonoBehaviour {

    /// <summary>
    /// Starts as true, but the label is only written after the first change.
    /// </summary>
    bool streamEnable = true;

    [SerializeField]
    Button button;

    [SerializeField]
    TMP_Text buttonText;

    void Start() {
        if (!DroneSettings.isObserver) {
            button.onClick.AddListener(OnClick);
        }
        Network.NetworkManager.Instance.AddMessageListener("start_stop_stream", OnReceive);
    }

    void OnDestroy() {
        Network.NetworkManager.Instance.RemoveMessageListener("start_stop_stream", OnReceive);
    }


    void OnClick() {

        if(DroneSettings.isObserver) {
            return;
        }
        streamEnable = !streamEnable;
        UpdateButton();
        ISFSObject msg = new SFSObject();
        msg.PutInt("s", streamEnable ? 1 : 0);
        Debug.Log("stream on/off");
        Network.NetworkManager.Instance.SendPublicMessage("start_stop_stream",msg);
    }

    void OnReceive(BaseEvent evt) {
        // The client's own broadcast is ignored, because OnClick already flipped the local flag.
        if((evt.Params["sender"] as User).IsItMe) {
            return;
        }
        int stream = (evt.Params["data"] as SFSObject).GetInt("s");
        streamEnable = stream == 1;
        UpdateButton();
    }

    void UpdateButton () {
        buttonText.text = streamEnable ? "ON" : "OFF";
    }
}
