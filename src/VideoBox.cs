/*
 * Tracks one video stream box through load, success, error and unload, using a MediaPlayerCtrl on
 * the same object. Init must run first to store the stream id and subscribe to the player's
 * first-frame and error events. Load sets the file name from VideoStreamsList and shows the render
 * object. The first-frame and error events then clear isLoading, which lets a loading queue move
 * on.
 */
using DroneVR;
using UnityEngine;

public class VideoBox : MonoBehaviour
{
    [SerializeField] GameObject videoRenderObject;

    public bool isEnabled;
    public string streamId;
    public bool isLoaded = false;
    public bool isLoading = false;
    private bool isVideoLoadError = false;

    private MediaPlayerCtrl player;

    public void Init(string id)
    {
        streamId = id;
        player = GetComponent<MediaPlayerCtrl>();
        player.OnVideoFirstFrameReady += VideoLoaded;
        player.OnVideoError += VideoLoadError;
    }

    public void Load()
    {
        // A box disabled while it waited in the queue is not loaded, so the queue moves on.
        if (!isEnabled)
        {
            return;
        }
        player.m_strFileName = VideoStreamsList.streams?[streamId].str;
        isLoading = true;
        isLoaded = false;
        isVideoLoadError = false;
        videoRenderObject.SetActive(true);
    }

    public void UnLoad()
    {
        // UnLoad also clears isLoading, so a box unloaded in the middle of a load stops holding
        // the loading slot.
        player.m_strFileName = "";
        isLoading = false;
        videoRenderObject.SetActive(false);
        player.UnLoad();
    }

    void VideoLoaded()
    {
        isLoaded = true;
        isLoading = false;
        Debug.Log("VideoLoaded " + streamId);
    }

    void VideoLoadError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
    {
        isVideoLoadError = true;
        isLoading = false;
        Debug.Log(" Problem with video connection, please contact flight coordinator. Error code " + errorCode.ToString());
    }
}
