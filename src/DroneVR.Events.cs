/// <summary>
/// Namespace of the game's event types. The events themselves (IEvent, EventManager and the event
/// classes) are declared in the global namespace.
/// </summary>
namespace DroneVR.Events
{
}
