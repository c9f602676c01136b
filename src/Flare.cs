using UnityEngine;

    public class Flare : MonoBehaviour
    {
        public Transform modelTrans;

        // Use this for initialization
        void Start()
        {
        
            
        }

        // Update is called once per frame
        void Update()
        {

            // One full turn per second about the model's local forward axis.
            modelTrans.Rotate(Vector3.forward * Time.deltaTime * 360) ;

        }
    }
