// Stand-in for the Unity 4 engine (UnityEngine): Component, Behaviour, MonoBehaviour (coroutines) and the message dispatch by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }

		// Unity 4 shortcut properties.
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		/// <summary>On a script: OnEnable/OnDisable while its object is active; its coroutines keep running.</summary>
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb) EngineHost.Sync(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// awoken: Awake sent; live: OnEnable sent and OnDisable not since; started: Start sent; deferred: waits for placing to end.
		internal bool awoken, live, started, deferred;

		public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartNamed(methodName, null, false); }
		public Coroutine StartCoroutine(string methodName, object value) { return StartNamed(methodName, value, true); }

		Coroutine StartNamed(string methodName, object value, bool withArg)
		{
			Msg m = Messages.Find(GetType(), methodName, withArg);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.Method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (value is int i && m.ParamType == typeof(float)) value = (float)i;
			IEnumerator routine = (IEnumerator)m.Method.Invoke(this, m.ParamType == null ? null : new object[] { value });
			return Scheduler.Start(this, routine, methodName);
		}

		/// <summary>Stops the coroutines of this script that were started by that name.</summary>
		public void StopCoroutine(string methodName) { Scheduler.Stop(this, methodName); }
		public void StopAllCoroutines() { Scheduler.Stop(this, null); }
	}

	internal sealed class Msg
	{
		public MethodInfo Method;
		public Type ParamType; // null when the method takes no parameter
	}

	/// <summary>Unity messages: found by name, public or private, in the class or a base class (most derived wins); cached per type.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, bool), Msg> cache = new Dictionary<(Type, string, bool), Msg>();

		internal static Msg Find(Type type, string name, bool withArg)
		{
			Msg found;
			if (cache.TryGetValue((type, name, withArg), out found)) return found;
			for (Type t = type; found == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				MethodInfo best = null;
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name) continue;
					int n = mi.GetParameters().Length;
					if (n <= 1 && (best == null || n == (withArg ? 1 : 0))) best = mi;
				}
				if (best != null)
				{
					ParameterInfo[] ps = best.GetParameters();
					found = new Msg { Method = best, ParamType = ps.Length == 1 ? ps[0].ParameterType : null };
				}
			}
			cache[(type, name, withArg)] = found;
			return found;
		}

		/// <summary>Calls the message if the target has it; an exception is logged and the caller goes on. Returns the method's result.</summary>
		internal static object Send(Object target, string name, object arg = null, bool withArg = false)
		{
			Msg m = Find(target.GetType(), name, withArg);
			if (m == null) return null;
			try { return m.Method.Invoke(target, m.ParamType == null ? null : new object[] { arg }); }
			catch (Exception e) { Debug.LogError((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString()); }
			return null;
		}
	}
}
