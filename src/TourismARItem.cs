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

    /// <summary>
    /// Shows the description at once; the picture follows when its download finishes.
    /// </summary>
    public void Load(string description, string imageUrl, int id)
    {
        this.id = id;
        descriptionText.text = description;
        if (!string.IsNullOrEmpty(imageUrl))
        {
            StartCoroutine(LoadImage(imageUrl));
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
