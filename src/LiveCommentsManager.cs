/*
 * Relays live chat text and reaction data to the left seat's display, and also to the right seat's
 * display when DroneSettings.twoseat is set.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class LiveCommentsManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one reached through it.
    /// </summary>
    public static LiveCommentsManager instance;
    public LiveComments leftSeat;
    public LiveComments rightSeat;

    void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }


    public void PrintLiveMessage(string UserName, string message)
    {
        leftSeat.PrintLiveMessage(UserName, message);
        if (DroneSettings.twoseat)
        {
            rightSeat.PrintLiveMessage(UserName, message);
        }
    }


    public void PrintReaction(ISFSObject sfso)
    {
        leftSeat.PrintReaction(sfso);
        if (DroneSettings.twoseat)
        {
            rightSeat.PrintReaction(sfso);
        }
    }
}
