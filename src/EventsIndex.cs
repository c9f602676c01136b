/*
 * Defines event payloads dispatched through EventManager; SessionTimeOutEvent carries no data.
 */
using UnityEngine;

public class CockpitTitleChangeEvent : IEvent
{
    public string title;
}

public class CommandsStatus : IEvent
{
    public bool isEnabled;
}

public class SessionTimeOutEvent : IEvent
{

}
