/*
 * Holds references to the cockpit seats, cockpit objects and cameras, and shows or hides the seat
 * object and both seats together.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class contians main cockpit components.
/// </summary>
public class CockpitData : MonoBehaviour
{
    public DroneSeat seatLeft;
    public DroneSeat seatRight;
    public GameObject seatObject;

    public GameObject cockpit1;
    public GameObject cockpit2;

    public GameObject leftCamera;
    public GameObject rightCamera;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// All three objects always take the same active state.
    /// </summary>
    public void SetEnableSeats(bool enable)
    {
        seatObject.SetActive(enable);
        seatLeft.gameObject.SetActive(enable);
        seatRight.gameObject.SetActive(enable);
    }
}
