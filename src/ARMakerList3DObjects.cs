/*
 * Keeps one 3D marker object in the AR scene for each marker held by ARMarkerManager. Start builds
 * objects for markers already in MakerDictionary, then subscribes to the manager's add, remove,
 * select and ground-update events so the scene follows later changes. OnDestroy unsubscribes and
 * destroys the spawned objects. Every handler reads the same id-keyed dictionary, so ids must be
 * unique and must be present before remove or select events for them arrive.
 */
using System.Collections.Generic;
using UnityEngine;

public class ARMakerList3DObjects : MonoBehaviour
{

    [SerializeField] private GameObject arMakerPrefab;
    [SerializeField] private GameObject arMakerGround;
    [SerializeField] private GameObject arMakerAdmin;

    /// <summary>
    /// Maps marker id to its spawned item; AddMakerObject uses Add, so a second marker with the
    /// same id throws.
    /// </summary>
    Dictionary<int, ARMarker3DItem> list = new Dictionary<int, ARMarker3DItem>();

    /// <summary>
    /// Id of the currently highlighted marker; it starts at 1, so the first MarkerSelected clears
    /// marker 1's highlight if that marker exists.
    /// </summary>
    int prevSelectedId = 1;

    void Start()
    {
        // Markers already in the manager never raise onAddMaker, so they are spawned here before
        // subscribing.
        LoadMakers();
        ARMarkerManager.onAddMaker += AddMakerObject;
        ARMarkerManager.onRemoveMaker += RemoveMarker;
        ARMarkerManager.onMarkerSelected += MarkerSelected;
        ARMarkerManager.onUpdateMakerGround += UpdateMakerGround;
    }

    void OnDestroy()
    {
        ARMarkerManager.onAddMaker -= AddMakerObject;
        ARMarkerManager.onRemoveMaker -= RemoveMarker;
        ARMarkerManager.onMarkerSelected -= MarkerSelected;
        ARMarkerManager.onUpdateMakerGround -= UpdateMakerGround;

        // Unsubscribing leaves the spawned objects in the scene, so they are destroyed here; the
        // Unity null check skips objects already destroyed elsewhere.
        foreach (var item in list.Values)
        {
            if (item.gameObject != null)
            {
                Destroy(item.gameObject);
            }
        }
    }

    void LoadMakers()
    {
        foreach (var item in ARMarkerManager.Instance.MakerDictionary.Values)
        {
            AddMakerObject(item);
        }
    }

    void UpdateMakerGround(ARMarker marker)
    {
        // Updates for ids that were never spawned are ignored; known ones glide to the new
        // position through SetTargetPosition instead of jumping.
        if (list.ContainsKey(marker.id))
        {
            list[marker.id].SetTargetPosition(marker.position);
        }
    }

    void AddMakerObject(ARMarker marker)
    {
        // This only logs when the default prefab is missing; instantiation still goes ahead.
        if (arMakerPrefab == null)
        {
            Debug.Log(" AddMakerObject 3D " + name);
        }

        GameObject markerObject;
        // Type chooses the prefab: 0 gives the admin prefab, 1 the ground prefab, and any other
        // value the default prefab.
        if (marker.type == 0)
        {
            markerObject = Instantiate(arMakerAdmin, ClientARObjectManager.instance.arParent);
        }
        else if (marker.type == 1)
        {
            markerObject = Instantiate(arMakerGround, ClientARObjectManager.instance.arParent);
        }
        else
        {
            markerObject = Instantiate(arMakerPrefab, ClientARObjectManager.instance.arParent);
        }
        markerObject.transform.localPosition = marker.position;
        ARMarker3DItem markerItem = markerObject.GetComponent<ARMarker3DItem>();
        // The id is enlarged with a TextMeshPro size tag on its own line above the place name,
        // e.g. id 3 and "Gate" give "<size=200>3</size>\nGate".
        markerItem.SetTitle("<size=200>" + marker.id + "</size>\n" + marker.placeName);
        list.Add(marker.id, markerItem);
    }

    void RemoveMarker(int key)
    {
        // The key must be in list, because the indexer throws for an unknown id.
        Destroy(list[key].gameObject);
        list.Remove(key);
    }

    void MarkerSelected(int id)
    {
        // The previous highlight is cleared only if that marker still exists, since it may have
        // been removed; the new id must exist or the indexer throws.
        if (list.ContainsKey(prevSelectedId))
        {
            list[prevSelectedId].SetSelected(false);
        }

        list[id].SetSelected(true);
        prevSelectedId = id;
    }

}
