// Stand-in for the Unity 4 engine (UnityEngine): the orthographic Camera and GeometryUtility's frustum test.
namespace UnityEngine
{
	/// <summary>
	/// Orthographic only: the view is a box around the camera, orthographicSize half its height,
	/// aspect times that half its width, from nearClipPlane to farClipPlane along the camera's forward.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		float m_OrthographicSize = 5f;
		float m_Aspect = -1f;
		Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		RenderTexture m_TargetTexture;
		float m_Near = 0.3f;
		float m_Far = 1000f;

		/// <summary>The first enabled camera on an active object tagged "MainCamera", else null.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

		/// <summary>Width over height of the pixels it renders to, until set.</summary>
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (float)PixelWidth / PixelHeight; }
			set { m_Aspect = value; }
		}

		int PixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
		int PixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

		Quaternion Rotation { get { return Quaternion.NormalizeSafe(transform.rotation); } }

		/// <summary>Viewport (0..1 across the view, z = distance along forward) to world.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x * 2f - 1f) * m_OrthographicSize * aspect, (position.y * 2f - 1f) * m_OrthographicSize, position.z);
			return transform.position + Rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(Rotation) * (position - transform.position);
			return new Vector3(local.x / (2f * m_OrthographicSize * aspect) + 0.5f, local.y / (2f * m_OrthographicSize) + 0.5f, local.z);
		}

		/// <summary>Screen pixels (origin bottom left, z = distance along forward) to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
		}

		/// <summary>The six planes of the view box, normals inward: left, right, bottom, top, near, far.</summary>
		internal Plane[] FrustumPlanes()
		{
			Quaternion rot = Rotation;
			Vector3 pos = transform.position, right = rot * Vector3.right, up = rot * Vector3.up, forward = rot * Vector3.forward;
			float halfW = m_OrthographicSize * aspect, halfH = m_OrthographicSize;
			return new Plane[] {
				new Plane(right, pos - right * halfW),
				new Plane(-right, pos + right * halfW),
				new Plane(up, pos - up * halfH),
				new Plane(-up, pos + up * halfH),
				new Plane(forward, pos + forward * m_Near),
				new Plane(-forward, pos + forward * m_Far)
			};
		}
	}

	public sealed class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera) { return camera.FrustumPlanes(); }

		/// <summary>True when the box is inside or crosses every plane (its farthest corner along each normal is not behind it).</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal;
				float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
				if (p.GetDistanceToPoint(c) + reach < 0f) return false;
			}
			return true;
		}
	}
}
