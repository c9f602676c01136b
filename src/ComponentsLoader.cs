/*
 * Declares Unity start and update hooks and a Load method taking component keys, all with empty
 * bodies.
 */
using UnityEngine;

public class ComponentsLoader : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    void Load(string[] componetKeys)
    {

    }
}
