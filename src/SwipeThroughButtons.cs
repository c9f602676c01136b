/*
 * Moves a highlight between SelectableCustom buttons with the right XR thumbstick and clicks the
 * highlighted one with the right index trigger. Navigation follows each button's hand-wired
 * neighbours, skips ones that are not interactable, and is rate-limited by timestamps;
 * SetSelection snaps selectionTransform onto whichever button is current.
 */
using UnityEngine;

public class SwipeThroughButtons : MonoBehaviour
{
    /// <summary>
    /// Starting point of navigation; it must be set before Start runs, since SetSelection reads its
    /// transform.
    /// </summary>
    [SerializeField]
    private SelectableCustom currentSelectable;

    [SerializeField]
    private RectTransform selectionTransform;

    /// <summary>
    /// touchStartPos is reset by SwipeControl after each move.
    /// </summary>
    Vector2 touchStartPos = Vector2.zero;
    Vector2 touchCurrPos = Vector2.zero;

    float triggerTimeStamp;
    float swipeTimeStamp;
    bool touchActive;

    private void Start()
    {
        SetSelection();
    }

    private void Update()
    {
        Vector2 dest = XRManager.Instance.GetRightAxis();

        SwipeControlJoystic(dest, 0.1f);

        // At most one click per 1.5 seconds, however often the trigger is pressed.
        if (Time.time - triggerTimeStamp > 1.5f)
        {
            if (XRManager.Instance.GetRightDown(XRManager.Button.PrimaryIndexTrigger))
            {
                // Invokes the onClick listeners directly instead of going through the UI event
                // system.
                currentSelectable.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                triggerTimeStamp = Time.time;
            }
        }
    }

    void SwipeControlJoystic(Vector2 dest, float distance)
    {
        // Holding the stick moves at most one step every 0.5 seconds; any non-zero tilt passes
        // this test, and the distance dead zone is checked per direction below.
        if (dest.magnitude > 0 && Time.time - swipeTimeStamp > 0.5f)
        {
            // The dominant axis decides: (0.3, -0.6) counts as vertical and, being below -0.1,
            // moves down if selectOnDown exists and is interactable.
            if (Mathf.Abs(dest.y) > Mathf.Abs(dest.x))
            {
                // Checking button.interactable relies on the neighbour's Start having already
                // filled its button field.
                if (dest.y > distance && currentSelectable.selectOnUp != null && currentSelectable.selectOnUp.button.interactable)
                {
                    currentSelectable = currentSelectable.selectOnUp;
                    swipeTimeStamp = Time.time;
                    SoundManager.instance.PlaySwipe();
                }
                if (dest.y < -distance && currentSelectable.selectOnDown != null && currentSelectable.selectOnDown.button.interactable)
                {
                    currentSelectable = currentSelectable.selectOnDown;
                    swipeTimeStamp = Time.time;
                    SoundManager.instance.PlaySwipe();
                }
            }
            else
            {
                if (dest.x > distance && currentSelectable.selectOnRight != null && currentSelectable.selectOnRight.button.interactable)
                {
                    currentSelectable = currentSelectable.selectOnRight;
                    swipeTimeStamp = Time.time;
                    SoundManager.instance.PlaySwipe();
                }
                if (dest.x < -distance && currentSelectable.selectOnLeft != null && currentSelectable.selectOnLeft.button.interactable)
                {
                    currentSelectable = currentSelectable.selectOnLeft;
                    swipeTimeStamp = Time.time;
                    SoundManager.instance.PlaySwipe();
                }
            }

            // Runs even when no move was allowed, which simply re-snaps the highlight to the
            // current button.
            SetSelection();
        }
    }

    /// <summary>
    /// Same neighbour logic as SwipeControlJoystic but with no cooldown; on each move it resets
    /// touchStartPos to curr so the next swipe is measured from there.
    /// </summary>
    void SwipeControl(Vector2 dest, Vector2 curr, float distance)
    {
        if (dest.magnitude > 0)
        {
            if (Mathf.Abs(dest.y) > Mathf.Abs(dest.x))
            {
                if (dest.y > distance && currentSelectable.selectOnUp != null && currentSelectable.selectOnUp.button.interactable)
                {
                    currentSelectable = currentSelectable.selectOnUp;
                    swipeTimeStamp = Time.time;
                    SoundManager.instance.PlaySwipe();
                    touchStartPos = curr;
                }
                if (dest.y < -distance && currentSelectable.selectOnDown != null && currentSelectable.selectOnDown.button.interactable)
                {
                    currentSelectable = currentSelectable.selectOnDown;
                    swipeTimeStamp = Time.time;
                    SoundManager.instance.PlaySwipe();
                    touchStartPos = curr;
                }
            }
            else
            {
                if (dest.x > distance && currentSelectable.selectOnRight != null && currentSelectable.selectOnRight.button.interactable)
                {
                    currentSelectable = currentSelectable.selectOnRight;
                    swipeTimeStamp = Time.time;
                    SoundManager.instance.PlaySwipe();
                    touchStartPos = curr;
                }
                if (dest.x < -distance && currentSelectable.selectOnLeft != null && currentSelectable.selectOnLeft.button.interactable)
                {
                    currentSelectable = currentSelectable.selectOnLeft;
                    swipeTimeStamp = Time.time;
                    SoundManager.instance.PlaySwipe();
                    touchStartPos = curr;
                }
            }

            SetSelection();
        }
    }

    void SetSelection()
    {
        selectionTransform.position = currentSelectable.transform.position;
    }

    /// <summary>
    /// Lets other code jump the highlight directly to a given button without walking neighbours.
    /// </summary>
    public void SetSelectable(SelectableCustom select)
    {
        currentSelectable = select;

        SetSelection();
    }
}
