/*
 * Spawns a dust effect wherever this object strikes something on the Ground layer and parents it
 * here, so the dust follows the debris.
 */
using UnityEngine;


namespace MissileBehaviours.Scene
{
    public class ImpactDust : MonoBehaviour
    {
        [Tooltip("The prefab that's used on debris when it hits the ground.")]
        public GameObject dustPrefab;

        void OnCollisionEnter(Collision collision)
        {
            if (collision.collider.gameObject.layer != LayerMask.NameToLayer("Ground")) return;
            var dust = Instantiate(dustPrefab, transform.position, Quaternion.identity);
            dust.transform.parent = transform;
        }
    }
}
