using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset-based event that calls all registered listeners when raised.
/// </summary>
[CreateAssetMenu]
// This class is a scriptable object. They are very handy for creating and instantly saving assets.
public class GameEvent : ScriptableObject
{
    private readonly List<GameEventListener> listeners =  new List<GameEventListener>(); // List for keeping track of registered listeners
    
    public void Raise()
    {
        // The decrementing for loop might be important to stop potential registering/unregistering loop
        for(int i = listeners.Count -1; i >= 0; i--)
        {
            listeners[i].OnEventRaised();
        }
    }

    /// <summary>
    /// Calls a single listener by registration index; the id must be below the listener count.
    /// </summary>
    public void RaiseId(int id)
    {
        listeners[id].OnEventRaised();
    }
    
    public void RegisterListener(GameEventListener listener) // Check if listener is not already registered then add it.
    {
        if(!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void UnRegisterListener(GameEventListener listener) // Check if listener is registered. If so, remove it
    {
        if (listeners.Contains(listener))
        {
            listeners.Remove(listener);
        }
    }

}
