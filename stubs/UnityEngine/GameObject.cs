// Stand-in for the Unity 4 engine (UnityEngine): GameObject (active state, components, Find by name/tag, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's GameObject: each instance adds itself to EngineHost.objects and starts with
	/// a Transform, changes of active state go through EngineHost.Refresh for their messages, added
	/// scripts go through EngineHost.Register, and the Find methods search only live, active
	/// objects in creation order.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isActive = true, asset, keep;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			EngineHost.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return isActive; } }
		public bool activeInHierarchy { get { return isActive && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (isActive == value) return;
			isActive = value;
			EngineHost.Refresh(this);
		}

		// Unity 4 shortcut properties.
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) EngineHost.Register(mb);
			return c;
		}

		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
		public Component AddComponent(string className)
		{
			Type found;
			if (!typesByName.TryGetValue(className, out found))
			{
				foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
					found = Array.Find(types, t => t != null && t.Name == className && typeof(Component).IsAssignableFrom(t));
					if (found != null) break;
				}
				typesByName[className] = found;
			}
			if (found == null) { Debug.LogError("AddComponent: no component class named '" + className + "'"); return null; }
			return AddComponent(found);
		}

		public Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component { return components.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray(); }
		public Component GetComponentInChildren(Type type) { List<Component> l = new List<Component>(); Collect(type, false, l, true); return l.Count > 0 ? l[0] : null; }
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<Component> l = new List<Component>();
			Collect(typeof(T), includeInactive, l, false);
			return l.ConvertAll(c => (T)c).ToArray();
		}

		// Depth first over this object and its children; inactive objects (and their children) are skipped unless asked for.
		void Collect(Type type, bool includeInactive, List<Component> into, bool one)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) { into.Add(c); if (one) return; }
			foreach (Transform child in tr.children)
			{
				child.gameObject.Collect(type, includeInactive, into, one);
				if (one && into.Count > 0) return;
			}
		}

		/// <summary>Calls the method on every script of this (active) object; a missing receiver is not reported.</summary>
		public void SendMessage(string methodName, object value)
		{
			if (destroyed || !activeInHierarchy) return;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Messages.Send(c, methodName, value, true);
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null; // the engine reads a null name as an empty one: nothing found
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in EngineHost.objects)
				{
					if (go.destroyed || go.tr.parentT != null || go.name != first) continue;
					Transform t = slash < 0 ? go.tr : go.tr.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return EngineHost.objects.Find(go => !go.destroyed && go.name == name && go.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// Here and in FindGameObjectsWithTag any tag string is accepted and an unknown one just
		/// finds nothing, unlike Unity, which throws for a tag that is not defined in its tag
		/// manager.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return EngineHost.objects.Find(go => !go.destroyed && go.tag == tag && go.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.objects.FindAll(go => !go.destroyed && go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
