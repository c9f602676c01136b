/*
 * Holds the video volume in a static field, applies it to the shared video player and syncs it
 * with other clients through video_volume messages.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Sfs2X.Core;

public class VideoVolume : MonoBehaviour
{
    public GameObject sliderObject;
    bool isClicked;
    public static float videoVolume = 1;
    Slider slider;

    // Start is called before the first frame update
    void Start()
    {
        EventTrigger eventTrigger = sliderObject.AddComponent<EventTrigger>();
        eventTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerDown, OnClicked));
        eventTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.Drag, OnClicked));
        // The value is broadcast once, on pointer release, not on every slider step.
        eventTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerUp, OnPointerUp));

        slider = sliderObject.GetComponent<Slider>();
        slider.value = VideoVolume.videoVolume;
        SetVolume(VideoVolume.videoVolume);

        slider.onValueChanged.AddListener(OnUpdate);
        Network.NetworkManager.Instance.AddMessageListener("video_volume", OnRemoteVideoVolume);
    }

    void OnDestroy()
    {
        Network.NetworkManager.Instance.RemoveMessageListener("video_volume", OnRemoteVideoVolume);
    }


    public void OnClicked () {
        isClicked = true;
    }

    /// <summary>
    /// Every slider change, local or remote, applies the volume at once.
    /// </summary>
    public void OnUpdate (float val) {
        isClicked = false;
        SetVolume(val);
    }

    public void OnPointerUp () {
        ISFSObject message = new SFSObject();
        // Sends the static value, which the latest slider change has already updated.
        message.PutFloat("val",VideoVolume.videoVolume);
        Network.NetworkManager.Instance.SendPublicMessage("video_volume",message);
    }

    public void SetVolume (float val) {
        VideoVolume.videoVolume = val;
        // Without a player the value is still stored, and Start reapplies the stored value on the
        // next instance.
        if (DroneSettings.videoPlayer != null) {
            DroneSettings.videoPlayer.SetVolume(val);
        }
        else {
            Debug.Log("video player not created yet");
        }
    }

    public void SetSlider (float val) {
        slider.value = val;
    }

    void OnRemoteVideoVolume (BaseEvent evt) {
        float volume = (evt.Params["data"] as SFSObject).GetFloat("val");
        SetVolume(volume);
        // Setting the slider fires OnUpdate, which applies the same value again. No broadcast
        // follows, because sending happens only on pointer release.
        slider.value = volume;
    }

}
