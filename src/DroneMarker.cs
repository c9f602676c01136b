/*
 * Map marker for one drone, carrying the texts, battery image, button and rotatable icon the
 * control room fills in.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DroneMarker : MapMarker
{
    public TMP_Text markerName;
    public TMP_Text markerSN;
    public TMP_Text speedText;
    public TMP_Text heightText;
    public TMP_Text batteryText;
    public Image batteryImage;
    public Button button;
    public RectTransform droneTrans;
}
