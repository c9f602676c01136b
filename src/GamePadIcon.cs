using UnityEngine;

using UnityEngine.InputSystem;

public class GamePadIcon : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        // The icon shows only if a gamepad is connected when Start runs and does not update later.
        GetComponent<UnityEngine.UI.Image>().enabled = Gamepad.current != null;
    }

   
}
