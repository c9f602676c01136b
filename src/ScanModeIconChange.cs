/*
 * Swaps its Image to the sprite indexed by the scan mode whenever MissionSelection announces a
 * mission, then resizes the Image to the sprite's native size. A mode index beyond the sprite
 * array leaves the image unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScanModeIconChange : MonoBehaviour
{
    [SerializeField] private Sprite[] iconSprites;
    private Image image;
    private void Start()
    {
        image = GetComponent<Image>();
        MissionSelection.OnmissionSelect += OnScanModeChange;
    }

    private void OnDestroy()
    {
        MissionSelection.OnmissionSelect -= OnScanModeChange;
    }

    public void OnScanModeChange( int scanMode , int missionID)
    {
        if (scanMode < iconSprites.Length)
        {
            image.sprite = iconSprites[scanMode];
            image.SetNativeSize();
        }
    }


}
