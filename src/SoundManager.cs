using UnityEngine;

/// <summary>
/// Plays the game's music, spoken prompts and sound effects. One instance lives for the whole run.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    /// <summary>
    /// Background music of the menus, the mission room and the cockpit.
    /// </summary>
    public AudioSource bgmusicSource;
    /// <summary>
    /// Music cues such as the shield alarm.
    /// </summary>
    public AudioSource musicSource;
    /// <summary>
    /// Spoken prompts; one at a time.
    /// </summary>
    public AudioSource voiceSource;
    /// <summary>
    /// Short effects: clicks, swipes and shots.
    /// </summary>
    public AudioSource efxSource;

    public AudioClip buttonClickClip;
    public AudioClip swipeClip;
    public AudioClip bgMissionClip;
    public AudioClip bgCockpitClip;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Plays a prompt unless another prompt is still playing.
    /// </summary>
    public void PlaySingle(AudioClip clip)
    {
        PlaySingle(clip, false);
    }

    /// <summary>
    /// Plays a prompt. With interrupt the current prompt is cut off; without it the clip is
    /// dropped while another prompt is still playing.
    /// </summary>
    public void PlaySingle(AudioClip clip, bool interrupt)
    {
        if (clip == null)
        {
            return;
        }
        if (!interrupt && voiceSource.isPlaying)
        {
            return;
        }
        voiceSource.Stop();
        voiceSource.clip = clip;
        voiceSource.Play();
    }

    public void PlayButtonClick()
    {
        PlayEffect(buttonClickClip);
    }

    public void PlaySwipe()
    {
        PlayEffect(swipeClip);
    }

    public void PlayShoot(AudioClip clip)
    {
        PlayEffect(clip);
    }

    /// <summary>
    /// Plays an explosion where it happened.
    /// </summary>
    public void PlayExplosion(AudioClip clip, Vector3 position)
    {
        if (clip == null)
        {
            return;
        }
        AudioSource.PlayClipAtPoint(clip, position);
    }

    /// <summary>
    /// Plays an effect where it happened.
    /// </summary>
    public void PlaySFX(AudioClip clip, Vector3 position)
    {
        if (clip == null)
        {
            return;
        }
        AudioSource.PlayClipAtPoint(clip, position);
    }

    /// <summary>
    /// Plays a music cue once, replacing the one playing.
    /// </summary>
    public void PlayMusic(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        musicSource.Stop();
        musicSource.clip = clip;
        musicSource.loop = false;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    /// <summary>
    /// Sets the background music volume.
    /// </summary>
    public void SetValume(float volume)
    {
        bgmusicSource.volume = volume;
    }

    /// <summary>
    /// Sets the master volume of the game's sound sources.
    /// </summary>
    public void SetMasterVolume(float volume)
    {
        SoundVolumeUpdater.masterVolume = volume;
    }

    /// <summary>
    /// Silences every source of this manager.
    /// </summary>
    public void SetMute()
    {
        bgmusicSource.mute = true;
        musicSource.mute = true;
        voiceSource.mute = true;
        efxSource.mute = true;
    }

    /// <summary>
    /// Switches the background music to the mission room track.
    /// </summary>
    public void ChangeBGMission(float volume)
    {
        ChangeBackground(bgMissionClip, volume);
    }

    /// <summary>
    /// Switches the background music to the cockpit track.
    /// </summary>
    public void ChangeBGCockpit(float volume)
    {
        ChangeBackground(bgCockpitClip, volume);
    }

    private void ChangeBackground(AudioClip clip, float volume)
    {
        bgmusicSource.volume = volume;
        if (bgmusicSource.clip == clip && bgmusicSource.isPlaying)
        {
            return;
        }
        bgmusicSource.clip = clip;
        bgmusicSource.loop = true;
        bgmusicSource.Play();
    }

    private void PlayEffect(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        efxSource.PlayOneShot(clip);
    }
}
