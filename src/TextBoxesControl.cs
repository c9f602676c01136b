/*
 * Mirrors a networked list of text boxes into instances of a TextBoxDisplay prefab under this
 * object. Start fetches the shared TextBoxes variable, subscribes to its updates and applies any
 * data already present. Each update creates or refreshes boxes keyed by id. No box is destroyed
 * here; a box is only hidden through its enabled flag.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;
using Network;

public class TextBoxesControl : MonoBehaviour
{
    [SerializeField] private TextBoxDisplay textboxPrefab;

    private TextBoxes networkVar;
    private Dictionary<string, TextBoxDisplay> textboxes = new Dictionary<string, TextBoxDisplay>();

    void Start()
    {
        networkVar = (TextBoxes)NetworkVariables.Instance.GetVariableInstance<TextBoxes>();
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
        // Releasing the T key sends the current variable out through SendVar.
        if (Input.GetKeyUp(KeyCode.T))
        {
            networkVar.SendVar();
        }
    }

    void OnNetworkVarUpdate()
    {
        var entries = networkVar.sfso.GetSFSArray("texts");

        if (entries == null)
        {
            return;
        }
        for (int i = 0; i < entries.Count; i++)
        {
            var entry = entries.GetSFSObject(i);
            var key = entry.GetUtfString("id");

            // An id already seen refreshes its existing box. A new id creates a box only while
            // fewer than six exist, so a seventh new id is skipped.
            if (textboxes.ContainsKey(key))
            {
                UpdateTextBox(textboxes[key], entry);
            }
            else
            {
                if (textboxes.Count < 6)
                    CreateTextBox(key, entry);
            }
        }
    }

    void CreateTextBox(string id, ISFSObject sfso)
    {
        TextBoxDisplay updatedBox = Instantiate(textboxPrefab, transform);
        // Load runs before the first SetText so the recorded base scale is the prefab's own, not
        // an already scaled one.
        updatedBox.Load();
        textboxes.Add(id, updatedBox);
        UpdateTextBox(updatedBox, sfso);
    }

    void UpdateTextBox(TextBoxDisplay textbox, ISFSObject sfso)
    {
        var text = sfso.GetUtfString("text");
        var scale = Util.GetFloatValue(sfso, "scale");
        textbox.SetText(text, scale);

        bool isEnabled = sfso.GetBool("enabled");
        textbox.gameObject.SetActive(isEnabled);

        var coords = sfso.GetSFSArray("position");
        var yaw = Util.GetValueAtIndex(coords, 0);
        var pitchOffset = Util.GetValueAtIndex(coords, 1);
        var distance = Util.GetValueAtIndex(coords, 2);

        // The three position values are yaw, pitch offset and distance, and the pitch offset is
        // raised by 1.5 before the spherical-to-Cartesian conversion.
        textbox.transform.localPosition = Util.GetSphericalToCartesian(yaw, 1.5f + pitchOffset, distance);
        bool lookAt = sfso.GetBool("lookAt");
        if (lookAt)
        {
            // With lookAt set, the box faces this controller's transform and the rotation array is
            // not read.
            textbox.transform.LookAt(transform);
        }
        else
        {
            var rotation = sfso.GetSFSArray("rotation");
            var rotX = Util.GetValueAtIndex(rotation, 0);
            var rotY = Util.GetValueAtIndex(rotation, 1);
            var rotZ = Util.GetValueAtIndex(rotation, 2);
            textbox.transform.localEulerAngles = new Vector3(rotX, rotY, rotZ);
        }
    }
}
