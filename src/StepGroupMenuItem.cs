/*
 * Displays one scan group row with a one-based number and the group's name. Pressing its start
 * button calls the supplied callback with the row's zero-based index, so the row labelled 3 passes
 * 2.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.EventSystems;

public class StepGroupMenuItem : MonoBehaviour
{
    [SerializeField]
    private TMP_Text serialNoText;
    [SerializeField]
    private TMP_Text itemText;
    [SerializeField]
    private Button startButton;
    [SerializeField]
    private TMP_Text buttonText;

    private int id;

    void Start()
    {

    }

    public void Load(int index, string itemName, int status, Action<int> callback)
    {
        id = index;
        serialNoText.text = (index + 1).ToString() ?? "";

        itemText.text = itemName;
        // The lambda reads the id field when it runs, not when it is added, so it passes whatever
        // id the latest Load stored.
        startButton.onClick.AddListener(() =>
        {
            callback(id);
        });
    }

    public void SetButtonText(string buttonStr)
    {
        buttonText.text = buttonStr;
    }
}
