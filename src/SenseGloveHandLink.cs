/*
 * Links one tracked Sense Glove hand to networked haptics. Init sets up the hand and looks up the
 * matching SenseGlove. UpdateHand, called every frame by subclasses, shows the hand model only
 * while the hand is connected, retries the glove lookup, reads sensor angles and normalized
 * flexion, and counts down the force and glow timers. HandHapticsUpdate stores per-finger force
 * levels, which UpdateHand resends each frame until their duration runs out. HandHapticsUpdateBuzz
 * sends a timed buzz at once. Both set a glow of strength / 100 that is written to each finger
 * material's "_Alpha".
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using SGCore.Haptics;
using SGCore;
using SGCore.SG;

public class SenseGloveHandLink : MonoBehaviour
{
    public SG.SG_TrackedHand sghand;
    public SenseGlove senseGlove;
    public bool isConnected;
    /// <summary>
    /// Filled from the glove's sensor angles; GetData reads five rows of at least four angles each.
    /// </summary>
    public float[][] encoderReadings;
    public float[] flexion;
    /// <summary>
    /// Loops index these by finger 0 to 4, so five materials are expected.
    /// </summary>
    public Material[] fingerMaterials;
    public float glowTimer = 0;
    public float fingerForceTimer = 0;

    private bool isRightHanded;
    /// <summary>
    /// Incoming haptic arrays are indexed straight into these five-slot arrays, so they may hold at
    /// most five entries.
    /// </summary>
    public float[] fingerGlowValue = new float[5];
    public int[] fingerForces = new int[5];
    SG_FFBCmd ffbCmd = SG_FFBCmd.Off;

    public void Init(bool rightHanded)
    {
        isRightHanded = rightHanded;
        if (sghand != null)
        {
            sghand.Setup();
            sghand.HandModelEnabled = false;
            // The glove lookup and the hand model are enabled only for a hand already connected at
            // setup; UpdateHand covers later connections.
            if (sghand.IsConnected())
            {
                senseGlove = GetSeseGlove(rightHanded);
                sghand.HandModelEnabled = true;
            }
        }
    }

    public void UpdateHand()
    {
        if (sghand != null)
        {
            isConnected = sghand.IsConnected();
            sghand.HandModelEnabled = isConnected;

            if (isConnected)
            {
                // While the timer is positive, the current forces are resent every frame. On the
                // frame it expires, the forces are zeroed and that zero command is the last one
                // sent.
                if (fingerForceTimer > 0)
                {
                    fingerForceTimer -= Time.deltaTime;
                    if (fingerForceTimer <= 0)
                    {
                        for (int i = 0; i < fingerForces.Length; i++)
                        {
                            fingerForces[i] = 0;
                        }
                    }

                    ffbCmd = new SG_FFBCmd(fingerForces);
                    sghand.SendCmd(ffbCmd);
                }

                // Materials are rewritten only while a glow is running; on expiry every finger's
                // alpha is set to 0 once.
                if (glowTimer > 0)
                {
                    glowTimer -= Time.deltaTime;
                    if (glowTimer <= 0)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            fingerGlowValue[i] = 0;
                            fingerMaterials[i].SetFloat("_Alpha", fingerGlowValue[i]);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            fingerMaterials[i].SetFloat("_Alpha", fingerGlowValue[i]);
                        }
                    }
                }

                if (senseGlove != null)
                {
                    if (senseGlove.GetSensorData(out SG_SensorData data))
                        encoderReadings = data.SensorAngles;

                    sghand.GetNormalizedFlexion(out flexion);
                }
                else
                {
                    // Retries each frame until a glove for this hand side is found.
                    senseGlove = GetSeseGlove(isRightHanded);
                }
            }
        }
    }

    /// <summary>
    /// Example: entries [50, 0, 100] set forces 50, 0 and 100 and glows 0.5, 0 and 1 for the first
    /// three fingers; the remaining fingers keep their earlier values. Both timers restart at the
    /// given duration.
    /// </summary>
    public void HandHapticsUpdate(ISFSArray array, float duration)
    {
        for (int i = 0; i < array.Count; i++)
        {
            fingerForces[i] = array.GetInt(i);

            fingerGlowValue[i] = fingerForces[i] / 100f;
        }

        fingerForceTimer = duration;
        glowTimer = duration;
    }

    /// <summary>
    /// Unlike force feedback, the buzz is timed by the glove command itself, so only the glow timer
    /// is set here and the force timer is left alone.
    /// </summary>
    public void HandHapticsUpdateBuzz(ISFSArray array, float duration)
    {
        int[] buzzStrengths = new int[array.Count];
        for (int i = 0; i < array.Count; i++)
        {
            buzzStrengths[i] = array.GetInt(i);
            fingerGlowValue[i] = buzzStrengths[i] / 100f;
        }

        glowTimer = duration;

        var finalCmd = new SG_TimedBuzzCmd(new SG_BuzzCmd(buzzStrengths), duration, 0);

        if (sghand != null && sghand.IsConnected())
        {
            sghand.SendCmd(finalCmd);
        }
    }

    SenseGlove GetSeseGlove(bool right)
    {
        if (SenseGlove.GetSenseGlove(right, out SenseGlove lGlove))
        {
            return lGlove;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Publishes an "sghaptics" message with isLeftHand false and five zeros for both "ffb" and
    /// "buzz".
    /// </summary>
    public void SendHaptic()
    {
        ISFSObject data = new SFSObject();
        data.PutBool("isLeftHand", false);
        ISFSArray ffbCmd = new SFSArray();
        for (int i = 0; i < 5; i++) ffbCmd.AddInt(0);
        data.PutSFSArray("ffb", ffbCmd);
        ISFSArray buzz = new SFSArray();
        for (int i = 0; i < 5; i++) buzz.AddInt(0);
        data.PutSFSArray("buzz", buzz);
        SmartfoxManager.instance.SendPublicMessage("sghaptics", data);
    }

    /// <summary>
    /// Flattens the first four angles of each of the five fingers into 20 floats, finger by finger;
    /// returns null when no glove was found. encoderReadings must already have been read by
    /// UpdateHand.
    /// </summary>
    public float[] GetData()
    {
        if (senseGlove != null)
        {
            float[] normalized = new float[20];
            int counter = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    normalized[counter] = encoderReadings[i][j];
                    counter++;
                }
            }
            return normalized;
        }
        return null;
    }
}
