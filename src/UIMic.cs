using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Microphone button: its icon shows whether the local user is heard (mic on and allowed to
/// speak).
/// </summary>
public class UIMic : MonoBehaviour
{
    /// <summary>
    /// Every enabled mic icon, so one call refreshes them all.
    /// </summary>
    private static readonly List<UIMic> activeMics = new List<UIMic>();

    [SerializeField]
    private Image micImage;
    [SerializeField]
    private Sprite micOnSprite;
    [SerializeField]
    private Sprite micOffSprite;

    private void Awake()
    {
        if (micImage == null)
        {
            micImage = GetComponent<Image>();
        }
    }

    private void OnEnable()
    {
        activeMics.Add(this);
        UpdateIcon();
    }

    private void OnDisable()
    {
        activeMics.Remove(this);
    }

    /// <summary>
    /// Refreshes every enabled mic icon after the mic or speaking state changed.
    /// </summary>
    public static void UpdateMicIcon()
    {
        for (int i = 0; i < activeMics.Count; i++)
        {
            activeMics[i].UpdateIcon();
        }
    }

    public void UpdateIcon()
    {
        if (micImage == null)
        {
            return;
        }
        bool on = DroneSettings.micEnabled && DroneSettings.canSpeak;
        micImage.sprite = on ? micOnSprite : micOffSprite;
    }
}
