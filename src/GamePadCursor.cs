/*
 * Moves an on-screen cursor with the right stick while left-stick movement is off. It keeps the
 * cursor inside this object's rect and publishes the cursor's world position in the static
 * CursorPosition. The west button shows or hides the cursor.
 */
using UnityEngine;


public class GamePadCursor : MonoBehaviour
{
    public static Vector3 CursorPosition = Vector2.zero;
    [SerializeField] private RectTransform cursor;

    private Rect boundaryRect;
    private Vector2 joystick = Vector2.zero;
    // Start is called before the first frame update
    void Start()
    {
        boundaryRect = GetComponent<RectTransform>().rect;
        Debug.Log("boundary " + boundaryRect);
        cursor.gameObject.SetActive(false);
        RalveLixInputManager.rightStickAim += RightStickAim;
        RalveLixInputManager.WestButton += WestButton;
    }

    /// <summary>
    /// Unsubscribes from the static input events so they do not call into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        RalveLixInputManager.rightStickAim -= RightStickAim;
        RalveLixInputManager.WestButton -= WestButton;
    }

    void WestButton()
    {
        cursor.gameObject.SetActive(!RalveLixInputManager.leftStickMovementEnable);
    }

    void RightStickAim(Vector2 dir)
    {
        // Deflections of magnitude 0.15 or less count as zero, which gives the stick a dead zone.
        if (dir.magnitude > 0.15f)
        {
            joystick = dir;
        }
        else
        {
            joystick = Vector2.zero;
        }
        Debug.Log("right stickAim " + dir);

    }
    // Update is called once per frame
    void Update()
    {
        if (!RalveLixInputManager.leftStickMovementEnable)
        {
            // The cursor moves 1000 units per second at full deflection, for example about 16.7
            // units per frame at 60 fps.
            Vector2 pos = cursor.anchoredPosition + (joystick * Time.deltaTime * 1000);
            // A step that would leave the rect is dropped whole, so the cursor stops short of the
            // edge instead of sliding along it.
            if (boundaryRect.Contains(pos))
            {
                cursor.anchoredPosition = pos;
                CursorPosition = cursor.position;
            }
        }
    }
}
