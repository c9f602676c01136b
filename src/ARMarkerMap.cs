/*
 * Shows AR markers as clickable items on a 2D map and, in add mode, turns map clicks into new
 * markers. At Start it builds items for markers already in ARMarkerManager. It then follows
 * additions, removals, selection and ground-unit moves through ARMarkerManager's static events,
 * plus reference-point and map-size events. Items are stored by marker id in list and are placed
 * with mapXFactor and mapYFactor rather than the AR factors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ARMarkerMap : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    GameObject ARMakerMapItemLPrefab;

    [SerializeField]
    RectTransform referencePoint;

    [SerializeField]
    Transform objectsParent;




    /// <summary>
    /// Map items keyed by the same marker ids as ARMarkerManager.MakerDictionary.
    /// </summary>
    Dictionary<int, ARMarkerMapItem> list = new Dictionary<int, ARMarkerMapItem>();
    /// <summary>
    /// Starts at 0, which ARMarkerManager never assigns, so the first selection has nothing to
    /// un-highlight.
    /// </summary>
    int prevSelectedId;
    void Start()
    {
        foreach (ARMarker marker in ARMarkerManager.Instance.MakerDictionary.Values)
        {
            AddMarker(marker);
        }


        ARMarkerManager.onAddMaker += AddMarker;
        ARMarkerManager.onRemoveMaker += RemoveMarker;
        ARMarkerManager.onMarkerSelected += MarkerSelected;
        SmartfoxPublicMessages.OnRefPointSeted += SetRefPoint;
        MapSizeController.OnMaximized += MapMaximized;
        ARMarkerManager.onUpdateMakerGround += UpdateMarkerGround;

        // Applies the reference point state SmartfoxManager already holds, so the map is correct
        // before any OnRefPointSeted event.
        SetRefPoint(SmartfoxManager.instance.isRefPointSet, SmartfoxManager.instance.refLongitude, SmartfoxManager.instance.refLatitude);

    }

    private void OnDestroy()
    {
        ARMarkerManager.onAddMaker -= AddMarker;
        ARMarkerManager.onRemoveMaker -= RemoveMarker;
        ARMarkerManager.onMarkerSelected -= MarkerSelected;
        SmartfoxPublicMessages.OnRefPointSeted -= SetRefPoint;
        ARMarkerManager.onUpdateMakerGround -= UpdateMarkerGround;
        MapSizeController.OnMaximized -= MapMaximized;
    }


   

    /// <summary>
    /// Moves an existing item to the marker's new latitude/longitude. Markers without an item are
    /// ignored.
    /// </summary>
    private void UpdateMarkerGround(ARMarker marker)
    {

        if (list.ContainsKey(marker.id))
        {
            int key = marker.id;
            
            float newMapXScale = (float)((DroneSettings.mapData.centerLongitude - marker.longitude) * DroneSettings.mapData.mapXFactor);
            float newMapYScale = (float)((DroneSettings.mapData.centerLatitude - marker.latitude) * DroneSettings.mapData.mapYFactor);

            list[key].GetComponent<RectTransform>().anchoredPosition = new Vector2(newMapXScale, newMapYScale);
        }
    }

    private void AddMarker(ARMarker marker)
    {
        GameObject gameObject = Instantiate(ARMakerMapItemLPrefab, objectsParent, false);
        ARMarkerMapItem item = gameObject.GetComponent<ARMarkerMapItem>();
        int key=marker.id;
        item.Load(key + "", marker.type);

        if (!DroneSettings.isObserver)
        {
            // The lambda captures key, so each item selects its own marker. Observers get no click
            // handler.
            gameObject.GetComponent<Button>().onClick.AddListener(() => {
                ARMarkerManager.Instance.ItemSelected(key);
            });

        }

         // Dictionary.Add throws for an id that already has an item, so each marker id must arrive
         // once.
         list.Add(marker.id, item);
        // The map position is the offset from the map centre times the map factor. For example,
        // centre longitude 10.0, marker longitude 9.999 and mapXFactor 5000 give x = 5.
        float newMapXScale  = (float)((DroneSettings.mapData.centerLongitude - marker.longitude) * DroneSettings.mapData.mapXFactor);
        float newMapYScale = (float)((DroneSettings.mapData.centerLatitude - marker.latitude) * DroneSettings.mapData.mapYFactor);
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(newMapXScale, newMapYScale);


    }

    /// <summary>
    /// Assumes the id has an item; otherwise the indexer throws KeyNotFoundException.
    /// </summary>
    private void RemoveMarker(int key)
    {
       Destroy(list[key].gameObject);
        list.Remove(key);
    }

    /// <summary>
    /// Clears the previous item's highlight if that item still exists, then highlights the new one.
    /// The new id must have an item.
    /// </summary>
    private void MarkerSelected(int id)
    {
        if (list.ContainsKey(prevSelectedId))
        {
            list[prevSelectedId].ButtonSelected(false);
        }
        list[id].ButtonSelected(true);
        prevSelectedId = id;
    }
     
    /// <summary>
    /// Acts only in free-flight or discovery mode with add mode on. It converts the click to this
    /// rectangle's local point, inverts the map projection and adds a type-2 marker there. With
    /// centre longitude 10.0, mapXFactor 5000 and a click at x = 5, lon = 10.0 - 5/5000 = 9.999.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("pointer click 0");
        if (!GameStateManager.IsFreeFlightMode && !GameStateManager.IsDiscoveryMode)
        {
            return;
        }
        Debug.Log("pointer click ");
        if (ARMarkerManager.Instance.isAddActive)
        {
            Debug.Log("pointer click 1");
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector2 localCursor;
            // Returns false when the screen point cannot be projected onto the rectangle's plane,
            // and the click is then dropped.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localCursor))
            {
                return;
            }

            Debug.Log("LocalCursor:" + localCursor);

            double lat, lon;
            lon= DroneSettings.mapData.centerLongitude - localCursor.x  / DroneSettings.mapData.mapXFactor;
            lat = DroneSettings.mapData.centerLatitude - localCursor.y / DroneSettings.mapData.mapYFactor;

            ARMarkerManager.AddMaker(lon, lat);
     
            
        }
    }


    /// <summary>
    /// Shows the reference point at its map position when set and hides it otherwise. Without a
    /// referencePoint object it does nothing.
    /// </summary>
    public void SetRefPoint(bool isSet,double lon, double lat)
    {
        if (referencePoint == null)
        {
            return;
        }
        if (isSet)
        {
            referencePoint.gameObject.SetActive(true);
            float newMapXScale = (float)((DroneSettings.mapData.centerLongitude - lon) * DroneSettings.mapData.mapXFactor);
            float newMapYScale = (float)((DroneSettings.mapData.centerLatitude - lat) * DroneSettings.mapData.mapYFactor);

            referencePoint.anchoredPosition = new Vector2(newMapXScale, newMapYScale);
        }
        else
        {
            referencePoint.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maximizing halves every existing item's scale, and restoring sets it back to 1.
    /// </summary>
    private void MapMaximized(bool isMaximized)
    {

        Vector3 scale = Vector3.one;
        if (isMaximized)
        {
            scale = new Vector3(0.5f, 0.5f, 0.5f);
        }

        foreach (ARMarkerMapItem item in list.Values)
        {
            item.transform.localScale = scale;
        }
    
    }
}
