using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// A sightseeing place shown in AR, with its description and picture.
/// </summary>
public class TourismARItem : MonoBehaviour
{
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private RawImage placeImage;

    private int id;
    private string pendingImageUrl;

    /// <summary>
    /// Shows the description at once; the picture follows when its download finishes. Places are
    /// made under the AR root while it is hidden, and a hidden object cannot run the download, so it
    /// starts when the place is first shown.
    /// </summary>
    public void Load(string description, string imageUrl, int id)
    {
        this.id = id;
        descriptionText.text = description;
        pendingImageUrl = imageUrl;
        if (isActiveAndEnabled)
        {
            LoadPendingImage();
        }
    }

    void OnEnable()
    {
        LoadPendingImage();
    }

    void LoadPendingImage()
    {
        if (!string.IsNullOrEmpty(pendingImageUrl))
        {
            StartCoroutine(LoadImage(pendingImageUrl));
            pendingImageUrl = null;
        }
    }

    IEnumerator LoadImage(string url)
    {
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            yield return uwr.SendWebRequest();
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                placeImage.texture = DownloadHandlerTexture.GetContent(uwr);
            }
        }
    }
}
