/*
 * Animates one seat's two joystick models toward target positions and sets their glow materials'
 * rim power. SetTargets feeds the targets; Update eases the sticks each frame and returns them to
 * center when no targets arrive for 2 seconds.
 */
using UnityEngine;

public class DroneSeat : MonoBehaviour
{

    public Transform joystick1Trans;
    public Transform joystick2Trans;

    public GameObject joystick1Glow;
    public GameObject joystick2Glow;

    Material joystic1Mat;
    Material joystic2Mat;




    float j1h;
    float j1v;
    float j2h;
    float j2v;

    float j1hTarget;
    float j1vTarget;
    float j2hTarget;
    float j2vTarget;
    float joystickTimeStamp;

    /// <summary>
    /// Caches the glow materials; the other methods return early when a cached material is null.
    /// </summary>
    void Awake()
    {

        joystic1Mat = joystick1Glow.GetComponent<Renderer>().material;
        joystic2Mat = joystick2Glow.GetComponent<Renderer>().material;
    }


    public void ActivateJoySticks()
    {
        if (joystic1Mat == null) {
            return;
        }

        joystick1Glow.SetActive(true);
        joystick2Glow.SetActive(true);
        joystic1Mat.SetFloat("_RimPower", 3);
        joystic2Mat.SetFloat("_RimPower", 3);
    }
    public void DisableJoySticks() {

        if (joystic1Mat == null) {
            return;
        }

        joystick1Glow.SetActive(false);
        joystick2Glow.SetActive(false);
    }



    public void GlowJoystic1(float value)
    {
        if (joystic1Mat == null) {
            return;
        }

        joystic1Mat.SetFloat("_RimPower", value);
    }

    public void GlowJoystic2(float value)
    {
        if (joystic2Mat == null) {
            return;
        }

        joystic2Mat.SetFloat("_RimPower", value);
    }



    public void SetTargets(float j1vT, float j1hT, float j2vT, float j2hT)
    {
        joystickTimeStamp = Time.time;
        j1vTarget = j1vT;
        j1hTarget = j1hT;
        j2vTarget = j2vT;
        j2hTarget = j2hT;
    }
    void Update()
    {
        // joystickTimeStamp starts at 0, so a seat that never gets SetTargets stays centered after
        // the first 2 seconds.
        if(Time.time - joystickTimeStamp > 2)
        {
            j1vTarget = j1hTarget = 0;
            j2vTarget = j2hTarget = 0;
        }

        // Each frame closes 20% of the gap, so a jump from 0 to 1 reads 0.2, 0.36, 0.488; full
        // deflection tilts the model 40 degrees, vertical on X (negated) and horizontal on Z.
        j1v = Mathf.Lerp(j1v, j1vTarget, .2f);
        j1h = Mathf.Lerp(j1h, j1hTarget, .2f);
        joystick1Trans.localEulerAngles = new Vector3(-40 * j1v, 0, 40 * j1h);
        j2v = Mathf.Lerp(j2v, j2vTarget, .2f);
        j2h = Mathf.Lerp(j2h, j2hTarget, .2f);
        joystick2Trans.localEulerAngles = new Vector3(-40 * j2v, 0, 40 * j2h);
    }
}
