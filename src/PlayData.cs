/*
 * Replays recorded drone samples in real time by accumulating elapsed frame time and, each frame,
 * sending due samples through SmartfoxManager. Four independent tracks (positions, rotations, and
 * their fr counterparts) each keep their own cursor, advance through their list in order, and stop
 * once the list is exhausted.
 */
using System;
using UnityEngine;

public class PlayData : MonoBehaviour
{
    public DroneData data;
    /// <summary>
    /// Index of the next unsent sample in dronePositions; the other three ints do the same for
    /// their lists.
    /// </summary>
    public int positionDataPoint;
    public int rotDataPoint;
    public int positionDataPointfr;
    public int rotDataPointfr;

    /// <summary>
    /// Seconds since playback began; a sample at time 0 goes out on the first frame with positive
    /// deltaTime because of the strict comparison.
    /// </summary>
    public float playTime;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        playTime += Time.deltaTime;

        if(positionDataPoint< data.dronePositions.Count)
        {
            // At most one sample per track per frame, so several due samples go out on successive
            // frames.
            if (playTime > data.dronePositions[positionDataPoint].time)
            {
                Vector3 posToPlay = data.dronePositions[positionDataPoint].pos;
                SmartfoxManager.instance.DispatchPositon(posToPlay, DroneSettings.roomID);

                positionDataPoint++;
            }
        }

        if (rotDataPoint < data.droneRotations.Count)
        {
            if (playTime > data.droneRotations[rotDataPoint].time)
            {
                // Rotation samples store their angles in the pos field.
                Vector3 rotToPlay = data.droneRotations[rotDataPoint].pos;
                SmartfoxManager.instance.DispatchRotation(rotToPlay);

                rotDataPoint++;
            }
        }

        if (positionDataPointfr < data.dronePositionsfr.Count)
        {
            if (playTime > data.dronePositionsfr[positionDataPointfr].time)
            {
                Vector3 posfrToPlay = data.dronePositionsfr[positionDataPointfr].pos;
                SmartfoxManager.instance.DispatchPositonFR(posfrToPlay, DroneSettings.roomID);

                positionDataPointfr++;
            }
        }

        if (rotDataPointfr < data.droneRotationsfr.Count)
        {
            if (playTime > data.droneRotationsfr[rotDataPointfr].time)
            {
                Vector3 rotfrToPlay = data.droneRotationsfr[rotDataPointfr].pos;
                SmartfoxManager.instance.DispatchRotationFR(rotfrToPlay);

                rotDataPointfr++;
            }

        }

    }
}
