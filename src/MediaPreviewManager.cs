/*
 * A single static instance listens for media preview URLs, downloads each one as a texture and
 * raises OnTextureDownloaded with its index. Requests go out through SendRequest. GetImage sends a
 * request and returns null right away, so callers receive the texture only through the event.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.UI;

public class MediaPreviewManager
{
    public static readonly MediaPreviewManager instance = new MediaPreviewManager();
    public int currentIndex;

    /// <summary>
    /// Starts with an empty delegate so raising the event with no subscribers does not throw.
    /// </summary>
    public static event Action<int, Texture> OnTextureDownloaded = delegate { };
    private MediaPreviewManager()
    {
        // The subscription is made once, when the static instance is created, and lasts for the
        // rest of the program.
        SmartfoxPublicMessages.OnMediaPreview += MediaPreview;
    }

    public static MediaPreviewManager Instance
    {
        get
        {
            return instance;
        }
    }

    public Texture GetImage(int index)
    {
        SendRequest(index);
        return null;
    }

    public void SendRequest(int index)
    {
        SmartfoxManager.instance.sfsPublicMessages.SendMeadiaRequest(index, 0);
    }
    public void MediaPreview(int index, string url)
    {
        Debug.Log("TextutreDownloaded data ");
        LoadTexture(index, url);

    }

    private async void LoadTexture(int index, string url)
    {
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {

            await uwr.SendWebRequest();
            // On a network or HTTP error only a log line is written, and no event is raised for
            // that index.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("preview image" + uwr.error);
            }
            else
            {
                Texture2D webTexture = DownloadHandlerTexture.GetContent(uwr);
                MediaPreviewManager.OnTextureDownloaded(index, (Texture)webTexture);
            }

        }

    }
}
