// Stand-in for the Android Java bridge of the device (UnityEngine.AndroidJavaObject/AndroidJavaClass): a device stand-in that records each call in EngineHost.Calls and returns an empty value.
using System;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// A Java object (or, through AndroidJavaClass, a class). Each call is recorded as one line,
	/// e.g. "Android: com.example.Plugin.open(\"a\", 2)"; nothing runs on a device.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>What this object stands for: its class name, or the static field it came from.</summary>
		protected string m_Name;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_Name = className;
			Record("new " + className + Arguments(args));
		}

		protected AndroidJavaObject() { }

		static AndroidJavaObject Named(string name)
		{
			AndroidJavaObject obj = new AndroidJavaObject();
			obj.m_Name = name;
			return obj;
		}

		/// <summary>Empty value: "" for a string, default otherwise.</summary>
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Record(m_Name + "." + methodName + Arguments(args));
			return Empty<ReturnType>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Record(m_Name + "." + methodName + Arguments(args));
		}

		/// <summary>An AndroidJavaObject standing for the field when one is asked for, else an empty value.</summary>
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			string field = m_Name + "." + fieldName;
			Record("get " + field);
			if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)Named(field);
			return Empty<FieldType>();
		}

		public void Dispose() { }

		public override string ToString() { return m_Name; }

		static T Empty<T>()
		{
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}

		static void Record(string call) { EngineHost.Record("Android: " + call); }

		static string Arguments(object[] args)
		{
			StringBuilder sb = new StringBuilder("(");
			for (int i = 0; args != null && i < args.Length; i++)
			{
				if (i > 0) sb.Append(", ");
				if (args[i] is string) sb.Append('"').Append(args[i]).Append('"');
				else sb.Append(args[i] == null ? "null" : args[i].ToString());
			}
			return sb.Append(')').ToString();
		}
	}

	/// <summary>A Java class, for static calls and fields; making one records nothing.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { m_Name = className; }
	}
}
