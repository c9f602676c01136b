/*
 * Each frame, reads sensor angles from a Sense Glove obtained with no hand side given, and
 * normalized flexion from the SG_TrackedHand on this object, which must be present.
 */
using UnityEngine;
using SG;
using SGCore;
using SGCore.SG;

public class SenseGloveTracker : MonoBehaviour
{
    public float[][] encoderReadings;
    public float[] flexion;

    void Update()
    {
        if (SenseGlove.GetSenseGlove(out SenseGlove lGlove))
        {
            if (lGlove.GetSensorData(out SG_SensorData data))
                encoderReadings = data.SensorAngles;
        }

        SG_TrackedHand other = GetComponent<SG_TrackedHand>();
        other.GetNormalizedFlexion(out flexion);


    }
}
