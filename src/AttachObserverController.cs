/*
 * Loads the controller_observer prefab from Resources and instantiates it as a child on the first
 * enable only.
 */
using UnityEngine;

public class AttachObserverController : MonoBehaviour
{
    private GameObject controllerPanel;
    private void OnEnable()
    {
        if(controllerPanel == null)
        {
            controllerPanel = Instantiate(Resources.Load("controller_observer") as GameObject,transform);
        }
    }
}
