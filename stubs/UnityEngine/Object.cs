// Stand-in for the Unity 4 engine (UnityEngine): Object (destroyed-as-null, Destroy, Instantiate, Find), ScriptableObject, field attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objectName = "";
		internal bool destroyed, destroyQueued;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y) { bool xn = IsNull(x), yn = IsNull(y); return xn || yn ? xn && yn : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		/// <summary>Queued; carried out at the end of the frame (EngineHost.Step).</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj) && !obj.destroyQueued) { obj.destroyQueued = true; EngineHost.destroyQueue.Add(obj); }
		}
		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.keep = true;
		}

		public static Object FindObjectOfType(Type type) { List<Object> l = InScene(type, true); return l.Count > 0 ? l[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = InScene(type, false); // an array of the asked type, as Unity gives
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
			return (Object[])array;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return InScene(typeof(T), false).ConvertAll(o => (T)o).ToArray(); }

		// Active scene objects and their components (assets and inactive objects are not seen), in creation order.
		static List<Object> InScene(Type type, bool one)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
				if (one && found.Count > 0) break;
			}
			return found;
		}

		public static Object Instantiate(Object original) { return Clone(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		// Copies the whole tree of a GameObject (or of a Component's GameObject); references inside it point at the copies.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject or a Component can be copied here, since anything else fails this
			// cast; Unity's Instantiate also clones other objects such as materials and
			// ScriptableObjects.
			GameObject from = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			EngineHost.BeginDefer();
			try
			{
				GameObject copy = CopyTree(from, null, map);
				copy.name = from.name + "(Clone)";
				copy.transform.position = place ? position : from.transform.position;
				copy.transform.rotation = place ? rotation : from.transform.rotation;
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
			}
			finally { EngineHost.EndDefer(); }
			return map[original];
		}

		static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(from.name);
			go.tag = from.tag;
			go.layer = from.layer;
			go.isActive = from.isActive;
			map[from] = go;
			map[from.transform] = go.transform;
			Transform t = go.transform, ft = from.transform;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			t.localPosition = ft.localPosition;
			t.localRotation = ft.localRotation;
			t.localScale = ft.localScale;
			foreach (Component c in from.components)
			{
				if (c is Transform) continue;
				Component n = go.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).isEnabled = b.isEnabled;
				map[c] = n;
			}
			foreach (Transform child in ft.children) CopyTree(child.gameObject, t, map);
			return go;
		}

		// Unity's serialization rules: public or [SerializeField], not static/[NonSerialized]; engine components copy all their fields.
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in Fields(t))
					f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(t, out fields)) return fields;
			bool engine = t.Assembly == typeof(Object).Assembly;
			fields = Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
				f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Storable(f.FieldType, true))));
			fieldCache[t] = fields;
			return fields;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool UserClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.Assembly.GetName().Name.StartsWith("System");
		}

		static bool Storable(Type t, bool container)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (container && t.IsArray && t.GetArrayRank() == 1) return Storable(t.GetElementType(), false);
			if (container && IsList(t)) return Storable(t.GetGenericArguments()[0], false);
			return UserClass(t) && !t.IsArray;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Array a)
			{
				Array b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return b;
			}
			Type t = v.GetType();
			if (IsList(t))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(CopyValue(e, map, depth));
				return l;
			}
			if (UserClass(t) && depth < 7)
			{
				// As Unity, a class without a parameterless constructor is made without running one.
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, t, map, depth + 1);
				return n;
			}
			return v;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
