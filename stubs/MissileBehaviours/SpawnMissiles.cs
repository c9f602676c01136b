// Stand-in for the MissileBehaviours asset's demo spawner (MissileBehaviours.Scene.SpawnMissiles): only its shared trail switch.
using UnityEngine;

namespace MissileBehaviours.Scene
{
    public class SpawnMissiles : MonoBehaviour
    {
        /// <summary>Whether missile trails are shown; read by every ToggleTrails.</summary>
        public static bool trailsVisible = true;
    }
}
