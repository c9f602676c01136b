// Stand-in for the MissileBehaviours asset's MissileBehaviours.Misc.DestroyAfterTime: destroys its GameObject `time` seconds after it starts running.
using UnityEngine;

namespace MissileBehaviours.Misc
{
    public class DestroyAfterTime : MonoBehaviour
    {
        [Tooltip("Seconds until the object is destroyed.")]
        public float time = 5f;

        float elapsed;

        void Update()
        {
            elapsed += Time.deltaTime;
            if (elapsed >= time)
            {
                Destroy(gameObject);
            }
        }
    }
}
