using UnityEngine;


namespace MissileBehaviours.Scene
{
    public class ToggleTrails : MonoBehaviour
    {

        TrailRenderer trailRenderer;

        // Use this for initialization
        void Start()
        {
            trailRenderer = GetComponent<TrailRenderer>();
        }

        // Update is called once per frame
        void Update()
        {
            if (trailRenderer)
            {
                // Reads the static SpawnMissiles.trailsVisible every frame, so one flag shows or
                // hides every missile's trail.
                trailRenderer.enabled = SpawnMissiles.trailsVisible;
            }
        }
    }
}
