/*
 * Holds a serialized prefab reference; its Start is empty, so it has no runtime behavior.
 */
using UnityEngine;

public class ARMarkerGrounUnit : MonoBehaviour
{
    [SerializeField] private GameObject arMakerPrefab;
    void Start()
    {
        
    }
}
