/*
 * Shows the mission name as the title at start; in 2D mode only, it replaces that with titles from
 * CockpitTitleChangeEvent while free flight mode is active.
 */
using TMPro;
using UnityEngine;

public class CockpitTitleText : MonoBehaviour
{
    [SerializeField] private TMP_Text titleText;

    // Start is called before the first frame update
    void Start()
    {
        // The serialized field is overwritten here, so the TMP_Text must sit on this same object.
        titleText = GetComponent<TMP_Text>();
        Debug.Log("mission  " + DroneSettings.missionData.mission_name);
        titleText.text = DroneSettings.missionData.mission_name;

        if (!DroneSettings.is2d) return;
        EventManager.Instance.AddListener<CockpitTitleChangeEvent>(OnTitleChange);
    }

    private void OnDestroy()
    {
        if (!DroneSettings.is2d) return;
        EventManager.Instance.RemoveListener<CockpitTitleChangeEvent>(OnTitleChange);
    }

    public void OnTitleChange(IEvent titleEvent)
    {
        if (GameStateManager.IsFreeFlightMode)
        {
            titleText.text = ((CockpitTitleChangeEvent) titleEvent).title;
        }
    }
}
