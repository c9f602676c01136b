/*
 * Spawns a controller model matching a ControllerType as a child of this object and turns on the
 * object's LineRenderer. UnLoad destroys the model and turns the line off again. A second Load is
 * ignored until UnLoad clears the stored model, so switching controller type needs an UnLoad
 * first.
 */
using UnityEngine;

public class ControllerLoader : MonoBehaviour
{
    [SerializeField]
    private GameObject quest2;
    [SerializeField]
    private GameObject quest;
    [SerializeField]
    private GameObject rift;
    [SerializeField]
    private GameObject vive;
    [SerializeField]
    private GameObject viveIndex;
    private GameObject controllerObject;

    public Vector3 positionOffest;

    public void Load(ControllerType controllerType)
    {
        if (controllerObject != null) return;

        switch (controllerType)
        {
            // Only the two Quest types apply positionOffest; the others keep their prefab's local
            // position. A type without a case spawns nothing but still enables the line.
            case ControllerType.QuestRiftS: controllerObject = Instantiate(quest, transform); controllerObject.transform.localPosition = positionOffest;  break;
            case ControllerType.Quest2: controllerObject = Instantiate(quest2, transform); controllerObject.transform.localPosition = positionOffest; break;
            case ControllerType.Rift: controllerObject = Instantiate(rift, transform); break;
            case ControllerType.ViveIndex: controllerObject = Instantiate(viveIndex, transform); break;
            case ControllerType.Vive: controllerObject = Instantiate(vive, transform); break;
        }
        GetComponent<LineRenderer>().enabled = true;
    }

    public void UnLoad()
    {
        if (controllerObject != null)
        {
            Destroy(controllerObject);
        }
        GetComponent<LineRenderer>().enabled = false;
        controllerObject = null;
    }
}
