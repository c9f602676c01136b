/*
 * Browses media stored on the drone and picks which storage, internal or SD card, it uses, in free
 * flight and discovery modes only. Shared state comes from two static objects on SmartfoxManager.
 * The preview object gives the item count, current index, preview flag and storage location, and
 * the storage object gives the space figures. Choosing an index and pressing preview sends a media
 * request, and the reply URL arrives through MediaPreview and is downloaded into the image.
 * Observers are blocked from preview requests, storage changes and formatting.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MediaPreviewControl : MonoBehaviour
{
    [SerializeField]
    private RawImage previewImage;
    [SerializeField]
    private GameObject previewObject;
    [SerializeField]
    private GameObject loadingObject;
    [SerializeField]
    private GameObject noImageObject;
    [SerializeField]
    private ToggleButtonColor internalStorage;
    [SerializeField]
    private ToggleButtonColor sdStorage;
    [SerializeField]
    private TMP_Text StorageText;
    [SerializeField]
    private Image storageIcon;
    [SerializeField]
    private Sprite storageIconInternal;
    [SerializeField]
    private Sprite storageIconSdcard;
    [SerializeField]
    private TMP_Text currentImageIndexText;
    [SerializeField]
    private TMP_Text totalImagesText;

    private int totalMedia;
    private int selectIndex;
    private int totalspaceSDStorage;
    private int storageLocation;
    private Texture downloadedTexture;

    // Start is called before the first frame update
    void Start()
    {
        // In other modes the object turns itself off before subscribing, so none of the handlers
        // below are added.
        if (!GameStateManager.IsFreeFlightMode && !GameStateManager.IsDiscoveryMode)
        {
            gameObject.SetActive(false);
            return;
        }
        SmartfoxPublicMessages.OnMediaPreview += MediaPreview;
        SmartfoxManager.previewUpdate         += MediaCountUpdate;
        SmartfoxPublicMessages.OnMediaDownloadStop += MediaDownloadStop;
        SmartfoxManager.Onstoragedetails += OnStorageDetails;
        NoImage();
    }

    /// <summary>
    /// Each time the panel is shown it reloads the count and storage data from the shared objects
    /// and requests the selected item. On first activation Unity runs this before Start, so the
    /// subscriptions below are not in place yet.
    /// </summary>
    void OnEnable()
    {
        MediaCountUpdate();
        OnStorageDetails();
        PreviewButtonClicked();
    }

    void OnDestroy()
    {
        SmartfoxPublicMessages.OnMediaPreview -= MediaPreview;
        SmartfoxManager.previewUpdate         -= MediaCountUpdate;
        SmartfoxPublicMessages.OnMediaDownloadStop -= MediaDownloadStop;
         SmartfoxManager.Onstoragedetails -= OnStorageDetails;
    }
    private void MediaCountUpdate()
    {
        if (SmartfoxManager.previewSFSO != null)
        {
            totalMedia = SmartfoxManager.previewSFSO.GetInt("tm");
            selectIndex = SmartfoxManager.previewSFSO.GetInt("ci");
            var preview = SmartfoxManager.previewSFSO.GetInt("pe");
            // sl gives the storage location, 0 for internal and 1 for SD card. It drives both the
            // toggle buttons and the space text.
            storageLocation = SmartfoxManager.previewSFSO.GetInt("sl");
            UpdateStorageButtons();
            // The pe flag, 1 or anything else, decides whether the preview area is visible.
            previewObject.SetActive(preview == 1);
            if (currentImageIndexText != null)
            {
                currentImageIndexText.text = (selectIndex + 1).ToString();
            }

            if (totalImagesText != null)
            {
                // Shows a 1-based position: index 2 of 5 items shows "3/5". With no media the text
                // becomes "NA" and the index label is cleared.
                totalImagesText.text = (selectIndex + 1).ToString() + "/" + totalMedia.ToString();
                if (totalMedia == 0)
                {
                    totalImagesText.text = "NA";
                    currentImageIndexText.text = "";
                }
            }
        }

    }
    private void OnStorageDetails()
    {
        UpdateStorageText();
    }

    private void UpdateStorageText()
    {
        if (SmartfoxManager.storageSFSO != null)
        {
            // ri and ti fill the internal text, and rs and ts fill the SD text, each shown as
            // "first/second MB". ts is also kept so OnSdStorageClicked can tell whether SD may be
            // chosen.
            var residueSpace = SmartfoxManager.storageSFSO.GetInt("ri");
            var totalintspace = SmartfoxManager.storageSFSO.GetInt("ti");
            var rd = SmartfoxManager.storageSFSO.GetInt("rs");
            totalspaceSDStorage = SmartfoxManager.storageSFSO.GetInt("ts");

            // A location other than 0 or 1 leaves the text and icon unchanged.
            if (storageLocation == 0)
            {
                StorageText.text = residueSpace.ToString() + "/" + totalintspace.ToString() + " MB";
                storageIcon.sprite = storageIconInternal;
            }
            if (storageLocation == 1)
            {
                StorageText.text = rd.ToString() + "/" + totalspaceSDStorage.ToString() + " MB";
                storageIcon.sprite = storageIconSdcard;
            }
        }

    }
    private void UpdateStorageButtons()
    {
        // Both toggles are set together so exactly one shows as on for locations 0 and 1. The
        // space text is then refreshed so the label matches the same location.
        if (storageLocation == 0)
        {
            internalStorage.isOn = true;
            sdStorage.isOn = false;
        }
        else if (storageLocation == 1)
        {
            internalStorage.isOn = false;
            sdStorage.isOn = true;
        }

        UpdateStorageText();
    }
    public void LeftButtonClicked()
    {
        // The index stays within 0 to totalMedia - 1. Only the label changes, and no request is
        // sent until preview is pressed.
        if (selectIndex > 0)
        {
            selectIndex--;
            if (currentImageIndexText != null)
            {
                currentImageIndexText.text = (selectIndex + 1).ToString();
            }
        }
    }
    public void RightButtonClicked()
    {
        if (selectIndex < totalMedia - 1)
        {
            selectIndex++;
            if (currentImageIndexText != null)
            {
                currentImageIndexText.text = (selectIndex + 1).ToString();
            }
        }
    }
    public void PreviewButtonClicked()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        if (totalMedia > 0)
        {
            // Requests the selected index, and the reply URL comes back through MediaPreview. The
            // loading object stays visible until LoadTexture hides it on success or failure.
            SmartfoxManager.instance.sfsPublicMessages.SendMeadiaRequest(selectIndex, 0);

            loadingObject.SetActive(true);
        }
    }
    public void OnInternalStorageClicked()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        // The location is set locally and sent at once, without waiting for the drone to confirm
        // it through a new preview object.
        storageLocation = 0;
        SmartfoxManager.instance.sfsPublicMessages.sendMediaLocation(storageLocation);
        UpdateStorageButtons();
    }

    public void OnSdStorageClicked()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }

        // SD can be chosen only after the storage data reports a nonzero SD total (ts). Otherwise
        // the click changes nothing.
        if (totalspaceSDStorage != 0)
        {
            storageLocation = 1;
            SmartfoxManager.instance.sfsPublicMessages.sendMediaLocation(storageLocation);
            UpdateStorageButtons();
        }
    }
    void TextureDownloaded(int index, Texture texture)
    {
        // Destroys the previously shown texture so previews don't pile up in memory. The check
        // skips destroying a texture delivered again.
        if (downloadedTexture != null && downloadedTexture != texture)
        {
            Destroy(downloadedTexture);
        }
        downloadedTexture = texture;
        previewImage.texture = texture;
        previewImage.gameObject.SetActive(true);
        if (noImageObject != null)
        {
            noImageObject.SetActive(false);
        }
        // The selection follows the index in the reply, so the counter shows the item actually
        // downloaded even if the user browsed further in the meantime.
        selectIndex = index;
        if (totalImagesText != null)
        {
            totalImagesText.text = (selectIndex + 1).ToString() + "/" + totalMedia.ToString();
        }
        Debug.Log("TextutreDownloaded " + index.ToString());
    }

    public void MediaPreview(int index, string url)
    {
        
            Debug.Log("TextutreDownloaded data " + index.ToString());
            // Each received URL starts a download with no check of open state or observer role, so
            // observers see previews that others request.
            StartCoroutine(LoadTexture(index, url));        

    }

    private void NoImage()
    {
        loadingObject.SetActive(false);
        if (noImageObject != null)
        {
            noImageObject.SetActive(true);
        }
        previewImage.gameObject.SetActive(false); 
    }

    IEnumerator LoadTexture(int index, string url)
    {
        Debug.Log(index.ToString() + " " + url);
        // The loading indicator shows for the whole download, and both outcomes below turn it off.
        loadingObject.SetActive(true);
       
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))

        {

            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                NoImage();
                Debug.Log("preview image" + uwr.error);
            }
            else
            {
                Texture2D webTexture = DownloadHandlerTexture.GetContent(uwr);
                
                loadingObject.SetActive(false);
                TextureDownloaded(index, (Texture)webTexture);
            }

        }
    }

    void MediaDownloadStop()
    {
        NoImage();

    }

    public void OnFormatClicked()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }
        // Any location other than 0 is worded as the SD card in the prompt, but FormatMedia sends
        // a message only for locations 0 and 1.
        if (storageLocation == 0)
        {
            PopupWindowManager.Instance.CreateWindow("Do you want to format internal memory ?", FormatMedia, CancelCallabck);
        }
        else
        {
            PopupWindowManager.Instance.CreateWindow("Do you want to format sd card ?", FormatMedia, CancelCallabck);
        }
    }

    /// <summary>
    /// Runs as the confirm action of the popup. It checks the observer role again and sends the
    /// format message for the storage location at confirm time.
    /// </summary>
    private void FormatMedia()
    {
        if (DroneSettings.isObserver)
        {
            return;
        }

        if (storageLocation == 0)
        {
            SmartfoxManager.instance.SendPublicMessage("formatintern");
        }
        else if (storageLocation == 1)
        {
            SmartfoxManager.instance.SendPublicMessage("formatsd");
        }
    }

    /// <summary>
    /// Passed as the popup's cancel action and does nothing.
    /// </summary>
    void CancelCallabck()
    {

    }

  
}
