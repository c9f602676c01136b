/*
 * Toggles the minimap between normal and double size and keeps that state in step with other
 * clients over SmartFox. A local toggle flips isMaximized, applies it, and broadcasts a public
 * "changeMapSize" message whose "bs" int is 1 when maximized. An incoming message sets the state
 * from that int and applies it without sending anything back. Observers only receive changes,
 * because their button and input hooks are never registered.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapSizeController : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// The empty delegate lets OnMaximized be raised even when nothing has subscribed.
    /// </summary>
    public static event Action<bool> OnMaximized = delegate { };
    [SerializeField]
    private Transform mapTransform;
    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private Sprite imageOn, imageOff, imageOnSelected, imageOffSelected;
    private bool isMaximized;
    private bool isSelected;

    private void Start()
    {
        SmartfoxManager.onChangeMapSize += OnRemoteMapMaximize;
        if (!DroneSettings.isObserver) 
        {
            GetComponent<Button>().onClick.AddListener(OnMapMaximize);
            RalveLixInputManager.EastButton += OnMapMaximize;
        }
    }
    private void OnDestroy()
    {
        SmartfoxManager.onChangeMapSize -= OnRemoteMapMaximize;
        if (!DroneSettings.isObserver) 
        {
            RalveLixInputManager.EastButton -= OnMapMaximize;
        }
    }

    public void OnRemoteMapMaximize(ISFSObject sfso)
    {
        // Any value other than 1 means normal size.
        if (sfso.GetInt("bs") == 1)
        {
            isMaximized = true;
        }
        else
        {
            isMaximized = false;
        }

        UpdateMapSize();
    }

    private void UpdateMapSize()
    {
        if (isMaximized)
        {
            // When maximized, the map doubles to 0.586 while the button shrinks to 1.5; at normal
            // size the map is 0.293 and the button is 3.
            mapTransform.localScale = new Vector3(0.293f, 0.293f, 0.293f) * 2.0f;
			buttonImage.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        }
        else
        {
            mapTransform.localScale = new Vector3(0.293f, 0.293f, 0.293f);
			buttonImage.transform.localScale = new Vector3(3, 3, 3);
        }

        // The sprite depends on both flags, so it is refreshed to match the current selection.
        if (isSelected) UpdateSelecedImage();
        else UpdateNormalImage();

        OnMaximized(isMaximized);
    }

    public void OnMapMaximize()
    {
        isMaximized = !isMaximized;

        UpdateMapSize();

        ISFSObject objout = new SFSObject();
		objout.PutInt("bs", (isMaximized) ? 1 : 0); 
		SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("changeMapSize", objout));
    }

    private void UpdateNormalImage()
    {
        if (isMaximized) buttonImage.sprite = imageOff;
        else buttonImage.sprite = imageOn;
    }

    private void UpdateSelecedImage()
    {
        if (isMaximized) buttonImage.sprite = imageOffSelected;
        else buttonImage.sprite = imageOnSelected;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
        UpdateNormalImage();
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        UpdateSelecedImage();
    }

}
