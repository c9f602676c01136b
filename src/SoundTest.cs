/*
 * Runs an audio test panel. While enabled, it sweeps the background music source's stereo pan back
 * and forth between -1 and 1 and mirrors it on a slider. Each frame it also shows the local
 * Dissonance voice amplitude on a microphone slider, and buttons play the source panned hard left
 * or hard right.
 */
using Dissonance;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (AudioSource))]
public class SoundTest : MonoBehaviour {
    /// <summary>
    ///     How fast to update the audio level slider.
    /// </summary>
    [Tooltip("How fast to update the audio level slider.")]
    public float updateStep = 0.1f;

    public GameObject testObject;
    private AudioSource audioSource;

    public Slider audioMic;

    public Slider audioPan;

    /// <summary>
    ///     How many samples to use to capture and update the audio level.
    /// </summary>
    [Tooltip("How many samples to use to capture and update the audio level.")]
    public int sampleDataLength = 1024;

    private DissonanceComms comms;
    private float currentUpdateTime;
    private float panSpeed = 0.2f;
    private bool panStart;

    private float panVal;

    private void Awake() {
        // Uses the SoundManager's background music source rather than an AudioSource on this
        // object.
        audioSource = SoundManager.instance.bgmusicSource;
        if (!audioSource)
            Debug.LogError(GetType() + ".Awake: there was no audioSource set.");
        // Without an object named DissonanceSetup, comms stays null and the mic slider is never
        // updated.
        var obj = GameObject.Find("DissonanceSetup");
        if (obj != null) {
            comms = obj.GetComponent<DissonanceComms>();
        }
    }

    private void OnEnable() {
        panStart = true;
    }

    /// <summary>
    /// Centres the pan and stops the sweep. panSpeed keeps its direction for the next enable.
    /// </summary>
    public void OnDisable() {
        panVal = 0;
        if (audioSource != null) {
            audioSource.panStereo = audioPan.value = panVal;
        }
        panStart = false;
    }

    public void OnPlayeSound() {
        panStart = true;
        panVal = 0;
    }

    public void OnPlayLeft() {
        audioSource.panStereo = -1;
        audioSource.Play();
    }

    public void OnPlayRight() {
        audioSource.panStereo = 1;
        audioSource.Play();
    }

    private void Update() {
        if (panStart) {
            // At 0.2 per second the pan takes 5 s to go from 0 to 1 and then reverses, so a full
            // sweep between -1 and 1 takes 10 s. panVal can step slightly past ±1 before it turns.
            panVal += Time.deltaTime * panSpeed;
            audioSource.panStereo = audioPan.value = panVal;
            if (panVal >= 1)
                panSpeed = -0.2f;
            else if (panVal <= -1) panSpeed = 0.2f;
        }
        if (comms != null && comms.LocalPlayerName != null) {
            VoicePlayerState vstate = comms.FindPlayer(comms.LocalPlayerName);
            if (vstate != null) {
                // The fourth root lifts quiet levels for display: an amplitude of 0.0625 shows as
                // 0.5.
                float vol = Mathf.Pow(vstate.Amplitude, 1f / 4f);
                audioMic.value = vol;
            }
        }
    }
}
