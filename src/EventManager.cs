/*
 * Routes events to callbacks by event type. AddListener stores an Action<IEvent> in a list keyed
 * by typeof(T), and Dispatch<T> runs each stored callback for that key in the order it was added.
 * Callers use a lazily created shared Instance, though the public constructor also allows separate
 * managers with their own lists.
 */
using System;
using System.Collections.Generic;


public interface IEvent
{

}

public class EventManager
{
    private static EventManager _instance;
    private readonly Dictionary<Type, List<Action<IEvent>>> _listeners;

    #region Properties

    public static EventManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventManager();
            }

            return _instance;
        }
    }
    #endregion

    public EventManager()
    {
        _listeners = new Dictionary<Type, List<Action<IEvent>>>();
    }

    /// <summary>
    /// Adding the same action twice makes Dispatch call it twice.
    /// </summary>
    public void AddListener<T>(Action<IEvent> action) where T : IEvent
    {
        if (!HasListener<T>())
        {
            AddNewListenerType<T>();
        }

        var listeners = GetListeners<T>();
        listeners.Add(action);
    }

    public void RemoveListener<T>(Action<IEvent> action) where T : IEvent
    {
        if (!HasListener<T>())
        {
            return;
        }

        var listeners = GetListeners<T>();
        // List.Remove drops only the first matching entry, and the emptied list stays in the
        // dictionary.
        listeners.Remove(action);
    }

    public void Dispatch<T>(T eventData) where T : IEvent
    {
        // Lookup uses the compile-time T, not the runtime type, so Dispatch<IEvent>(new Event1())
        // does not reach Event1 listeners.
        var listeners = GetListeners<T>();

        // When no listener was ever added for T, GetListeners returns null and the dispatch does
        // nothing.
        if (listeners is null)
        {
            return;
        }
        foreach (var action in listeners)
        {
            action.Invoke(eventData);
        }
    }

    private void AddNewListenerType<T>() where T : IEvent
    {
        _listeners.Add(typeof(T), new List<Action<IEvent>>());
    }

    private List<Action<IEvent>> GetListeners<T>()
    {
        if (_listeners.TryGetValue(typeof(T), out var listeners))
        {
            return listeners;
        }
        return null;
    }

    private bool HasListener<T>()
    {
        return _listeners.ContainsKey(typeof(T));
    }
}
