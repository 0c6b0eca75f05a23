using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Messages by name. Every listener of one message takes the same arguments (the Callback types in
/// delegates.cs); Broadcast calls them at once, in the order they were added.
/// </summary>
public static class Messenger {
	private static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	public static void AddListener(string eventType, Callback handler) {
		AddDelegate(eventType, handler);
	}

	public static void AddListener<T>(string eventType, Callback<T> handler) {
		AddDelegate(eventType, handler);
	}

	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) {
		AddDelegate(eventType, handler);
	}

	public static void RemoveListener(string eventType, Callback handler) {
		RemoveDelegate(eventType, handler);
	}

	public static void RemoveListener<T>(string eventType, Callback<T> handler) {
		RemoveDelegate(eventType, handler);
	}

	public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) {
		RemoveDelegate(eventType, handler);
	}

	public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) {
		RemoveDelegate(eventType, handler);
	}

	public static void Broadcast(string eventType) {
		Delegate[] listeners = GetListeners(eventType, typeof(Callback));
		if(listeners == null) {
			return;
		}
		foreach(Delegate listener in listeners) {
			if(IsAlive(listener)) {
				((Callback)listener)();
			}
		}
	}

	public static void Broadcast<T>(string eventType, T arg1) {
		Delegate[] listeners = GetListeners(eventType, typeof(Callback<T>), arg1);
		if(listeners == null) {
			return;
		}
		foreach(Delegate listener in listeners) {
			if(IsAlive(listener)) {
				((Callback<T>)listener)(arg1);
			}
		}
	}

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2) {
		Delegate[] listeners = GetListeners(eventType, typeof(Callback<T, U>), arg1, arg2);
		if(listeners == null) {
			return;
		}
		foreach(Delegate listener in listeners) {
			if(IsAlive(listener)) {
				((Callback<T, U>)listener)(arg1, arg2);
			}
		}
	}

	/// <summary>
	/// Logs each message with its argument types and its listeners, in call order.
	/// </summary>
	public static void PrintEventTable() {
		Debug.Log("=== Messenger event table: " + eventTable.Count + " messages ===");
		foreach(KeyValuePair<string, Delegate> pair in eventTable) {
			string line = "\"" + pair.Key + "\" (" + Signature(pair.Value.GetType()) + "):";
			foreach(Delegate listener in pair.Value.GetInvocationList()) {
				line += " " + ListenerName(listener);
			}
			Debug.Log(line);
		}
	}

	/// <summary>
	/// A handler whose arguments differ from the message's current listeners is refused and logged.
	/// </summary>
	private static void AddDelegate(string eventType, Delegate handler) {
		Delegate listeners;
		eventTable.TryGetValue(eventType, out listeners);
		if(listeners != null && listeners.GetType() != handler.GetType()) {
			Debug.LogError("Messenger: listener " + ListenerName(handler) + " for \"" + eventType + "\" takes (" + Signature(handler.GetType()) + "), but the message's listeners take (" + Signature(listeners.GetType()) + ")");
			return;
		}
		eventTable[eventType] = Delegate.Combine(listeners, handler);
	}

	/// <summary>
	/// Removes one registration equal to handler (same target and method); removing one that is not
	/// registered does nothing. A message left without listeners is forgotten.
	/// </summary>
	private static void RemoveDelegate(string eventType, Delegate handler) {
		Delegate listeners;
		if(!eventTable.TryGetValue(eventType, out listeners)) {
			return;
		}
		if(listeners.GetType() != handler.GetType()) {
			Debug.LogError("Messenger: cannot remove " + ListenerName(handler) + " from \"" + eventType + "\": it takes (" + Signature(handler.GetType()) + "), the message's listeners take (" + Signature(listeners.GetType()) + ")");
			return;
		}
		listeners = Delegate.Remove(listeners, handler);
		if(listeners == null) {
			eventTable.Remove(eventType);
		} else {
			eventTable[eventType] = listeners;
		}
	}

	/// <summary>
	/// Logs the broadcast. A copy of the listeners, so listeners may add or remove listeners while the
	/// broadcast runs. Null when nobody listens, or (logged) when the broadcast's arguments differ from theirs.
	/// </summary>
	private static Delegate[] GetListeners(string eventType, Type broadcastType, params object[] args) {
		Debug.Log("Message \"" + eventType + "\"" + (args.Length > 0 ? " (" + string.Join(", ", args) + ")" : ""));
		Delegate listeners;
		if(!eventTable.TryGetValue(eventType, out listeners)) {
			return null;
		}
		if(listeners.GetType() != broadcastType) {
			Debug.LogError("Messenger: broadcast of \"" + eventType + "\" with (" + Signature(broadcastType) + "), but its listeners take (" + Signature(listeners.GetType()) + ")");
			return null;
		}
		return listeners.GetInvocationList();
	}

	/// <summary>
	/// A listener on a destroyed object is skipped.
	/// </summary>
	private static bool IsAlive(Delegate listener) {
		UnityEngine.Object target = listener.Target as UnityEngine.Object;
		return (object)target == null || target != null;
	}

	private static string Signature(Type delegateType) {
		if(!delegateType.IsGenericType) {
			return "no arguments";
		}
		string text = "";
		foreach(Type argument in delegateType.GetGenericArguments()) {
			text += (text.Length > 0 ? ", " : "") + argument.Name;
		}
		return text;
	}

	private static string ListenerName(Delegate listener) {
		object target = listener.Target;
		string name = (target != null ? target.GetType().Name : listener.Method.DeclaringType.Name) + "." + listener.Method.Name;
		Component component = target as Component;
		if(component != null) {
			name += " on " + component.name;
		}
		return name;
	}
}
