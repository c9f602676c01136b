/*
 * Each frame, draws a line from the controller to where the mouse ray hits something on layerMask
 * within 100 units. With no hit, the line ends 10 units along the ray's direction from the
 * controller. The controller is then turned to face the line's end.
 */
using UnityEngine;

public class PCPointerVisualize : MonoBehaviour
{
    private LineRenderer lineRender;

    [SerializeField]
    private Transform controllerTransform;
    [SerializeField] 
    private LayerMask layerMask;
    
    void Start()
    {
        lineRender = GetComponent<LineRenderer>();
    }

    
    void Update()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        
        if (Physics.Raycast(ray, out RaycastHit rayHit, 100, layerMask))
        {
            
            lineRender.SetPosition(1, rayHit.point); // set place the line renderer ends into the point where the raycast hits.
        }
        else
        {
                    
            lineRender.SetPosition(1, controllerTransform.position + (ray.direction*10));
        }
        
        lineRender.SetPosition(0, controllerTransform.position);
       
        // Reads back the end point that was just set, so the controller faces wherever the line
        // ends.
        controllerTransform.LookAt(lineRender.GetPosition(1));
    }
}
