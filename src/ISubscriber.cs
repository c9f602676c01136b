/// <summary>
/// A receiver of events of type T.
/// </summary>
public interface ISubscriber<T> where T : IEvent
{
    void OnEvent(T e);
}
