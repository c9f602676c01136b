/*
 * Colors ultrasonic sensor materials by their readings. ReadSesorData is subscribed in Awake and
 * sets each material's color from its reading. Update restores the normal color once a second
 * passes without data.
 */
using System;
using UnityEngine;

public class SensorData : MonoBehaviour
{
    Color normalColor = new Color(24f / 255, 117f / 255, 140f / 255);
    public Material[] materials;
    public Material middleboxMaterial;
    public Color startColor;
    public Color endColor;

    float timeStamp = 0f;
    private void Awake()
    {
        RemoteObjectEvents.UltrasonicEvent += ReadSesorData;    
    }

    private void OnDestroy()
    {
        RemoteObjectEvents.UltrasonicEvent -= ReadSesorData;
    }

    private void Update()
    {
        if(Time.time - timeStamp > 1.0f)
        {
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].color = normalColor;
            }
        }
    }
    public void ReadSesorData(Nullable<float>[] values)
    {
        for(int i = 0; i < materials.Length; i++)
        {
            // Readings beyond the material count are ignored, materials beyond the readings keep
            // their color, and null readings show the normal color.
            if(i < values.Length)
            {
                if(!values[i].HasValue)
                {
                    materials[i].color = normalColor;
                }
                else
                {
                    // Values below 1 blend from endColor at 0 toward startColor; 0.25 lands a
                    // quarter of the way, negatives clamp to endColor, and 1 or more gives
                    // startColor.
                    if (values[i].Value < 1)
                    {
                        materials[i].color = Color.Lerp(endColor, startColor, (float)values[i].Value);
                    }
                    else
                    {
                        materials[i].color = startColor;
                    }
                }
            }
        }

        timeStamp = Time.time;
    }

    /// <summary>
    /// Also copies the alpha onto both gradient ends, so colored readings keep the same
    /// transparency.
    /// </summary>
    public void SetColor(Color color)
    {
        middleboxMaterial.color = color;
        normalColor = color;
        startColor.a = color.a;
        endColor.a = color.a;
    }
}
