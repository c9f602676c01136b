/*
 * Mirrors a networked list of objects into the scene, where each entry in the shared variable's
 * "objects" array carries an id, an asset key, an optional parent, a color and a transform. Start
 * subscribes to the variable's updates. On each update, known ids are restyled in place, ids still
 * loading only have their latest data stored, and new ids start a coroutine that loads the asset
 * through Addressables and falls back to inspector prefabs chosen by name. Created objects go into
 * cockpitObjects by id, which is also how later entries find their parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class CockpitObjectsController : MonoBehaviour
{
    /// <summary>
    /// Copies the main camera's pose every frame in Update; objects whose parentId is "HeadCamera"
    /// are attached under it.
    /// </summary>
    [SerializeField] private Transform followCamTrans;

    public GameObject robotPrefab;
    public GameObject robotHandsPrefab;
    public GameObject robotLeftHand;
    public GameObject robotRightHand;
    public GameObject robotLeftWrist;
    public GameObject robotRightWrist;

    public Color choleraColor = Color.blue;
    public Color choleraHandsColor = Color.cyan;
    public Color leftHandColor = Color.yellow;
    public Color rightHandColor = Color.magenta;
    public Color leftWristColor = Color.green;
    public Color rightWristColor = Color.red;

    private Network.CockpitObjects networkVar;

    /// <summary>
    /// Live objects by network id; an id is added once its object exists and is never removed here.
    /// </summary>
    Dictionary<string, GameObject> cockpitObjects = new Dictionary<string, GameObject>();
    // Ids whose creation is still loading, with the latest data received for each.
    Dictionary<string, Sfs2X.Entities.Data.ISFSObject> pendingObjects =
        new Dictionary<string, Sfs2X.Entities.Data.ISFSObject>();
    private Transform cameraTrans;

    // Start is called before the first frame update
    void Start()
    {
        networkVar =
            (Network.CockpitObjects)Network.NetworkVariables.Instance
                .GetVariableInstance<Network.CockpitObjects>();

        networkVar.OnUpdate += OnNetworkVarUpdate;
        // The variable may already hold data from before this subscription, so it is applied at
        // once instead of waiting for the next update.
        if (networkVar.sfso != null)
        {
            OnNetworkVarUpdate();
        }

        cameraTrans = Camera.main.transform;
    }

    void OnDestroy()
    {
        if (networkVar != null)
        {
            networkVar.OnUpdate -= OnNetworkVarUpdate;
        }
    }

    /// <summary>
    /// Loads the "cholera" addressable and instantiates it under this transform without entering it
    /// in cockpitObjects, so network updates never reach that instance.
    /// </summary>
    IEnumerator CreateObject()
    {
        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("cholera");
        yield return handle;
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            Debug.Log("loading address done");

            Instantiate(handle.Result, transform);
        }
        else
        {
            Debug.Log("loading address failed");
        }
    }

    private void OnNetworkVarUpdate()
    {
        var arr = networkVar.sfso.GetSFSArray("objects");
        for (int i = 0; i < arr.Count; i++)
        {
            var sfso = arr.GetSFSObject(i);
            var id = sfso.GetUtfString("id");
            // An id that already exists is only restyled; later changes to its asset key or parent
            // are not applied.
            if (cockpitObjects.ContainsKey(id))
            {
                UpdateObject(cockpitObjects[id], sfso);
                continue;
            }

            // Creation is asynchronous, so an update arriving before loading finishes only
            // replaces the data applied once the pending load completes.
            if (pendingObjects.ContainsKey(id))
            {
                pendingObjects[id] = sfso;
                continue;
            }

            StartCoroutine(CreateObjectAddress(id, sfso));
        }
    }

    /// <summary>
    /// The parent is resolved before any waiting: "HeadCamera" maps to the follow transform, a
    /// known id maps to that object, and an unknown or empty parentId maps to this controller's own
    /// transform.
    /// </summary>
    IEnumerator CreateObjectAddress(string id, Sfs2X.Entities.Data.ISFSObject sfso)
    {
        var objectStr = sfso.GetUtfString("object");
        var parentId = sfso.GetUtfString("parentId");
        var parentTrans = transform;
        if (!string.IsNullOrEmpty(parentId))
        {
            if (parentId == "HeadCamera")
            {
                parentTrans = followCamTrans;
            }
            else if (cockpitObjects.ContainsKey(parentId))
            {
                parentTrans = cockpitObjects[parentId].transform;
            }
        }

        Debug.Log("loading address " + objectStr);
        // "leftHand" skips Addressables and is built straight from the inspector prefab through
        // CreateObject.
        if (objectStr == "leftHand")
        {
            CreateObject(id, sfso);
            yield return new WaitForEndOfFrame();
        }
        else
        {
            AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>(objectStr);
            // Registering the id as pending before yielding makes OnNetworkVarUpdate store newer
            // data here instead of starting a second load for the same id.
            pendingObjects[id] = sfso;
            yield return handle;
            // After loading, the latest stored data replaces the entry this coroutine started
            // with, so updates that arrived meanwhile are kept.
            sfso = pendingObjects[id];
            pendingObjects.Remove(id);
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                Debug.Log("loading address done" + objectStr);
                GameObject obj = Instantiate(handle.Result, parentTrans);
                cockpitObjects.Add(id, obj);
                UpdateObject(obj, sfso);
            }
            else
            {
                Debug.Log("loading address failed" + objectStr);
                CreateObject(id, sfso);
            }
        }
    }

    /// <summary>
    /// Builds an object from the inspector prefabs by its "object" name. Unlike
    /// CreateObjectAddress, a parentId that is neither "HeadCamera" nor a known id makes it return
    /// without creating anything, and a name outside the six cases only logs.
    /// </summary>
    void CreateObject(string id, Sfs2X.Entities.Data.ISFSObject sfso)
    {
        var objectStr = sfso.GetUtfString("object");
        var parentId = sfso.GetUtfString("parentId");
        Transform parentTrans = transform;
        if (!string.IsNullOrEmpty(parentId))
        {
            if (parentId == "HeadCamera")
            {
                parentTrans = followCamTrans;
            }
            else if (cockpitObjects.ContainsKey(parentId))
            {
                parentTrans = cockpitObjects[parentId].transform;
            }
            else
            {
                return;
            }
        }

        GameObject newprefab = null;
        switch (objectStr)
        {
            case "cholera":
                newprefab = robotPrefab;
                break;
            case "choleraHands":
                newprefab = robotHandsPrefab;
                break;
            case "leftHand":
                newprefab = robotLeftHand;
                break;
            case "rightHand":
                newprefab = robotRightHand;
                break;
            case "leftWrist":
                newprefab = robotLeftWrist;
                break;
            case "rightWrist":
                newprefab = robotRightWrist;
                break;
        }

        if (newprefab == null)
        {
            Debug.Log("object not defined");
            return;
        }

        GameObject go = Instantiate(newprefab, parentTrans);
        cockpitObjects.Add(id, go);
        UpdateObject(go, sfso);
    }

    /// <summary>
    /// Applies one entry's state: active flag, local position, local Euler rotation, a uniform
    /// scale from the single "scale" value, then color. For example, a scale of 0.5 gives a
    /// localScale of (0.5, 0.5, 0.5).
    /// </summary>
    void UpdateObject(GameObject go, Sfs2X.Entities.Data.ISFSObject sfso)
    {
        var scale = Util.GetFloatValue(sfso, "scale");
        bool isEnabled = sfso.GetBool("enabled");
        go.SetActive(isEnabled);
        var pos = sfso.GetSFSArray("position");
        go.transform.localPosition = new Vector3(
            Util.GetValueAtIndex(pos, 0),
            Util.GetValueAtIndex(pos, 1),
            Util.GetValueAtIndex(pos, 2)
        );
        var euler = sfso.GetSFSArray("rotation");
        go.transform.localEulerAngles = new Vector3(
            Util.GetValueAtIndex(euler, 0),
            Util.GetValueAtIndex(euler, 1),
            Util.GetValueAtIndex(euler, 2)
        );
        go.transform.localScale = Vector3.one * scale;

        // Color strings use HTML notation, such as the "#RRGGBBAA" form that creteObject writes.
        ColorUtility.TryParseHtmlString(sfso.GetUtfString("color"), out var color);
        // SendMessage calls SetColor on every component of the object that defines it; with the
        // default options, Unity logs an error when none does.
        go.SendMessage("SetColor", color);
    }

    // Update is called once per frame
    void Update()
    {
        // Copying the camera pose each frame lets children of the follow transform track the view
        // without being parented to the camera itself.
        followCamTrans.rotation = cameraTrans.rotation;
        followCamTrans.position = cameraTrans.position;
    }

    /// <summary>
    /// Builds three sample entries in the network format and only writes their JSON to the log.
    /// </summary>
    public void SendVar()
    {
        var sfs = new Sfs2X.Entities.Data.SFSObject();
        var list = new Sfs2X.Entities.Data.SFSArray();
        sfs.PutSFSArray("objects", list);
        list.AddSFSObject(
            creteObject(
                "object1",
                "LeftArm",
                new Vector3(-0.45f, 0.4f, 0),
                new Vector3(150, 0, 0),
                leftHandColor
            )
        );
        list.AddSFSObject(
            creteObject(
                "object2",
                "RightArm",
                new Vector3(0.45f, 0.4f, 0),
                new Vector3(150, 0, 0),
                rightWristColor
            )
        );
        list.AddSFSObject(
            creteObject(
                "object3",
                "Ultrasonic",
                new Vector3(0, -1.6f, 0.7f),
                new Vector3(0, 0, 0),
                rightWristColor
            )
        );

        Debug.Log("ar objects  " + sfs.ToJson());
    }

    /// <summary>
    /// Builds one entry in the shape OnNetworkVarUpdate reads: an empty parentId places it under
    /// this controller, position and rotation are three-double arrays, scale is 1, and enabled is
    /// true.
    /// </summary>
    Sfs2X.Entities.Data.ISFSObject creteObject(
        string id,
        string name,
        Vector3 pos,
        Vector3 eular,
        Color col
    )
    {
        var sfsObject = new Sfs2X.Entities.Data.SFSObject();
        sfsObject.PutUtfString("id", id);
        sfsObject.PutUtfString("object", name);
        sfsObject.PutUtfString("parentId", "");
        // ToHtmlStringRGBA returns eight hex digits with no prefix, so Color.red becomes
        // "#FF0000FF".
        string hex = "#" + ColorUtility.ToHtmlStringRGBA(col);

        Debug.Log("color hex " + hex);
        sfsObject.PutUtfString("color", hex);
        var posSfsArray = new Sfs2X.Entities.Data.SFSArray();
        posSfsArray.AddDouble(pos.x);
        posSfsArray.AddDouble(pos.y);
        posSfsArray.AddDouble(pos.z);
        sfsObject.PutSFSArray("position", posSfsArray);
        var eularSfsArray = new Sfs2X.Entities.Data.SFSArray();
        eularSfsArray.AddDouble(eular.x);
        eularSfsArray.AddDouble(eular.y);
        eularSfsArray.AddDouble(eular.z);
        sfsObject.PutSFSArray("rotation", eularSfsArray);
        sfsObject.PutDouble("scale", 1);
        sfsObject.PutBool("enabled", true);

        return sfsObject;
    }
}
