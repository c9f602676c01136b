// Stand-in for the MediaPlayerCtrl video-player plugin (headless, decodes nothing): a non-empty m_strFileName counts as an opened stream whose first frame is "ready" on the next frame; a stream that UnityEngine.StandIn.VideoStreams.Fails names reports an IO error instead.
using UnityEngine;
using UnityEngine.StandIn;

public class MediaPlayerCtrl : MonoBehaviour, IShowable
{
    public enum MEDIAPLAYER_ERROR
    {
        MEDIAPLAYER_ERROR_NONE,
        MEDIAPLAYER_ERROR_IO,
        MEDIAPLAYER_ERROR_UNSUPPORTED
    }

    public delegate void VideoFirstFrameReady();

    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    /// <summary>The stream or file to play; setting it (re)opens the stream on the next frame.</summary>
    public string m_strFileName = "";

    public VideoFirstFrameReady OnVideoFirstFrameReady;

    public VideoError OnVideoError;

    /// <summary>True from UnloadVideo until the player has let the stream go (one frame later).</summary>
    public bool isUnloading;

    float volume = 1f;

    // The name of the stream that is open (or failed), so a change of m_strFileName is noticed.
    string openedName = "";

    bool playing;

    // Set when the stream named by openedName failed to open.
    bool failed;

    void Update()
    {
        if (isUnloading)
        {
            Close();
            isUnloading = false;
            return;
        }

        string fileName = m_strFileName ?? "";
        if (fileName == openedName)
        {
            return;
        }

        openedName = fileName;
        playing = false;
        failed = false;
        if (fileName.Length == 0)
        {
            return;
        }

        if (VideoStreams.Fails != null && VideoStreams.Fails(fileName))
        {
            failed = true;
            if (OnVideoError != null)
            {
                OnVideoError(MEDIAPLAYER_ERROR.MEDIAPLAYER_ERROR_IO, MEDIAPLAYER_ERROR.MEDIAPLAYER_ERROR_NONE);
            }
            return;
        }

        playing = true;
        if (OnVideoFirstFrameReady != null)
        {
            OnVideoFirstFrameReady();
        }
    }

    /// <summary>Stops the stream at once.</summary>
    public void UnLoad()
    {
        Close();
    }

    /// <summary>Starts letting the stream go; isUnloading stays true until a frame has passed.</summary>
    public void UnloadVideo()
    {
        isUnloading = true;
    }

    public void SetVolume(float fVolume)
    {
        volume = Mathf.Clamp01(fVolume);
    }

    void Close()
    {
        playing = false;
        failed = false;
        // The current name counts as handled, so only a new name opens a stream again.
        openedName = m_strFileName ?? "";
    }

    public string Show()
    {
        string state = playing ? "playing" : failed ? "error" : openedName.Length > 0 ? "stopped" : "no video";
        return "video " + (string.IsNullOrEmpty(m_strFileName) ? "-" : m_strFileName) + " (" + state + ", volume " + volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ")";
    }

    void OnDestroy()
    {
        Close();
    }
}
