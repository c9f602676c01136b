/*
 * Singleton that survives scene loads and builds AR objects from server data under one parent.
 * LoadObjects creates a prefab for each entry and stores it under the entry's id. UpdateWeapon
 * creates a missile the first time it sees an id and moves it on later messages. RemoveObject
 * destroys a weapon or hides an AR object, looked up by id.
 */
using Sfs2X;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using System.Globalization;
public class ARObjectManager : MonoBehaviour
{
    public static ARObjectManager instance;

    [SerializeField] private Transform arParent;
    [SerializeField] private GameObject datacenterPrefab;
    [SerializeField] private GameObject bunkerPrefab;
    [SerializeField] private GameObject portalPrefab;
    [SerializeField] private GameObject defensePrefab;
    [SerializeField] private GameObject missilePrefab;
    [SerializeField] private Color[] colors;
    /// <summary>
    /// Both maps are keyed by server ids, and Add throws when an id repeats.
    /// </summary>
    Dictionary<int, GameObject> weapons = new Dictionary<int, GameObject>();
    Dictionary<int, GameObject> arObejcts = new Dictionary<int, GameObject>();

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    public void LoadObjects(ISFSObject sfso)
    {
        var objects = sfso.GetSFSArray("objects");
        // Reads the first entry before the loop, when the array has one.
        var obj = objects.Size() > 0 ? objects.GetSFSObject(0) : null;
        if (obj != null) Debug.Log(" sa  " + obj.GetUtfString("latitude"));
        for (int i = 0; i < objects.Size(); i++)
        {
            obj = objects.GetSFSObject(i);
            int objID = obj.GetInt("objectID");
            if (objID != 0)
            {
                double lat = 0;
                double lon = 0;
                double alt = 0;
                double northAngle = 0;
                // A missing or unparsable rotation leaves northAngle at 0, because TryParse sets
                // it to zero on failure.
                double.TryParse(obj.GetUtfString("rotation"), NumberStyles.Float, CultureInfo.InvariantCulture, out northAngle);
                Debug.Log("lat " + lat + " lon" + lon + " alt" + alt);
                float posX = (float)obj.GetDouble("x"),
                    posY = (float)obj.GetDouble("y"),
                    posZ = (float)obj.GetDouble("z");
                GameObject arObject;
                // objectID 4 picks the bunker, 3 the portal and 5 the defense prefab; any other
                // nonzero value also falls back to the bunker.
                if (objID == 4){ arObject = Instantiate(bunkerPrefab, arParent, false); }
                else if (objID == 3) { arObject = Instantiate(portalPrefab, arParent, false); }
                else if (objID == 5) { arObject = Instantiate(defensePrefab, arParent, false); }
                else { arObject = Instantiate(bunkerPrefab, arParent, false); }

                // These values are relative to arParent, because instantiation passed
                // worldPositionStays false.
                arObject.transform.localPosition = new Vector3(posX, posY, posZ);
                arObject.transform.localEulerAngles = new Vector3(0, (float)northAngle, 0);

                // The key is the entry's id, not its objectID, and a repeated id throws here.
                arObejcts.Add(obj.GetInt("id"), arObject);
            }
        }
    }
    public void RemoveObject(ISFSObject sfso)
    {
        int _id = sfso.GetInt("uniqueId");
        Debug.Log("remove object " + _id);
        var type = sfso.GetUtfString("type");
        // Types other than weapon or arobject are ignored, and an unknown id throws
        // KeyNotFoundException from the indexer.
        if(type == "weapon")
        {
            var wep = weapons[_id];
            weapons.Remove(_id);
            Destroy(wep);
        }
        if(type == "arobject")
        {
            // AR objects are only deactivated, so they stay in the dictionary.
            arObejcts[_id].SetActive(false);
        }
    }

    public void UpdateWeapon(ISFSObject sfso)
    {
        int _id = sfso.GetInt("uniqueId");
        Debug.Log("update weapon " + _id);
        if (weapons.ContainsKey(_id))
        {
            var position = new Vector3((float)sfso.GetDouble("x"), (float)sfso.GetDouble("y"), (float)sfso.GetDouble("z"));
            weapons[_id].transform.localPosition = position;
        }
        else
        {
            // This first message only creates the missile; coordinates are applied from the next
            // message for the same id.
            var wep = Instantiate(missilePrefab, arParent, false);
            weapons.Add(_id,wep);
        }
    }

    public void UpdateHealth(ISFSObject sfso)
    {
        int _id = sfso.GetInt("Id");
        int _health = sfso.GetInt("health");
    }
}
