/*
 * Mirrors a networked list of video stream boxes into VideoBox instances and loads their streams
 * one at a time. Network updates create boxes by key, place, rotate and scale them, and queue
 * newly enabled ones. Update dequeues a box, calls its Load, and waits while its isLoading flag
 * stays set before taking the next one. A box that turns disabled is unloaded straight away.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;
using Network;

public class VideoBoxesController : MonoBehaviour
{
    [SerializeField] VideoBox videoBox;

    private VideoStreamBoxes networkVar;
    private Dictionary<string, VideoBox> videoBoxes = new Dictionary<string, VideoBox>();
    private Queue<VideoBox> videosToLoad = new Queue<VideoBox>();
    private VideoBox currentLoad;


    public float x = 7;
    public float y;
    public float z;
    /// <summary>
    /// This array is sent as the variable's payload when T is released.
    /// </summary>
    public double[] position = new double[3];
    private VideoBox boxTest;

    void Start()
    {
        networkVar = (VideoStreamBoxes)NetworkVariables.Instance.GetVariableInstance<VideoStreamBoxes>();
        networkVar.OnUpdate += OnNetworkVarUpdate;
        if (networkVar.sfso != null)
        {
            OnNetworkVarUpdate();
        }        
    }

    void OnDestroy()
    {
        networkVar.OnUpdate -= OnNetworkVarUpdate;
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.T))
        {
            networkVar.SendVar(position);
        }
        // When the current box clears isLoading, by loading, failing or unloading, the slot is
        // freed on that frame and the next box is dequeued on the following frame.
        if (currentLoad != null)
        {
            if (currentLoad.isLoading)
            {
                return;
            } else
            {
                currentLoad = null;
            }
        }
        else
        {
            if (videosToLoad.Count > 0)
            {
                currentLoad = videosToLoad.Dequeue();
                currentLoad.Load();
                Debug.Log("VideoLoading" + currentLoad.streamId);
            }
        }
    }

    void OnNetworkVarUpdate()
    {
        var entries = networkVar.sfso.GetSFSArray("streams");
        if (entries == null)
        {
            return;
        }
        Debug.Log("videoboxes  " + entries.ToJson());
        for (int i = 0; i < entries.Count; i++)
        {
            var entry = entries.GetSFSObject(i);
            var key = entry.GetUtfString("key");

            if (videoBoxes.ContainsKey(key))
            {
                UpdateVideoBox(videoBoxes[key], entry);
            }
            else
            {
                // A new key creates a box only while fewer than six exist; further new keys are
                // skipped.
                if(videoBoxes.Count < 6)
                    CreateVideoBox(key, entry);
            }
        }
    }

    void CreateVideoBox(string id, ISFSObject sfso)
    {
        VideoBox updatedBox = Instantiate(videoBox, transform);
        // Init comes before UpdateVideoBox because Load and UnLoad use the player that Init
        // fetches.
        updatedBox.Init(id);
        videoBoxes.Add(id, updatedBox);
        UpdateVideoBox(updatedBox, sfso);
    }

    void UpdateVideoBox(VideoBox box, ISFSObject sfso)
    {
        bool isEnabled = sfso.GetBool("enabled");
        box.gameObject.SetActive(isEnabled);

        var coords = sfso.GetSFSArray("position");
        var yaw = Util.GetValueAtIndex(coords, 0);
        var pitchOffset = Util.GetValueAtIndex(coords, 1);
        var distance = Util.GetValueAtIndex(coords, 2);

        box.transform.localPosition = Util.GetSphericalToCartesian(yaw, 1.5f + pitchOffset, distance);
        bool lookAt = sfso.GetBool("lookAt");
        if (lookAt)
        {
            box.transform.LookAt(transform);
        } else
        {
            var rotation = sfso.GetSFSArray("rotation");
            var rotX = Util.GetValueAtIndex(rotation, 0);
            var rotY = Util.GetValueAtIndex(rotation, 1);
            var rotZ = Util.GetValueAtIndex(rotation, 2);
            box.transform.localEulerAngles = new Vector3(rotX, rotY, rotZ);
        }
        var scale = Util.GetFloatValue(sfso, "scale");
        // The scale is absolute here, one value applied to all three axes.
        box.transform.localScale = Vector3.one * scale;
        // Comparing the new flag with the stored one queues a box only on a change from false to
        // true, so repeated enabled updates never queue it twice. A fresh box starts with
        // isEnabled false, so an enabled one is queued when it is created.
        if (isEnabled && !box.isEnabled)
        {
            videosToLoad.Enqueue(box);
        }
        if (!isEnabled && box.isEnabled)
        {
            box.UnLoad();
        }
        box.isEnabled = isEnabled;
    }
}
