/*
 * On each press of fireKey, spawns one missilePrefab at every silo's position and rotation and
 * points each new missile's MissileController at the shared target.
 */
using System.Collections.Generic;
using MissileBehaviours.Controller;
using UnityEngine;

namespace MissileBehaviours.Scene
{
    public class FireDreadnought : MonoBehaviour
    {

        public GameObject missilePrefab;
        public List<Transform> silos;
        public Transform target;
        public KeyCode fireKey;

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(fireKey))
            {
                foreach (var silo in silos)
                {
                    GameObject missile = Instantiate(missilePrefab, silo.transform.position, silo.transform.rotation);
                    // The prefab must carry a MissileController, otherwise GetComponent returns
                    // null here.
                    missile.GetComponent<MissileController>().Target = target;
                }
            }

        }
    }
}
