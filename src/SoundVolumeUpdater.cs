using UnityEngine;

/// <summary>
/// Keeps the AudioSource on this object at its own volume times the master volume.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundVolumeUpdater : MonoBehaviour
{
    /// <summary>
    /// Master volume from 0 to 1 for every source carrying this component.
    /// </summary>
    public static float masterVolume = 1f;

    [SerializeField]
    private float volume = 1f;

    private AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    void Update()
    {
        source.volume = volume * masterVolume;
    }
}
