/*
 * Side window of the control room that shows data and a video stream for whichever drone or camera
 * ControlRoomManager reports as selected. Selecting a drone shows or hides rows by item type,
 * fills the drone panel and loads its stream, while update events only refresh the text. Selecting
 * a camera fills the camera panel from its keyed data and loads its publish URL. LoadVideoPlayer
 * replaces the player only when the URL changes, and the maximize button toggles between two fixed
 * sizes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



public class SectorRoomLeftWindow : MonoBehaviour
{

    [SerializeField] GameObject videoPlayerPrefab;
    [SerializeField] TMP_Text battaryText;
    [SerializeField] TMP_Text speedText;
    [SerializeField] TMP_Text compassText;
    [SerializeField] TMP_Text signalText;
    [SerializeField] TMP_Text altitudeText;
    [SerializeField] TMP_Text userText;
    [SerializeField] TMP_Text leftCodeText;
    [SerializeField] TMP_Text observerCodeText;
    [SerializeField] TMP_Text cameraNameText;
    [SerializeField] Image cameraTypeImage;
    [SerializeField] Sprite[] cameraTypeSprite;
    [SerializeField] TMP_Text hFOVText;
    [SerializeField] TMP_Text vFOVText;
    [SerializeField] TMP_Text cameraTiltText;
    [SerializeField] TMP_Text cameraAngleText;
    [SerializeField] GameObject dronePanel;
    [SerializeField] GameObject cameraPanel;
    [SerializeField] GameObject noVideoObject;
    [SerializeField] Image maximizeButtonImage;
    [SerializeField] Sprite maximizeSprite;
    [SerializeField] Sprite minimizeSprite;

    bool mazimized = false;

    MediaPlayerCtrl videoPlayer;

    private void Start()
    {
        ControlRoomManager.OnDroneItemSelected += OnDroneItemSelected;
        ControlRoomManager.OnDroneItemSelectedUpdate += OnDroneSelectedUpdate;
        ControlRoomManager.OnCameraItemSelected += OnCameraItemSelected;
    }

    private void OnDestroy()
    {
        ControlRoomManager.OnDroneItemSelected -= OnDroneItemSelected;
        ControlRoomManager.OnCameraItemSelected -= OnCameraItemSelected;
        ControlRoomManager.OnDroneItemSelectedUpdate -= OnDroneSelectedUpdate;
    }

    public void OnDroneItemSelected(DroneInfo drone)
    {
        // A null drone clears the window: placeholder shown, player destroyed, drone panel hidden,
        // and loadedUrl emptied so the next stream always loads.
        if (drone == null)
        {
            noVideoObject.SetActive(true);

            if (videoPlayer != null)
                Destroy(videoPlayer.gameObject);

            videoPlayer = null;
            dronePanel.SetActive(false);
            loadedUrl = "";
            return;
        }

        if (drone.type == ItemType.GIMBAL)
        {
            // Each row is the label's parent object; gimbal items hide their speed, signal,
            // altitude and observer code rows.
            speedText.transform.parent.gameObject.SetActive(false);
            signalText.transform.parent.gameObject.SetActive(false);
            altitudeText.transform.parent.gameObject.SetActive(false);
            observerCodeText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            speedText.transform.parent.gameObject.SetActive(true);
            signalText.transform.parent.gameObject.SetActive(true);
            altitudeText.transform.parent.gameObject.SetActive(true);
            observerCodeText.transform.parent.gameObject.SetActive(true);
        }


        // Fills the texts through the same handler used for later updates.
        OnDroneSelectedUpdate(drone);
        dronePanel.SetActive(true);
        cameraPanel.SetActive(false);

        LoadVideoPlayer(drone.streamurl);
    }

    private void OnDroneSelectedUpdate(DroneInfo drone)
    {
        battaryText.text = drone.batteryLevel + "%";
        // Casting to int truncates, so a speed of 12.8 shows as 12 mph.
        speedText.text = ((int)drone.speed).ToString() + " mph";
        compassText.text = ((int)drone.angle).ToString() + " DEG";
        signalText.text = drone.wifiSingal + "%";
        altitudeText.text = ((int)drone.droneAltitude) + " ft";
        userText.text = drone.roomName;
        leftCodeText.text = drone.leftcode + "";
        observerCodeText.text = drone.observerCode + "";
    }

    public void OnCameraItemSelected(CameraInfo cam)
    {
        dronePanel.SetActive(false);
        cameraPanel.SetActive(true);

        cameraNameText.text = cam.data["camerea_name"].str;
        vFOVText.text = cam.data["vfov"].str;
        hFOVText.text = cam.data["hfov"].str;
        int typeIndex = 0;
        // A non-numeric camera_type leaves typeIndex at 0, the first sprite; the value must index
        // within cameraTypeSprite.
        int.TryParse(cam.data["camera_type"].str, out typeIndex);
        cameraTypeImage.sprite = cameraTypeSprite[typeIndex];
        // Resizes the image to the chosen sprite's own pixel size.
        cameraTypeImage.SetNativeSize();
        cameraTiltText.text = cam.data["tilt"].str;
        cameraAngleText.text = cam.data["camera_degrees"].str;

        LoadVideoPlayer(cam.data["publish_url"].str);
    }

    /// <summary>
    /// URL of the stream in the current player, empty when there is none.
    /// </summary>
    string loadedUrl = "";

    private void LoadVideoPlayer(string url)
    {
        Debug.Log("video url " + url);
        // The same URL keeps the running player, so reselecting an item does not restart its
        // stream; url must not be null since Equals is called on it.
        if (url.Equals(loadedUrl))
            return;

        // Placeholder stays up until VideoLoaded hides it on the new player's first frame.
        noVideoObject.SetActive(true);

        if (videoPlayer != null)
            Destroy(videoPlayer.gameObject);

        GameObject playerObject = Instantiate(videoPlayerPrefab);
        videoPlayer = playerObject.GetComponent<MediaPlayerCtrl>();

        videoPlayer.m_strFileName = url;
        loadedUrl = url;

        videoPlayer.OnVideoFirstFrameReady += VideoLoaded;
    }

    private void VideoLoaded()
    {
        noVideoObject.SetActive(false);
    }

    public void OnPilotClicked()
    {

    }

    public void OnObserverClicked()
    {

    }

    public void OnMaximizeClicked()
    {
        // Switches between 868×540 and 434×270, twice and once the base size, and shows the icon
        // for the action the next click performs.
        mazimized = !mazimized;
        if (mazimized)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(868, 540);
            maximizeButtonImage.sprite = minimizeSprite;

        }
        else
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(434, 270);
            maximizeButtonImage.sprite = maximizeSprite;
        }
    }

}
