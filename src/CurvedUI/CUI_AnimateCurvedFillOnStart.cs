/*
 * Plays a timed startup effect each frame from game time: before 1.5 s the ring fill flickers and
 * a loading text shows, until 2.5 s the fill grows, and after that nothing is changed.
 */
using CurvedUI;
using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI
{
    public class CUI_AnimateCurvedFillOnStart : MonoBehaviour
    {

        private void Update()
        {
            CurvedUISettings settings = GetComponent<CurvedUISettings>();
            Text text = GetComponentInChildren<Text>();

            if (Time.time < 1.5f)
            {
                settings.RingFill = Mathf.PerlinNoise(Time.time * 30.23234f, Time.time * 30.2313f) * 0.15f;
                text.text = "Accesing Mainframe...";
            }
            else
            {
                if (Time.time < 2.5f)
                {
                    // Grows 3 per second, clamped to 1, so a fill of about 0.15 reaches full in
                    // under 0.3 s.
                    settings.RingFill = Mathf.Clamp(settings.RingFill + Time.deltaTime * 3, 0, 1);
                    text.text = "Mainframe Active";
                }


            }
        }
    }
}
