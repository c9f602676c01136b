/*
 * Draws a remote force vector as an arrow with a numeric label. Start subscribes OnForceVector to
 * the shared force event. A message whose key matches vectorName shows the arrow, points it along
 * the vector, stretches it by the vector's magnitude and records the time. Update hides the arrow,
 * the canvas and the text once a second passes without such a message.
 */
using TMPro;
using UnityEngine;

public class ForceVector : MonoBehaviour
{
    public string vectorName;
    public Transform arrow;

    float timeStamp = 0f;

    public GameObject uiCanvasObject;
    public TMP_Text text;

    Vector3 arrowScale = Vector3.one;
    // Start is called before the first frame update
    void Start()
    {
        RemoteObjectEvents.ForceVectorEvent += OnForceVector;
        arrowScale = arrow.localScale;
    }

    private void OnDestroy()
    {
        RemoteObjectEvents.ForceVectorEvent -= OnForceVector;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time - timeStamp > 1.0f)
        {
            arrow.gameObject.SetActive(false);
            if (uiCanvasObject != null)
                uiCanvasObject.SetActive(false);
            text.text = "";
        }
    }

    public void OnForceVector(string key, float[] data)
    {
        if (key == vectorName)
        {
            arrow.gameObject.SetActive(true);
            if (uiCanvasObject != null)
                uiCanvasObject.SetActive(true);

            var vector = new Vector3(data[0], data[1], data[2]);
            arrow.rotation = Quaternion.LookRotation(vector);
            // Only z is scaled, so the x and y captured in Start are kept; for example, magnitude
            // 2 with a scale factor of 0.5 gives z = 1.
            arrowScale.z = vector.magnitude*ConfigLoader.forcevectorscale;
            arrow.localScale = arrowScale;
            timeStamp = Time.time;
            text.text = string.Format("{0:0.0}", vector.magnitude);
        }
    }
}
