// Stand-in for the Unity 4 engine (UnityEngine): renderers, materials, shaders, meshes, textures and GUITexture, as state only (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_SharedMaterial;
		[System.NonSerialized] bool m_OwnsMaterial;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; m_OwnsMaterial = false; }
		}

		/// <summary>This renderer's own material: on first use a copy of the shared one ("name (Instance)") replaces it.</summary>
		public Material material
		{
			get
			{
				if (!m_OwnsMaterial && m_SharedMaterial != null)
				{
					Material copy = new Material(m_SharedMaterial);
					copy.name = m_SharedMaterial.name + " (Instance)";
					m_SharedMaterial = copy;
					m_OwnsMaterial = true;
				}
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; m_OwnsMaterial = true; }
		}

		/// <summary>World box of the object's MeshFilter mesh; a zero box at the position without a mesh.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				return WorldBox.Of(transform, filter.sharedMesh.bounds);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];

		/// <summary>
		/// The line always holds two points, which is Unity's default count; nothing here changes
		/// the count. The points are only stored, because nothing is drawn.
		/// </summary>
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	/// <summary>Local boxes to world axis-aligned boxes through a transform and its parents.</summary>
	internal static class WorldBox
	{
		internal static Vector3 Point(Transform t, Vector3 p)
		{
			for (; t != null; t = t.parent)
				p = t.localPosition + Quaternion.NormalizeSafe(t.localRotation) * Vector3.Scale(t.localScale, p);
			return p;
		}

		internal static Bounds Of(Transform t, Bounds local)
		{
			Vector3 lo = local.min, hi = local.max;
			Bounds world = new Bounds(Point(t, lo), Vector3.zero);
			for (int i = 1; i < 8; i++)
				world.Encapsulate(Point(t, new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
			return world;
		}
	}

	public class Material : Object
	{
		Shader m_Shader;
		Color m_Color = Color.white;
		internal Dictionary<int, float> m_Floats = new Dictionary<int, float>();

		public Material(Shader shader) { m_Shader = shader; }

		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			m_Color = source.m_Color;
			m_Floats = new Dictionary<int, float>(source.m_Floats);
			name = source.name;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }

		public void SetFloat(string propertyName, float value) { m_Floats[Shader.PropertyToID(propertyName)] = value; }
		public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }
		public float GetFloat(string propertyName) { return GetFloat(Shader.PropertyToID(propertyName)); }

		/// <summary>0 for a property never set.</summary>
		public float GetFloat(int nameID)
		{
			float value;
			return m_Floats.TryGetValue(nameID, out value) ? value : 0f;
		}
	}

	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
		static Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static Dictionary<int, Color> s_GlobalColors = new Dictionary<int, Color>();
		static Dictionary<string, Texture> s_GlobalTextures = new Dictionary<string, Texture>();

		Shader(string name) { this.name = name; }

		/// <summary>One shader per name, made on first use.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			// Any name gives a shader here, including one that does not exist, because a new one
			// is made on first use; Unity returns null for a shader it cannot find.
			if (!s_Found.TryGetValue(name, out shader)) { shader = new Shader(name); s_Found[name] = shader; }
			return shader;
		}

		/// <summary>A stable id per property name.</summary>
		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id)) { id = s_Ids.Count + 1; s_Ids[name] = id; }
			return id;
		}

		public static void SetGlobalColor(int nameID, Color color) { s_GlobalColors[nameID] = color; }
		public static void SetGlobalTexture(string propertyName, Texture tex) { s_GlobalTextures[propertyName] = tex; }

		/// <summary>For the host's Reset: forgets the global colours and textures.</summary>
		internal static void ClearGlobals() { s_GlobalColors.Clear(); s_GlobalTextures.Clear(); }
	}

	public sealed class Mesh : Object
	{
		Bounds m_Bounds;

		public Mesh() { }

		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;
		FilterMode m_FilterMode = FilterMode.Bilinear;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

		/// <summary>Takes the size from a PNG header; other data leaves the 8x8 "?" texture Unity makes and returns false.</summary>
		public bool LoadImage(byte[] data)
		{
			byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10 };
			bool isPng = data != null && data.Length >= 24;
			for (int i = 0; isPng && i < png.Length; i++) isPng = data[i] == png[i];
			if (!isPng) { m_Width = 8; m_Height = 8; return false; }
			m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public sealed class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is ignored here, so the depth-buffer setting is not kept; Unity
		/// stores it on the RenderTexture.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
	}

	public class GUIElement : Behaviour
	{
	}

	public sealed class GUITexture : GUIElement
	{
		Texture m_Texture;
		Rect m_PixelInset;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Rect pixelInset { get { return m_PixelInset; } set { m_PixelInset = value; } }
	}

	public struct LayerMask
	{
		static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		/// <summary>Unity's built-in layers; -1 for any other name.</summary>
		public static int NameToLayer(string layerName)
		{
			return layerName == null ? -1 : System.Array.IndexOf(s_Builtin, layerName);
		}
	}
}
