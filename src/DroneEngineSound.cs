/*
 * Drives one engine audio source from AccelInput each frame, easing volume and pitch toward
 * targets derived from a simulated RPM, and mutes it when engine sound is off.
 */
using UnityEngine;

public class DroneEngineSound : MonoBehaviour {

    public float engineTorque = 2500f;

    /// <summary>
    /// Volume floor shared by every instance; DroneSoundManager rewrites it each frame.
    /// </summary>
    public static float minVolume = 0.2f;

    private bool changeGearEffect;
    public float CurrentSpeed;
    public float AccelInput;
    private AudioSource m_EngineAudio;
    public float MaxSpeed;
    public float maxEngineRPM = 6000f;
    public float minEngineRPM = 1000f;
    public float engineRPM;


    // Use this for initialization
    void Start () {

        m_EngineAudio = GetComponent<AudioSource>();

    }

    public void Update()
    {
        if (!DroneSettings.engineSound)
        {
            m_EngineAudio.volume = 0;
            return;
        }

        CurrentSpeed = AccelInput * 10;

        // AccelInput 1 gives speed 10 and RPM 10 × 309.27 + 1000 ≈ 4093, so the pitch target is
        // 0.96 + 0.54 × (4093 − 800) / 7000 ≈ 1.21; negative input clamps RPM to 1000.
        engineRPM = Mathf.Clamp(CurrentSpeed * 309.26697f + minEngineRPM, minEngineRPM, maxEngineRPM);

        m_EngineAudio.volume = Mathf.Lerp(m_EngineAudio.volume, Mathf.Clamp(AccelInput, minVolume, 0.5f), Time.deltaTime * 5);
        m_EngineAudio.pitch = Mathf.Lerp(m_EngineAudio.pitch, Mathf.Lerp(0.96f, 1.5f, (engineRPM - minEngineRPM/1.25f) / (maxEngineRPM + minEngineRPM)), Time.deltaTime * 5);
    }

}
