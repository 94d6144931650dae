/*
 * Event hub that maps each event type to a multicast delegate and also keeps a list of universal
 * handlers that receive every event together with its type. Awake creates both containers.
 * RaiseEvent calls the handlers for the event's type first and then every universal handler. After
 * OnDestroy sets eventTable to null, RaiseEvent logs an exception and returns without calling
 * anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameEventManager : SingletonObject<GameEventManager>
{
	/// <summary>
	/// Each value is a combined delegate; it becomes null once all handlers of that type are
	/// removed, but the key stays.
	/// </summary>
	protected Dictionary<GameEventTypeEnum, GameEvent> eventTable;
	protected List<GameEventWithType> universalEventHandlers;

    public delegate void GameEvent(SignalParams parameters);
	public delegate void GameEventWithType(GameEventTypeEnum type, SignalParams parameters);

	// Initialize the singleton instance.
	protected override void Awake ()
	{
		base.Awake ();
		eventTable = new Dictionary<GameEventTypeEnum, GameEvent>();
		universalEventHandlers = new List<GameEventWithType>();
	}
	
	// Clean up the event when this scene is destroyed.
	protected virtual void OnDestroy ()
	{
		foreach (var pair in eventTable)
		{
			GameEvent eventHandlers = pair.Value;
			if (eventHandlers != null)
			{
				System.Delegate[] delegatesList = eventHandlers.GetInvocationList();
				for (int i = 0; i < delegatesList.Length; i++)
				{
					eventHandlers -= (GameEvent)delegatesList[i];
				}
			}
		}
        
        eventTable = null;
    }

    // Add an event handler to a specific event.
    public void AddListener(GameEventTypeEnum type, GameEvent handler)
	{
		if (!eventTable.ContainsKey(type))
		{
			// A null placeholder lets += combine: adding to null just yields the handler.
			eventTable.Add (type, null);
		}
		// Adding the same handler twice makes it run twice per event.
		eventTable[type] += handler;
	}

	// Add an event handler that receives every event.
	public void AddUniversalListener (GameEventWithType handler)
	{
		universalEventHandlers.Add (handler);
	}

    // Remove an event handler from a specific event.
    public void RemoveListener(GameEventTypeEnum type, GameEvent handler)
	{
		if (eventTable.ContainsKey(type))
		{
			// Delegate removal drops the last matching occurrence; removing a handler that was
			// never added changes nothing.
			eventTable[type] -= handler;
		}
	}

	// Remove an event handler that receives every event.
	public void RemoveUniversalListener (GameEventWithType handler)
	{
		// List.Remove drops only the first matching entry.
		universalEventHandlers.Remove (handler);
	}

    public void RaiseEvent(GameEventTypeEnum type, SignalParams parameters)
    {
        if (eventTable == null)
        {
            Debug.LogException(new System.Exception("eventTable == null in RaiseEvent"));
            return;
        }

        if (eventTable.ContainsKey(type))
		{
			GameEvent eventHandlers = eventTable[type];
			if (eventHandlers != null)
			{
				// If a handler throws, the handlers after it and the universal handlers are not
				// reached for this event.
				eventHandlers(parameters);
			}
		}


        if (universalEventHandlers == null)
        {
            Debug.LogException(new System.Exception("universalEventHandlers == null in RaiseEvent"));
            return;
        }

        // Universal handlers run after the type-specific ones, in the order they were added.
        foreach (GameEventWithType eventHandlers in universalEventHandlers)
        {
            if (eventHandlers != null)
            {
                eventHandlers(type, parameters);
            }
        }
    }
}
