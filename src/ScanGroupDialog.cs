/*
 * Confirmation dialog for a scan group, showing its name and the previous and next group names
 * when they exist. OpenDialog stores the confirm and close callbacks and shows the panel. Each
 * button hides the panel before running its callback, so the callback can open it again.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScanGroupDialog : MonoBehaviour
{
    [SerializeField] GameObject closeButton;
    [SerializeField] GameObject confirmButton;
    [SerializeField] TMP_Text currentGroupText;
    [SerializeField] TMP_Text descriptionText;
    [SerializeField] GameObject nextGroup;
    [SerializeField] TMP_Text nextGroupText;
    [SerializeField] GameObject previouGroup;
    [SerializeField] TMP_Text previousGroupText;
    Action confirmCallback;
    Action closeCallback;


    private void Start()
    {
        // Listeners are added in Start, which runs the first time the object is active.
        closeButton.GetComponent<Button>().onClick.AddListener(CloseClicked);
        confirmButton.GetComponent<Button>().onClick.AddListener(ConfirmClicked);
    }

    /// <summary>
    /// data is the group array, and groupPosition must index into it. Example: with three groups at
    /// position 2, group 1 shows as previous and the next line is hidden.
    /// </summary>
    public void OpenDialog(int groupPosition, JSONObject data, Action confirm, Action closed)
    {

        string scanStepName = data[groupPosition]["scan_step_name"].str;
        this.currentGroupText.text = scanStepName;
        this.confirmCallback = confirm;
        this.closeCallback = closed;
        gameObject.SetActive(true);

        if (groupPosition == 0)
        {
            previouGroup.SetActive(false);
        }
        else
        {
            previouGroup.SetActive(true);
            previousGroupText.text = data[groupPosition - 1]["scan_step_name"].str;
        }
        int nextpos = groupPosition + 1;
        if (nextpos < data.Count)
        {
            nextGroup.SetActive(true);
            nextGroupText.text = data[nextpos]["scan_step_name"].str;
        }
        else
        {
            nextGroup.SetActive(false);
        }
    }

    public void ConfirmClicked()
    {
        gameObject.SetActive(false);
        confirmCallback();
    }

    public void CloseClicked()
    {
        gameObject.SetActive(false);
        closeCallback();
    }
}
