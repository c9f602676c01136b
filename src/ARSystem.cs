/*
 * Singleton that rebuilds the AR mission markers whenever ControlRoomManager reports a mission
 * change, and spawns drone markers on request. Each update destroys the previous ARObjects3DList.
 * It then creates a new one only if a drone is selected (not -1) and that drone has mission data.
 */
using UnityEngine;

public class ARSystem : MonoBehaviour
{
    public static ARSystem instance;
    [SerializeField] GameObject ARObjects3DListPrefab;
    [SerializeField] GameObject droneMaker3Dprefab;
    [SerializeField] Transform markersParentTrans;

    ARObjects3DList objects3DList;
    public Transform droneCameraTranform;


    /// <summary>
    /// Setting instance in Awake lets components such as DroneMarker3D reach it from their own
    /// Start or LateUpdate.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        ControlRoomManager.OnSelectedMissionUpdate += SelectedMissionUpdate;
    }

    private void OnDestroy()
    {
        ControlRoomManager.OnSelectedMissionUpdate -= SelectedMissionUpdate;
    }

    void SelectedMissionUpdate()
    {
        if(objects3DList !=null)
        {
            Destroy(objects3DList.gameObject);
        }

        if (ControlRoomManager.selectedDrone != -1)
        {
            JSONObject missionData = ControlRoomManager.instance.Drones[ControlRoomManager.selectedDrone].missionData;
            if (missionData != null)
            {
                GameObject s = Instantiate(ARObjects3DListPrefab, transform);
                objects3DList = s.GetComponent<ARObjects3DList>();
                objects3DList.LoadMission(missionData);
            }
        }
    }

    /// <summary>
    /// Creates the marker under markersParentTrans and returns its DroneMarker3D component for the
    /// caller to position.
    /// </summary>
    public DroneMarker3D AddDroneMareker3D()
    {
        GameObject go = Instantiate(droneMaker3Dprefab, markersParentTrans);
        DroneMarker3D marker3D = go.GetComponent<DroneMarker3D>();
        return marker3D;
    }
}
