/*
 * Shows one marker in the AR scene: it spins all the time, shows one title on every text element,
 * toggles a selection object, and glides to a new local position after SetTargetPosition.
 */
using UnityEngine;
using TMPro;

public class ARMarker3DItem : MonoBehaviour
{
    public TMP_Text[] descriptionText;
    public Renderer objectRender;
    public GameObject selectObject;
    public Color emisiveColor;
    public Color normalColor;

    public int id;

    private Vector3 targetPos;
    private Vector3 startPos;
    private float lerpTime;
    private bool isDynamic;


    void Awake()
    {
        // Start and target both equal the current position, and isDynamic stays false, so nothing
        // moves until a target is set.
        startPos = targetPos = transform.localPosition;
    }

    public void SetTitle(string str)
    {
        for (int i = 0; i < descriptionText.Length; i++)
        {
            descriptionText[i].text = str;
        }
    }

    public void SetTargetPosition(Vector3 pos)
    {
        lerpTime = 0;
        startPos = transform.localPosition;
        targetPos = pos;
        isDynamic = true;
    }

    private void Update()
    {
        // Turns 20 degrees per second about the Y axis.
        transform.Rotate(new Vector3(0, 20 * Time.deltaTime, 0));

        if (isDynamic && lerpTime <= 1)
        {
            // lerpTime grows by one per second, so a move takes about one second; Vector3.Lerp
            // clamps t to 1, so the last frame lands exactly on the target.
            lerpTime += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(startPos, targetPos, lerpTime);
        }
    }

    public void SetSelected(bool isSelect)
    {
        if (isSelect)
        {
            selectObject.SetActive(true);
        }
        else
        {
            selectObject.SetActive(false);
        }
    }
}
