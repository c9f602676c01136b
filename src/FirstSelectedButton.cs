using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// Has no behaviour; attaching it changes nothing.
/// </summary>
public class FirstSelectedButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
