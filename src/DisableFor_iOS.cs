using UnityEngine;

/// <summary>
/// Has no behaviour; attaching it changes nothing.
/// </summary>
public class DisableFor_iOS : MonoBehaviour
{


    private void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
