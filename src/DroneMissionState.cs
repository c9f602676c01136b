/*
 * Tracks one mission's progress: rings collected, four shield values, the latest health per AR
 * object, the ids of destroyed AR objects and an SFSArray of drones. It listens to ARObject's
 * static events from construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DroneMissionState
{
    /// <summary>
    /// Starts with an empty handler so raising it never fails with no subscribers; the setter
    /// raises it on every assignment, even of an unchanged value.
    /// </summary>
    public static event Action ringCountUpdated = delegate {};

    private int ringsCollected;

    public int RingsCollected
    {
        get { return ringsCollected;}
        set 
        {
            ringsCollected = value;
            ringCountUpdated();
        }
    }
    public float shieldFrontValue = 1.0f;
    public float shieldBackValue = 1.0f;
    public float shieldLeftValue = 1.0f;
    public float shieldRightValue = 1.0f;

    public Dictionary<int, int> arObjects = new Dictionary<int, int>();
    public ISFSArray drones = new SFSArray();
    public List<int> arObjectDestroyed = new List<int>();
    public DroneMissionState()
    {
        ARObject.OnDestroyed += OnARObjectDestroyed;
        ARObject.OnHealthUpdate += OnARObjectHealthUpdate;
    }

    ~DroneMissionState()
    {
        ARObject.OnDestroyed -= OnARObjectDestroyed;
        ARObject.OnHealthUpdate -= OnARObjectHealthUpdate;
    }

    void OnARObjectDestroyed(int arObjectID)
    {
        arObjectDestroyed.Add(arObjectID);
    }

    /// <summary>
    /// Stores the newest health reported for each object id, adding the id on its first report.
    /// </summary>
    void OnARObjectHealthUpdate(ARObject arObject)
    {
        if(arObjects.Keys.Contains(arObject.objectID))
            arObjects[arObject.objectID] = arObject.health;
        else
            arObjects.Add(arObject.objectID, arObject.health);
    }
    public void AddDrone(int id, string droneName)
    {
        ISFSObject objOut = new SFSObject();
        objOut.PutInt("id", id);
        objOut.PutUtfString("name", droneName);
        drones.AddSFSObject(objOut);
    }


}
