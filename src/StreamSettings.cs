/*
 * Binds the TMP_Dropdown on this object to the stored video quality. A user change is saved
 * through LocalDataStore, and a bandwidth test result updates both the dropdown and the stored
 * value.
 */
using UnityEngine;
using TMPro;

public class StreamSettings : MonoBehaviour
{
    TMP_Dropdown videoQuality;

    // Start is called before the first frame update
    void Start()
    {
        videoQuality = GetComponent<TMP_Dropdown>();
        videoQuality.onValueChanged.AddListener(delegate
        {
            OnVideoQualityChanged(videoQuality.value);
        });

        // The listener is added first, so if the stored value differs from the dropdown's current
        // one, this assignment also passes it back to SetVideoQuality.
        videoQuality.value = LocalDataStore.Instance.videoQuality;

        ResourceCheck.onBandwidthTest += OnBandWidthTest;
    }

    private void OnDestroy()
    {
        ResourceCheck.onBandwidthTest -= OnBandWidthTest;
    }

    private void OnEnable()
    {
    }

    public void OnStereoChanges(bool val)
    {
    }

    private void OnVideoQualityChanged(int val)
    {
        LocalDataStore.Instance.SetVideoQuality(val);
    }

    private void OnBandWidthTest(int quality)
    {
        videoQuality.value = quality;
        LocalDataStore.Instance.SetVideoQuality(quality);
    }

}
