/*
 * Keeps one static map from an event type to its listeners and dispatches submitted events to
 * them. register files a listener under its type parameter, and submitEvent looks up the event's
 * exact runtime type and calls Event.notify on each listener, which invokes the matching on-method
 * by reflection. A listener registered for a base event type is therefore not reached by subclass
 * events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventController {
	private static Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();

	public static void register<TEventType>(Listener listener) where TEventType : Event {
		if(!listeners.ContainsKey(typeof(TEventType))) {
			listeners[typeof(TEventType)] = new List<Listener>();
		}
		// No duplicate check is made, so a listener registered twice is notified twice, and
		// unregister removes only one of the entries.
		listeners[typeof(TEventType)].Add(listener);
	}

	private static bool isCorrectListener<TEventType>(Listener listener) where TEventType : Event  {
		return listener.GetType().GetInterface(typeof(TEventType).Name+"Listener") != null;
	}

	public static void unregister<TEventType>(Listener listener) where TEventType : Event {
		if(!listeners.ContainsKey(typeof(TEventType))) return;
		listeners[typeof(TEventType)].Remove(listener);
	}

	public static void unregisterAll(Listener listener) {
		foreach(Type type in listeners.Keys) {
			listeners[type].RemoveAll((Listener l) => l == listener);
		}
	}

	public static void unregisterEverything() {
		listeners = new Dictionary<Type, List<Listener>>();	
	}

	public static void submitEvent(Event ev) {
		if(!listeners.ContainsKey(ev.GetType())) return;
		
		List<Listener> l = listeners[ev.GetType()];
		// Looping over a copy lets a listener register or unregister during dispatch without
		// invalidating the loop.
		foreach(Listener li in l.ToArray()) {
			ev.notify(li);
		}
	}

	public static void printStatistics() {
		List<string> result = new List<string>();
		foreach(Type ev in listeners.Keys) {
			result.Add(listeners[ev].Count + " listeners for " + ev);
		}
		
		result.Sort();
		foreach(string line in result) {
			Debug.Log(line);
		}
	}
}
