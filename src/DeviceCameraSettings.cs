/*
 * Edits and stores the horizontal and vertical field of view values kept in static fields and
 * shown in two labels. Start loads them from PlayerPrefs, the buttons step them by one and refresh
 * the labels, and SaveSettings writes them back and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceCameraSettings : MonoBehaviour
{

    /// <summary>
    /// Static so they can be read without an instance; Start replaces these initial values with the
    /// saved ones.
    /// </summary>
    public static float hFOV = 75f;
    public static float vFOV = 42f;

    public GameObject settingsButtonObject;
    public Text fovHText;
    public Text fovVText;

    GameObject root;

    public void FovHIncreseClicked()
    {
        hFOV++;
        UpdateText();
    }


    public void FOVHDecreaseClicked()
    {
        hFOV--;
        UpdateText();
    }


    public void FovVIncreseClicked()
    {
        vFOV++;
        UpdateText();
    }


    public void FOVVDecreaseClicked()
    {
        vFOV--;
        UpdateText();
    }

    private void UpdateText()
    {
        fovHText.text = hFOV + "";
        fovVText.text = vFOV + "";
    }

    void Start()
    {
        hFOV = PlayerPrefs.GetInt("hFOV", 75);
        vFOV = PlayerPrefs.GetInt("vFOV", 42);

        fovHText.text = hFOV + "";
        fovVText.text = vFOV + "";

        // The first child is the panel that OpenSettingMenu and CloseSettingMenu show and hide.
        root = transform.GetChild(0).gameObject;

        if (DroneSettings.isCrew)
        {
            settingsButtonObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        fovHText.text = hFOV + "";
        fovVText.text = vFOV + "";
    }

    public void OpenSettingMenu()
    {
        root.SetActive(true);
    }

    public void CloseSettingMenu()
    {
        root.SetActive(false);

    }

    public void SaveSettings()
    {
        SaveData();
        CloseSettingMenu();
    }

    public static void SaveData()
    {
        //convert float to int to remove decimal points.
        PlayerPrefs.SetInt("hFOV", (int)hFOV);
        PlayerPrefs.SetInt("vFOV", (int)vFOV);
        PlayerPrefs.Save();
    }

}
