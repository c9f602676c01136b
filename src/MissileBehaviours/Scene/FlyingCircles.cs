using UnityEngine;


namespace MissileBehaviours.Scene
{
    public class FlyingCircles : MonoBehaviour
    {
        public float turnSpeed = 0.5f;

        // Update is called once per frame
        void Update()
        {
            // turnSpeed is in degrees per second about the local Y axis; for example, 0.5 takes
            // 720 seconds per full turn.
            transform.Rotate(new Vector3(0, turnSpeed * Time.deltaTime, 0));
        }
    }
}
