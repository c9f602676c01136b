/*
 * Keeps the video quality setting in memory. It is read from player preferences, defaulting to 0,
 * when the singleton is first created, and written back and saved on each change.
 */
using UnityEngine;

public class LocalDataStore
{
    // Static singleton property
    public static LocalDataStore Instance { get; } = new LocalDataStore();
    
    public int videoQuality;

    // Private constructor
    private LocalDataStore() 
    {
        videoQuality = PlayerPrefs.GetInt("VideoQuality", 0);
    }

    public void SetVideoQuality(int quality)
    {
        videoQuality = quality;
        PlayerPrefs.SetInt("VideoQuality", quality);
        PlayerPrefs.Save();
    }

    public void Load()
    {
    }
}
