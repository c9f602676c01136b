/*
 * Shows one numbered tourism map entry and, when it starts, downloads its picture from a URL into
 * imageTexture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MapTourishItem : MonoBehaviour
{
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Sprite _buttonSelected, _buttonNormal;
    public Button mapButton;
    public Text numberText;
    public RawImage locationImage;
    public string description;
    public string placeName;
    public string imageUrl;
    public Texture imageTexture;

    private void Start()
    {
        // This uses imageUrl as it stands at Start, so Load must run before then for its URL to be
        // fetched.
        StartCoroutine(LoadImage(imageUrl));
    }

    public void Load(string titleStr, string url)
    {
        imageUrl = url;
        numberText.text = titleStr;
    }

    public void ButtonSelected(bool active)
    {
        if (active)
        {
            _image.sprite = _buttonSelected;
        }
        else
        {
            _image.sprite = _buttonNormal;
        }
    }

    private IEnumerator LoadImage(string str)
    {
        Texture2D texture;
        using (var uwr = UnityWebRequestTexture.GetTexture(str))
        {
            yield return uwr.SendWebRequest();
            // On a network or HTTP error only the message is logged and imageTexture keeps its
            // previous value; the texture is never assigned to locationImage here.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                texture = DownloadHandlerTexture.GetContent(uwr);
                imageTexture = texture;
            }
        }
    }

}
