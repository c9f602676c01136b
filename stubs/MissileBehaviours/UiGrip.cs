// Stand-in for the MissileBehaviours asset's MissileBehaviours.UiGrip namespace (demo UI drag grip); src imports it but uses nothing from it.
using UnityEngine;

namespace MissileBehaviours.UiGrip
{
    public class GripHandle : MonoBehaviour
    {
    }
}
