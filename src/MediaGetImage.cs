/*
 * Runs a collapsible preview of the newest media item on the drone, kept in sync between clients.
 * A local click, not allowed for observers, broadcasts the open state and, when media exists, asks
 * for the last item after half a second. Toggles from other clients arrive through
 * MeadiaRequestRemote and only mirror the display. Preview URLs arrive through MediaPreview and
 * are downloaded only while the preview is open, each new texture replacing the last.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using PathCreation;

public class MediaGetImage : MonoBehaviour
{
    [SerializeField]
    private RawImage previewImage;
    [SerializeField]
    private GameObject previewObject;
    [SerializeField]
    private GameObject loadingObject;
    [SerializeField]
    private RectTransform iconRectTrans;
    public bool isOn;
    private int totalMedia;
    private int selectIndex;
    private Texture downloadedTexture;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxPublicMessages.OnMediaPreview += MediaPreview;
        SmartfoxManager.previewUpdate += MediaCountUpdate;
        SmartfoxPublicMessages.OnMediaDownloadStop += MediaDownloadStop;
        SmartfoxPublicMessages.OnMeadiaRequestSync += MeadiaRequestRemote;
        // Reads any preview data that arrived before this object started, because previewUpdate
        // only reports later changes.
        MediaCountUpdate();
        NoImage();
    }

    void OnDestroy()
    {
        SmartfoxPublicMessages.OnMediaPreview -= MediaPreview;
        SmartfoxManager.previewUpdate -= MediaCountUpdate;
        SmartfoxPublicMessages.OnMediaDownloadStop -= MediaDownloadStop;
        SmartfoxPublicMessages.OnMeadiaRequestSync -= MeadiaRequestRemote;

    }
    private void MediaCountUpdate()
    {
        if (SmartfoxManager.previewSFSO != null)
        {
            // tm is the total media count, which decides whether opening the preview shows the
            // panel and sends a request.
            totalMedia = SmartfoxManager.previewSFSO.GetInt("tm");
            selectIndex = SmartfoxManager.previewSFSO.GetInt("ci");
            var preview = SmartfoxManager.previewSFSO.GetInt("pe");
        }
    }
    private void MeadiaRequestRemote(bool s)
    {
        isOn = s;
        if (isOn)
        {
            // Turning the icon 180 degrees marks the open state, and the identity rotation below
            // marks closed.
            iconRectTrans.localRotation = Quaternion.Euler(0, 0, 180);
            // With zero media the icon still flips, but no panel or loading indicator appears.
            if (totalMedia > 0)
            {
                previewObject.SetActive(true);
                loadingObject.SetActive(true);
            }

        }
        else
        {
            iconRectTrans.localRotation = Quaternion.identity;
            previewObject.SetActive(false);
        }
    }
    public void PreviewButtonClicked()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        isOn = !isOn;
        // The new state is broadcast before any local change, so other clients mirror the panel
        // through MeadiaRequestRemote without sending their own request.
        SmartfoxManager.instance.sfsPublicMessages.SendMeadiaRequestSync(isOn);
        if (isOn)
        {
            iconRectTrans.localRotation = Quaternion.Euler(0, 0, 180);
            if (totalMedia > 0)
            {
                StartCoroutine(SendRquest());
                previewObject.SetActive(true);
                loadingObject.SetActive(true);
            }

        }
        else
        {
            iconRectTrans.localRotation = Quaternion.identity;
            previewObject.SetActive(false);
        }
    }

    IEnumerator SendRquest()
    {
        yield return new WaitForSeconds(0.5f);
        // Asks for the last index, totalMedia - 1, so with five items it asks for index 4. The
        // request goes out half a second after the sync message.
        SmartfoxManager.instance.sfsPublicMessages.SendMeadiaRequest(totalMedia - 1, 1);
    }

    void TextureDownloaded(int index, Texture texture)
    {
        // Destroys the texture shown before so repeated previews don't pile up in memory. The
        // comparison avoids destroying a texture that is delivered again.
        if (downloadedTexture != null && downloadedTexture != texture)
        {
            Destroy(downloadedTexture);
        }
        downloadedTexture = texture;
        previewImage.texture = texture;
        previewImage.gameObject.SetActive(true);
        previewObject.SetActive(true);
        selectIndex = index;
        Debug.Log("TextutreDownloaded");
    }

    public void MediaPreview(int index, string url)
    {
        // URLs that arrive while the preview is closed are ignored, and no download starts.
        if (isOn)
        {
            previewObject.SetActive(true);
            previewImage.gameObject.SetActive(false);
            loadingObject.SetActive(true);
            Debug.Log("TextutreDownloaded data ");
            StartCoroutine(LoadTexture(index, url));
        }

    }

    private void NoImage()
    {
        loadingObject.SetActive(false);
        previewObject.SetActive(false);
    }

    IEnumerator LoadTexture(int index, string url)
    {
        Debug.Log(index.ToString() + " " + url);

        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            yield return uwr.SendWebRequest();

            // On failure both the loading and preview objects are hidden.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                NoImage();
                Debug.Log("preview image" + uwr.error);
            }
            else
            {
                Texture2D webTexture = DownloadHandlerTexture.GetContent(uwr);
                // The loading indicator is hidden before the texture is applied, and
                // TextureDownloaded then makes the image and panel visible.
                loadingObject.SetActive(false);
                TextureDownloaded(index, (Texture)webTexture);
            }

        }
    }

    void MediaDownloadStop()
    {
        NoImage();

    }
}
