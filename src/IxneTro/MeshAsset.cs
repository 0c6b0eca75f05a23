/*
 * One animation frame: a Mesh plus anchor, content size and opacity settings, with its bounds read
 * from the mesh and an anchor-relative crop rectangle.
 */
using UnityEngine;

namespace IxneTro
{
	public class MeshAsset : ScriptableObject
	{
		[SerializeField]
		Vector2 m_AnchorPoint;
		public Vector2 AnchorPoint
		{
			get { return m_AnchorPoint; }
			set { m_AnchorPoint = value; }
		}
		public Bounds Bounds
		{
			get { return Mesh != null ? Mesh.bounds : default(Bounds); }
		}

		[SerializeField]
		Vector2 m_ContentSize;
		public Vector2 ContentSize {
			get { return m_ContentSize; }
			set { m_ContentSize = value; }
		}
		public Bounds Crop
		{
			get {
				Bounds bounds = new Bounds();
				// Content rectangle shifted by the anchor fraction: ContentSize (100, 50) with
				// anchor (0.5, 0.5) gives min (-50, -25), max (50, 25).
				bounds.SetMinMax(new Vector3(ContentSize.x * (0 - AnchorPoint.x), ContentSize.y * (0 - AnchorPoint.y), 0),
					new Vector3(ContentSize.x * (1 - AnchorPoint.x), ContentSize.y * (1 - AnchorPoint.y), 0));
				return bounds;
			}
		}

		[SerializeField]
		bool m_IsOpaque;
		public bool IsOpaque {
			get { return m_IsOpaque; }
			set { m_IsOpaque = value; }
		}

		[SerializeField]
		Mesh m_Mesh;
		public Mesh Mesh {
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}
		public static implicit operator Mesh (MeshAsset asset)
		{
			// Yields null when the asset itself is missing or destroyed, or has no mesh.
			return asset && asset.Mesh != null ? asset.Mesh : null;
		}
	}
}
