/*
 * Shows the reported signal strength as one of three sprites plus an optional percentage text; the
 * room id is ignored.
 */
using SGCore.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SignalStrength : MonoBehaviour
{
    [SerializeField] private TMP_Text wifiText;
    [SerializeField] private Image wifiSignal;

    [SerializeField] private Sprite[] wifiSprites;

    void Start()
    {
        SmartfoxManager.wifiStrength += SetWifiStrength;
    }

    private void OnDestroy()
    {
        SmartfoxManager.wifiStrength -= SetWifiStrength;
    }

    public void SetWifiStrength(int signalStrength, int roomId)
    {
        // Re-enabled on every call because a value of 10 or less hides it: 85 picks sprite 0, 80
        // or 50 picks sprite 1, 11 picks sprite 2, so wifiSprites needs at least three entries.
        wifiSignal.enabled = true;
        if (signalStrength > 80)
        {
            wifiSignal.sprite = wifiSprites[0];
        }
        else if (signalStrength > 40)
        {
            wifiSignal.sprite = wifiSprites[1];
        }
        else if (signalStrength > 10)
        {
            wifiSignal.sprite = wifiSprites[2];
        }
        else
        {
            wifiSignal.enabled = false;
        }

        if (wifiText != null)
        {
            wifiText.text = signalStrength + "%";
        }
    }
}
