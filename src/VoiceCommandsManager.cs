/*
 * Plays a spoken camera-direction clip for a server message, chosen from the signs of its "tilt"
 * and "pan" integers; instance points to the most recently awakened component.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class VoiceCommandsManager : MonoBehaviour
{
    public static VoiceCommandsManager instance;
    public AudioClip tiltUpClip;
    public AudioClip tiltDownClip;
    public AudioClip rotateLeftClip;
    public AudioClip rotateRightClip;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Plays one clip per message: tilt wins when non-zero (positive up, negative down), pan is
    /// checked only when tilt is 0, and zero for both plays nothing.
    /// </summary>
    public void PlayTiltCommands(ISFSObject sfso)
    {

        int tilt = sfso.GetInt("tilt");
        int pan = sfso.GetInt("pan");
        if (tilt > 0)
        {
            SoundManager.instance.PlaySingle(tiltUpClip, false);


        }
        else if (tilt < 0)
        {
            SoundManager.instance.PlaySingle(tiltDownClip, false);
        }
        else if (pan > 0)
        {
            SoundManager.instance.PlaySingle(rotateRightClip, false);
        }
        else if (pan < 0)
        {
            SoundManager.instance.PlaySingle(rotateLeftClip, false);
        }
    }
    /// <summary>
    /// Ignores tilt; a positive pan plays the rotate-right clip and a negative pan the rotate-left
    /// clip.
    /// </summary>
    public void PlayPanCommands(ISFSObject sfso)
    {
        int pan = sfso.GetInt("pan");
        if (pan > 0)
        {
            SoundManager.instance.PlaySingle(rotateRightClip, false);
        }
        else if (pan < 0)
        {
            SoundManager.instance.PlaySingle(rotateLeftClip, false);
        }
    }
}
