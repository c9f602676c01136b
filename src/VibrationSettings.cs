/*
 * Keeps a shared vibration strength in a static field, driven by a slider and synced with other
 * clients through vibration_setting messages.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Sfs2X.Core;

public class VibrationSettings : MonoBehaviour
{
    public GameObject sliderObject;
    bool isClicked;
    public static float vibrationStrenth = 1;
    Slider slider;

    // Start is called before the first frame update
    void Start()
    {
        EventTrigger eventTrigger = sliderObject.AddComponent<EventTrigger>();
        // Pointer-down and drag mark a change as user-made, so only those changes are broadcast.
        eventTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.PointerDown, OnClicked));
        eventTrigger.triggers.Add(Util.CreateEntry(EventTriggerType.Drag, OnClicked));

        slider = sliderObject.GetComponent<Slider>();
        // Restores the last strength from the static field, which outlives this component.
        slider.value = VibrationSettings.vibrationStrenth;
        SetVibration(VibrationSettings.vibrationStrenth);

        slider.onValueChanged.AddListener(OnUpdate);
        Network.NetworkManager.Instance.AddMessageListener("vibration_setting", OnRemoteVibration);
    }

    void OnDestroy()
    {
        Network.NetworkManager.Instance.RemoveMessageListener("vibration_setting", OnRemoteVibration);
    }


    public void OnClicked () {
        isClicked = true;
    }

    public void OnUpdate (float val) {
        // Remote updates set slider.value, which also fires onValueChanged. Because isClicked is
        // false then, the value is applied without being sent back out. Each send clears the flag,
        // so a further send needs a new pointer or drag event.
        if (isClicked) {
            isClicked = false;
            SetVibration(val);
            ISFSObject message = new SFSObject();
            message.PutFloat("val",val);
            Network.NetworkManager.Instance.SendPublicMessage("vibration_setting",message);
        }
    }

    void SetVibration (float val) {
        VibrationSettings.vibrationStrenth = val;
    }

    void OnRemoteVibration (BaseEvent evt) {
        float vibVal = (evt.Params["data"] as SFSObject).GetFloat("val");
        SetVibration(vibVal);
        slider.value = vibVal;
    }
}
