/*
 * Builds and manages the list of scan step groups. Add instantiates a StepGroupMenuItem under
 * parent and hands it the index, name, status and selection callback. The rows' START/STOP labels
 * are then set by list position. The close button hides the panel and broadcasts a GroupList
 * message with open set to false.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.EventSystems;

public class ScanGroups : MonoBehaviour
{
    [SerializeField]
    private Transform parent;
    [SerializeField]
    private StepGroupMenuItem itemPrefab;
    [SerializeField]
    private GameObject closeButton;

    public List<StepGroupMenuItem> groupItems;

    void Start()
    {
        closeButton.GetComponent<Button>().onClick.AddListener(CloseButtonClicked);
    }

    public void Clear()
    {
        foreach (var item in groupItems)
        {
            Destroy(item.gameObject);
        }
        groupItems.Clear();
        groupItems = new List<StepGroupMenuItem>();
    }

    public void Add(int index, string groupName, int status, Action<int> callback)
    {
        var obj = Instantiate(itemPrefab, parent);
        obj.Load(index, groupName, status, callback);
        groupItems.Add(obj);
    }

    /// <summary>
    /// Every row is reset first, so at most one row shows STOP. index must lie within groupItems,
    /// or the list indexer throws.
    /// </summary>
    public void SetButtonOn(int index)
    {
        SetButtonOffAll();
        groupItems[index].SetButtonText("STOP");
    }
    public void SetButtonOff(int index)
    {
        groupItems[index].SetButtonText("START");
    }
    public void SetButtonOffAll()
    {
        for (int i = 0; i < groupItems.Count; i++)
        {
            groupItems[i].SetButtonText("START");
        }
    }

    private void CloseButtonClicked()
    {
        gameObject.SetActive(false);

        var obj = new Sfs2X.Entities.Data.SFSObject();
        obj.PutBool("open", false);
        Network.NetworkManager.Instance.SendPublicMessage("GroupList", obj);
    }

}
