using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On left click, casts up to 100 units on the chosen layers and sends a click to the first handler
/// found.
/// </summary>
public class StandaloneRaycast : MonoBehaviour
{
    public LayerMask layerMask;
    private LineRenderer lineRender;

    [SerializeField]
    private Transform controllerTransform;
    
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Check if we click an object that we can interact with
        if (Input.GetMouseButtonDown(0))
        {
            
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Using rayHit variable to get a debug on whats being hit.
            if (Physics.Raycast(ray, out RaycastHit rayHit, 100,layerMask))
            {
                
                //Gets a component that implements IPointerClickHandler from our object
                IPointerClickHandler clickHandler = rayHit.transform.GetComponent<IPointerClickHandler>();
                // Checks the parent too, so a child collider can trigger its parent's handler;
                // only one level up.
                if(clickHandler == null && rayHit.transform.parent != null)
                    clickHandler = rayHit.transform.parent.GetComponent<IPointerClickHandler>();
                
                // Passes null as event data, so handlers must not read it.
                if(clickHandler != null)
                    clickHandler.OnPointerClick(null);
                
                Debug.Log("You selected the " + rayHit.transform.name); // ensure you have a Collider component on the object the raycast hits
            
            }
        }
    }
}
