/*
 * Controls camera zoom from 0 to 100 percent in free flight, tourism and discovery modes, and
 * hides itself in other modes. The slider, pinch, scroll wheel, the plus and minus 10 buttons,
 * gamepad clicks and reset all set zoomValue, mirror it on the slider and broadcast it as a public
 * zoom message. Zoom messages from other users move the slider. Zoom level reports from the
 * Smartfox manager update the display text and DroneSettings.zoomLevel.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Network;
using TMPro;

public class ZoomControl : MonoBehaviour
{
    [SerializeField]
    private Slider zoomSlider;
    [SerializeField]
    private Sprite ZoomInSprite;
    [SerializeField]
    private Sprite ZoomInGamepadSprite;
    [SerializeField]
    private Sprite ZoomOutSprite;
    [SerializeField]
    private Sprite ZoomOutGamepadSprite;
    [SerializeField]
    private Sprite ZoomResetSprite;
    [SerializeField]
    private Sprite ZoomResetGamepadSprite;

    public GameObject zoomParent;

    public GameObject zoomInObject;
    public GameObject zoomOutObject;
    public GameObject resetObject;
    public Text zoomDisplayText;

    /// <summary>
    /// resetActive and resetTime run the delayed clearing of DroneSettings.zoomLevel after the
    /// reported zoom drops to zero.
    /// </summary>
    private bool resetActive;
    private float resetTime=3;
    private int prevZoomLevel;

    private bool isOnZoomInSelected=false;
    private bool isOnZoomOutSelected=false;

    private bool gamepadActive=false;

    public TMP_Text zoomText;
    private float zoomValue=0;
    /// <summary>
    /// This is 1 while the slider is held. Slider changes are sent only then, so values set from
    /// code or from remote messages are not sent back out.
    /// </summary>
    private int zoomActive=0;
    void Start()
    {
        // Nothing is subscribed in other modes, and OnDestroy repeats the same mode test so it
        // removes only what was added.
        if(GameStateManager.gameMode!=GameStateManager.FreeFlightMode && GameStateManager.gameMode!=GameStateManager.TourismMode && GameStateManager.gameMode!=GameStateManager.DiscoveryMode)
        {
            zoomParent.SetActive(false); return;
        }

        zoomParent.SetActive(true);

        SmartfoxManager.instance.zoomLevel+=UpdateZoomLevel;


        // Pointer enter and exit track hover, so a gamepad click can act on whichever zoom button
        // the pointer is over.
        EventTrigger trigger1 = zoomInObject.AddComponent<EventTrigger>();
        trigger1.triggers.Add(CreateEntry(EventTriggerType.PointerClick,OnZoomInClick));
        trigger1.triggers.Add(CreateEntry(EventTriggerType.PointerEnter, OnZoomInSelected));
        trigger1.triggers.Add(CreateEntry(EventTriggerType.PointerExit,OnZoomInDeselected));

        EventTrigger trigger2 = zoomOutObject.AddComponent<EventTrigger>();
        trigger2.triggers.Add(CreateEntry(EventTriggerType.PointerClick,OnZoomOutClick));
        trigger2.triggers.Add(CreateEntry(EventTriggerType.PointerEnter, OnZoomOutSelected));
        trigger2.triggers.Add(CreateEntry(EventTriggerType.PointerExit,OnZoomOutDeselected));

        resetObject.GetComponent<Button>().onClick.AddListener(OnZoomReset);

        NetworkManager.Instance.AddMessageListener("zoom",OnZoomUpdate);
        // Observers get no gamepad hooks, so their controller input cannot click the zoom buttons
        // or swap the sprites.
        if(!DroneSettings.isObserver)
        {
            RalveLixInputManager.WestButton+=CheckGamepadStatus;
            RalveLixInputManager.ClickPresed+=ClickPresed;
        }
        
    }

    void OnDestroy()
    {
        if(GameStateManager.gameMode==GameStateManager.FreeFlightMode || GameStateManager.gameMode==GameStateManager.TourismMode || GameStateManager.gameMode==GameStateManager.DiscoveryMode)
        {
            NetworkManager.Instance.RemoveMessageListener("zoom",OnZoomUpdate);
            SmartfoxManager.instance.zoomLevel-=UpdateZoomLevel;
            if(!DroneSettings.isObserver)
            {
                RalveLixInputManager.WestButton-=CheckGamepadStatus;
                RalveLixInputManager.ClickPresed-=ClickPresed;
            }
        }
        
    }

    public void OnZoomUpdate(BaseEvent evt)
    {

        // Messages from this client are ignored, so the local value is not overwritten by its own
        // broadcast.
        User sender = (User)evt.Params["sender"];
        if (sender.IsItMe)
        {
            return; // We sent it
        }

        ISFSObject eventParameters = (SFSObject)evt.Params["data"];
        zoomValue = (int)(eventParameters.GetInt("val"));
        // Setting the slider fires OnSliderValueChange, which updates the label but sends nothing
        // unless the slider is being held.
        zoomSlider.value=zoomValue;
    }

    public void OnSliderValueChange(float val) {
        // Truncated to a whole percent; for example, 42.7 becomes 42.
        zoomValue = (int)val;
        zoomText.text = zoomValue + "%";
        if (zoomActive == 1) {
            SendZoomCommand();
        }
    }
    public void OnSliderPointerUp() {
        zoomActive = 0;
        // On release, the final value is sent with s set to 0.
        SendZoomCommand();
    }
    public void OnSliderPointerDown() {
        zoomActive = 1;
    }

    public void SendZoomCommand() {
        ISFSObject obj = new SFSObject();
        obj.PutInt("val", (int)zoomValue);
        // s carries the held state: 1 during a slider drag and 0 otherwise.
        obj.PutInt("s", zoomActive);
        NetworkManager.Instance.SendPublicMessage("zoom",obj);
    }

    void Update()
    {
        if(resetActive)
        {
            // Counts down the six seconds set in UpdateZoomLevel, then clears the stored zoom
            // level.
            resetTime-=Time.deltaTime;
            
            if(resetTime<0)
            {
                resetActive=false;
                DroneSettings.zoomLevel = 0;
            }
        }

        if(Input.touchCount==2)
        {
            Touch touchZero =Input.GetTouch(0);
             Touch touchOne =Input.GetTouch(1);

             // Previous positions are rebuilt from this frame's movement, so the change in
             // distance between the two fingers measures the pinch.
             Vector2 touchZeroPrevPos = touchZero.position -touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position -
 touchOne.deltaPosition;

            float prevTouchDeltaMag=(touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

 float deltaMagDiff = prevTouchDeltaMag -
 touchDeltaMag;

            // Fingers moving apart make deltaMagDiff negative and raise the zoom, so 50 pixels of
            // extra spread adds 5 percent, clamped to 0..100. A message is sent every frame while
            // two touches are down.
            zoomValue=Mathf.Clamp(zoomValue-(deltaMagDiff*.1f),0,100);
            zoomSlider.value=zoomValue;
            SendZoomCommand();

        }
        else
        {
            float ScrollWheelChange = Input.GetAxis("Mouse ScrollWheel");

            if (ScrollWheelChange > 0 || ScrollWheelChange < 0) 
            {
                // Each unit of scroll axis adds 5 percent, clamped to 0..100.
                zoomValue=Mathf.Clamp(zoomValue+(ScrollWheelChange*5),0,100);
                zoomSlider.value=zoomValue;
                SendZoomCommand();
            }
        }
    }


    /// <summary>
    /// A non-zero level is stored at once. A drop from non-zero to zero starts a six-second timer
    /// before the stored level becomes 0, and repeated zeros do not restart it. For example, 30
    /// then 0 keeps zoomLevel at 30 for six seconds.
    /// </summary>
    public void UpdateZoomLevel(int val)
    {
        if(zoomDisplayText!=null) zoomDisplayText.text=val+"%";
        if(val!=0)
        {
            DroneSettings.zoomLevel = val;
        }
        else
        {
            if(prevZoomLevel!=0)
            {
                resetActive=true;
                resetTime=6;
            }
            
        }
        prevZoomLevel=val;
    }

    public void OnZoomReset()
    {
        zoomValue = 0;
        zoomSlider.value = zoomValue;
        SendZoomCommand();
    }

    public void OnZoomInClick()
    {
         // Steps up by 10 and caps at 100, so 95 becomes 100.
         zoomValue += 10;
        if (zoomValue >= 100)
        {
            zoomValue = 100;
        }
        zoomSlider.value = zoomValue;
        SendZoomCommand();
        Debug.Log("OnZoomInUp");
    }

    private void OnZoomInSelected()
    {
        isOnZoomInSelected=true;
        
    }
     private void OnZoomInDeselected()
    {
        isOnZoomInSelected=false;
        
    }

    public void OnZoomOutClick()
    {
         // Steps down by 10 and stops at 0, so 5 becomes 0.
         zoomValue -= 10;
        if (zoomValue <= 0)
        {
            zoomValue = 0;
        }
        zoomSlider.value = zoomValue;
        SendZoomCommand();
        Debug.Log("OnZoomOutUp");
    }
     private void OnZoomOutSelected()
    {
        isOnZoomOutSelected=true;
        
    }
     private void OnZoomOutDeselected()
    {
        isOnZoomOutSelected=false;
        
    }

    private void ClickPresed()
    {
        if(isOnZoomInSelected)
        {
            OnZoomInClick();
        }
        if(isOnZoomOutSelected)
        {
            OnZoomOutClick();
        }
    }

    private void CheckGamepadStatus()
    {
        // Gamepad sprites show while left-stick movement is disabled, and this check runs on each
        // west button event.
        gamepadActive=!RalveLixInputManager.leftStickMovementEnable;
        if(gamepadActive)
        {
            zoomInObject.GetComponent<Image>().sprite=ZoomInGamepadSprite;
            zoomOutObject.GetComponent<Image>().sprite=ZoomOutGamepadSprite;
            resetObject.GetComponent<Image>().sprite=ZoomResetGamepadSprite;
        }
        else
        {
            zoomInObject.GetComponent<Image>().sprite=ZoomInSprite;
            zoomOutObject.GetComponent<Image>().sprite=ZoomOutSprite;
            resetObject.GetComponent<Image>().sprite=ZoomResetSprite;
        }
    }

    /// <summary>
    /// Wraps a parameterless action as an event trigger entry, discarding the event data.
    /// </summary>
    private EventTrigger.Entry CreateEntry(EventTriggerType type, UnityEngine.Events.UnityAction call)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry{ eventID = type };
        entry.callback.AddListener(data=>call.Invoke());
        return entry;
    }
}
