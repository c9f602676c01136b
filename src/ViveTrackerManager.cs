/*
 * Creates body and prop trackers from a JSON flag set and reports their poses as a server object.
 * LoadTrackers stores twelve on/off flags, instantiates the matching prefab as a child for each
 * enabled tracker, and records its transform by name. GetTrackerData then reads the same flags and
 * packs position and rotation for each enabled one. LoadTrackers has to run first, because
 * AddTracker looks each name up in the dictionary.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;

public class ViveTrackerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static ViveTrackerManager Instance;

    public GameObject leftelbowPrefab;
    public GameObject rightelbowPrefab;
    public GameObject leftfootPrefab;
    public GameObject rightfootPrefab;
    public GameObject leftshoulderPrefab;
    public GameObject rightshoulderPrefab;
    public GameObject leftkneePrefab;
    public GameObject rightkneePrefab;
    public GameObject waistPrefab;
    public GameObject chestPrefab;
    public GameObject cameraPrefab;
    public GameObject keyboardPrefab;

    /// <summary>
    /// Keys are the same names used as JSON keys and as keys in the output object, for example
    /// "camera" for the cameraTracker flag.
    /// </summary>
    Dictionary<string, Transform> trackers = new Dictionary<string, Transform>();
    private bool leftelbow = false;
    private bool rightelbow = false;
    private bool leftfoot = false;
    private bool rightfoot = false;
    private bool leftshoulder = false;
    private bool rightshoulder = false;
    private bool leftknee = false;
    private bool rightknee = false;
    private bool waist = false;
    private bool chest = false;
    private bool cameraTracker = false;
    private bool keyboard = false;



    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Only enabled trackers appear, each as a nested object under its own name; with every flag
    /// off the result is an empty object.
    /// </summary>
    public ISFSObject GetTrackerData()
    {
        ISFSObject sfso = new SFSObject();
        if (leftelbow)
        {
            AddTracker("leftelbow",sfso);
        }
        if(rightelbow)
        {
            AddTracker("rightelbow", sfso);
        }
        if(leftfoot)
        {
            AddTracker("leftfoot", sfso);
        }

        if (rightfoot)
        {
            AddTracker("rightfoot", sfso);
        }

        if (leftshoulder)
        {
            AddTracker("leftshoulder", sfso);
        }
        if (rightshoulder)
        {
            AddTracker("rightshoulder", sfso);
        }
        if (leftknee)
        {
            AddTracker("leftknee", sfso);
        }
        if (rightknee)
        {
            AddTracker("rightknee", sfso);
        }

        if (waist)
        {
            AddTracker("waist", sfso);
        }
        if (chest)
        {
            AddTracker("chest", sfso);
        }
        if (cameraTracker)
        {
            AddTracker("camera", sfso);
        }

        if (keyboard)
        {
            AddTracker("keyboard", sfso);
        }
        return sfso;
    }

    void AddTracker(string trackerName,ISFSObject sfsop)
    {
        ISFSObject sfso = new SFSObject();
        // The position is in world space while the rotation below is local, so the two differ in
        // frame whenever this object's parent is moved or rotated.
        Vector3 pos = trackers[trackerName].position;
        float xAngle;
        Vector3 axis;
        // The rotation is sent as axis then angle in degrees, so a 90 degree turn about y becomes
        // {0, 1, 0, 90}.
        trackers[trackerName].localRotation.ToAngleAxis(out xAngle, out axis);
        sfso.PutFloatArray("rotation", new float[] { axis.x,axis.y,axis.z,xAngle});
        sfso.PutFloatArray("position", new float[] { pos.x, pos.y, pos.z });
        sfsop.PutSFSObject(trackerName, sfso);
    }

    /// <summary>
    /// Flags are replaced on every call, but earlier trackers stay in the dictionary and in the
    /// scene.
    /// </summary>
    public void LoadTrackers(JSONObject data)
    {
        leftelbow= data["leftelbow"].b;
        rightelbow = data["rightelbow"].b;
        leftfoot = data["leftfoot"].b;
        rightfoot = data["rightfoot"].b;
        leftshoulder = data["leftshoulder"].b;
        rightshoulder = data["rightshoulder"].b;
        leftknee = data["leftknee"].b;
        rightknee = data["rightknee"].b;
        waist = data["waist"].b;
        chest = data["chest"].b;
        cameraTracker = data["camera"].b;
        keyboard = data["keyboard"].b;
        if (leftelbow)
        {
            CreateTracker(leftelbowPrefab, "leftelbow");
        }
        if (rightelbow)
        {
            CreateTracker(rightelbowPrefab,"rightelbow");
        }
        if (leftfoot)
        {
            CreateTracker(leftfootPrefab, "leftfoot");
        }
        if (rightfoot)
        {
            CreateTracker(rightfootPrefab, "rightfoot");
        }
        if (leftshoulder)
        {
            CreateTracker(leftshoulderPrefab, "leftshoulder");
        }
        if (rightshoulder)
        {
            CreateTracker(rightshoulderPrefab, "rightshoulder");
        }
        if (leftknee)
        {
            CreateTracker(leftkneePrefab, "leftknee");
        }
        if (rightknee)
        {
            CreateTracker(rightkneePrefab, "rightknee");
        }

        if (waist)
        {
            CreateTracker(waistPrefab, "waist");
        }
        if (chest)
        {
            CreateTracker(chestPrefab, "chest");
        }
        if (cameraTracker)
        {
            CreateTracker(cameraPrefab, "camera");
        }
        if (keyboard)
        {
            CreateTracker(keyboardPrefab,"keyboard");
        }
    }

    private void CreateTracker(GameObject prefab,string trackerName)
    {
        GameObject newTracker = Instantiate(prefab, transform,false);

        // Dictionary.Add throws on a duplicate key, so a second LoadTrackers with the same tracker
        // enabled stops at that tracker.
        trackers.Add(trackerName,newTracker.transform);
    }
}
