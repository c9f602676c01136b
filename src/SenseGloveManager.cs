/*
 * Tracks both Sense Glove hands and packs their finger data for the network. Awake sets up each
 * assigned SG_TrackedHand, enabling its model and looking up its SenseGlove only if the hand is
 * already connected. Update makes model visibility follow the connection state, looks up gloves
 * that connect later, and refreshes sensor angles and normalized flexion. GetData builds an
 * SFSObject holding an eight-float "fingersLeft" or "fingersRight" array for each hand whose glove
 * was found.
 */
using UnityEngine;
using SG;
using SGCore;
using SGCore.SG;
using Sfs2X.Entities.Data;

public class SenseGloveManager : MonoBehaviour
{
    public XRManager xrManager;
    public SG_TrackedHand leftHand;
    public SG_TrackedHand rightHand;
    protected SG_HapticGlove leftGlove;
    protected SG_HapticGlove rightGlove;

    public SenseGlove leftSenseGlove;
    public SenseGlove rightSenseGlove;

    public float[][] encoderReadingsLeft;
    public float[] flexionLeft;

    public float[][] encoderReadingsRight;
    public float[] flexionRight;

    void Awake()
    {
        if (leftHand != null)
        {
            leftHand.Setup();
            leftHand.HandModelEnabled = false;
            if (leftHand.IsConnected())
            {
                leftHand.HandModelEnabled = true;
                leftSenseGlove = GetSeseGlove(false);
            }
        }
        if (rightHand != null)
        {
            rightHand.Setup();
            rightHand.HandModelEnabled = false;
            if (rightHand.IsConnected())
            {
                rightHand.HandModelEnabled = true;
                rightSenseGlove = GetSeseGlove(true);
            }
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
    /// Returns null for a null hand. The tracking source is checked first; the haptics source is
    /// consulted only when no tracking source is set, so a tracking source that is not an
    /// SG_HapticGlove yields null without looking at the haptics source.
    /// </summary>
    public SG_HapticGlove CheckHapticGlove(SG_TrackedHand hand)
    {
        if (hand != null)
        {
            if (hand.handTrackingSource != null)
            {
                IHandPoseProvider tracker = hand.handTrackingSource.GetComponent<IHandPoseProvider>();
                if (tracker is SG_HapticGlove)
                {
                    return (SG_HapticGlove)tracker;
                }
            }
            else if (hand.hapticsSource != null)
            {
                IHandFeedbackDevice glove = hand.hapticsSource.GetComponent<IHandFeedbackDevice>();
                if (glove is SG_HapticGlove)
                {
                    return (SG_HapticGlove)glove;
                }
            }
        }
        return null;
    }

    void Update()
    {
        if (leftHand != null)
        {
            bool isConnected = leftHand.IsConnected();
            leftHand.HandModelEnabled = isConnected;
            if (isConnected)
            {
                // A glove that connected after Awake is looked up once its hand reports it.
                if (leftSenseGlove == null)
                    leftSenseGlove = GetSeseGlove(false);
                if (leftSenseGlove != null && leftSenseGlove.GetSensorData(out SG_SensorData data))
                    encoderReadingsLeft = data.SensorAngles;

                // Flexion is refreshed every connected frame, even when no glove or sensor data
                // was obtained.
                leftHand.GetNormalizedFlexion(out flexionLeft);
            }
        }

        if (rightHand != null)
        {
            bool isConnected = rightHand.IsConnected();
            rightHand.HandModelEnabled = isConnected;
            if (isConnected)
            {
                if (rightSenseGlove == null)
                    rightSenseGlove = GetSeseGlove(true);
                if (rightSenseGlove != null && rightSenseGlove.GetSensorData(out SG_SensorData data))
                    encoderReadingsRight = data.SensorAngles;

                rightHand.GetNormalizedFlexion(out flexionRight);
            }
        }
    }

    /// <summary>
    /// Assumes Update has already stored angles and flexion for each hand whose glove is set. Each
    /// hand's array holds flexion entries 1 to 4 in slots 0 to 3 and the first four angles of the
    /// first finger row in slots 4 to 7.
    /// </summary>
    public ISFSObject GetData()
    {
        ISFSObject data = new SFSObject();

        if (leftSenseGlove != null)
        {
            float[] normalized = new float[8];
            // Only row 0 of the sensor angles is sent.
            float[] tempAngles = encoderReadingsLeft[0];

            for (int j = 0; j < 4; j++)
            {
                normalized[j + 4] = tempAngles[j];
            }

            float[] tempFlex = flexionLeft;
            for (int j = 0; j < 4; j++)
            {
                // Skips flexion entry 0. Example: flexion [a, b, c, d, e] fills slots 0 to 3 with
                // b, c, d and e.
                normalized[j] = tempFlex[j + 1];
            }
            data.PutFloatArray("fingersLeft", normalized);
        }

        if (rightSenseGlove != null)
        {
            float[] normalized = new float[8];
            float[] tempAngles = encoderReadingsRight[0];

            for (int j = 0; j < 4; j++)
            {
                normalized[j + 4] = tempAngles[j];
            }

            float[] tempFlex = flexionRight;
            for (int j = 0; j < 4; j++)
            {
                normalized[j] = tempFlex[j + 1];
            }
            data.PutFloatArray("fingersRight", normalized);
        }
        return data;
    }
}
