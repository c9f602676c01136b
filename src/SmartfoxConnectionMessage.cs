/*
 * Shows a connected or reconnecting status, driven by SmartfoxManager connect and disconnect
 * events.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmartfoxConnectionMessage : MonoBehaviour
{
    [SerializeField] Image statusImage;
    [SerializeField] Text statusText;
    void Start()
    {
        SmartfoxManager.onSFSDisconnect += OnSfsDissConnect;
        SmartfoxManager.onSFSConnect    += OnSfsConnect;
        // The starting status is set from whether a room is joined, since events raised before
        // Start were missed.
        if (SmartfoxManager.instance.myRoom!=null)
        {
            OnSfsConnect();
        }
        else
        {
            OnSfsDissConnect();
        }
    }
    /// <summary>
    /// Removing the handlers keeps the static events from calling this component after it is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        SmartfoxManager.onSFSDisconnect -= OnSfsDissConnect;
        SmartfoxManager.onSFSConnect    -= OnSfsConnect;
    }
    public void OnSfsDissConnect()
    {
        statusText.text    = "Reconnecting";
        statusImage.color= Color.red;
    }
    public void OnSfsConnect()
    {
        statusText.text    = "connected";
        statusImage.color= Color.green;
    }
}
