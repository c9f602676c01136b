/*
 * Exercises EventManager at startup: it registers OnEvent1 for Event1, then dispatches both Event1
 * and Event2, so only the Event1 handler logs.
 */
using UnityEngine;


public class EventsTester : MonoBehaviour , ISubscriber<Event2>
{
    #region Monobehaviour
    void Start()
    {
        // register
        EventManager.Instance.AddListener<Event1>(OnEvent1);
        

        // Trigger event
        EventManager.Instance.Dispatch<Event1>(new Event1());
        
        // This class adds no Event2 listener, so GetListeners finds no list and Dispatch returns
        // without calling OnEvent2.
        EventManager.Instance.Dispatch<Event2>(new Event2() { message = "Hi" });

    }

    // Update is called once per frame
    void Update()
    {
        
    }
    #endregion

    public void OnEvent(Event2 e)
    {
    }

    public void OnEvent1(IEvent event1)
    {
        Debug.Log("event 1");
    }

    public void OnEvent2(IEvent event2)
    {
        Debug.Log("event 2"+ ((Event2)event2).message);
    }


}

#region EventData

// Define events to be triggered
public class Event1 : IEvent { }

public class Event2 : IEvent
{
    public string message;
}

#endregion
