/*
 * Serialized animation data whose frames are held either as MeshAsset entries or as plain Mesh
 * objects, with UseObjMeshes choosing which array Interval counts, plus stored bounds, crop and
 * per-frame polygon collider points. Bounds and Crop have no setters and change only through
 * RecalculateBounds and RecalculateCrop, which must be called after the frame arrays change.
 * Collider slots must be allocated with SetPolyColliderPointsSize before points are set or read.
 */
using UnityEngine;

namespace IxneTro
{
	public class MeshAnimationAsset : ScriptableObject
	{
		[SerializeField]
		Vector2 m_AnchorPoint;
		public Vector2 AnchorPoint
		{
			get { return m_AnchorPoint; }
			set { m_AnchorPoint = value; }
		}

		[SerializeField]
		MeshAudioAsset m_Audio;
		public MeshAudioAsset Audio
		{
			get { return m_Audio; }
			set { m_Audio = value; }
		}

		[SerializeField]
		Bounds m_Bounds;
		public Bounds Bounds
		{
			get { return m_Bounds; }
		}

		[SerializeField]
		Vector2 m_ContentSize;
		public Vector2 ContentSize
		{
			get { return m_ContentSize; }
			set { m_ContentSize = value; }
		}

		[SerializeField]
		Bounds m_Crop;
		public Bounds Crop
		{
			get { return m_Crop; }
		}

		[SerializeField]
		float m_Duration;
		public float Duration
		{
			get { return m_Duration; }
			set { m_Duration = value; }
		}
		public float Interval
		{
			// Per-frame time is Duration split over the selected array, e.g. Duration 2 with 8
			// frames gives 0.25; a null array gives 0.
			get { return UseObjMeshes ? (MeshMeshes == null ? 0f : Duration / MeshMeshes.Length) : (Meshes == null ? 0f : Duration / Meshes.Length); }
		}

		[SerializeField]
		MeshAsset[] m_Meshes;
		public MeshAsset[] Meshes
		{
			get { return m_Meshes; }
			set { m_Meshes = value; }
		}

		[SerializeField]
		Mesh[] m_MeshMeshes;
		public Mesh[] MeshMeshes
		{
			get { return m_MeshMeshes; }
			set { m_MeshMeshes = value; }
		}

		[SerializeField]
		bool m_UseObjMeshes;

		public bool UseObjMeshes
		{
			get { return m_UseObjMeshes; }
			set { m_UseObjMeshes = value; }
		}

		[SerializeField]
		iv2Array[] m_PolyColliderPointInts;

		public string Path { get; set; }

		public void RecalculateBounds()
		{
			// Starts as a zero-size box at the origin, so the result always contains the origin;
			// MeshMeshes are used only when Meshes is null, regardless of UseObjMeshes.
			Bounds bounds = new Bounds();
			if(Meshes != null) {
				for(int i = 0; i < Meshes.Length; i++)
					if(Meshes[i] != null)
						bounds.Encapsulate(Meshes[i].Bounds);
			}
			else
			if(MeshMeshes != null) {
				for(int i = 0; i < MeshMeshes.Length; i++)
					if(MeshMeshes[i] != null)
						bounds.Encapsulate(MeshMeshes[i].bounds);
			}
			m_Bounds = bounds;
		}

		public void RecalculateCrop()
		{
			Bounds crop = new Bounds();
			if(Meshes != null)
				for(int i = 0; i < Meshes.Length; i++)
					if(Meshes[i] != null)
						crop.Encapsulate(Meshes[i].Crop);
			m_Crop = crop;
		}

		public Vector2[] GetPolyColliderPoints (int index)
		{
			// Returns null for an index at or past the slot count.
			if(m_PolyColliderPointInts.Length <= index)
				return null;
			Vector2[] points = new Vector2[m_PolyColliderPointInts[index].array.Length];
			for(int i = 0; i < points.Length; i++)
				points[i] = m_PolyColliderPointInts[index].array[i];
			return points;
		}

		public void SetPolyColliderPoints (int index, Vector2[] newPoints, int skip)
		{
			// Keeps every skip-th point: 10 points with skip 3 give 3 entries, taken from indices
			// 0, 3 and 6.
			Exts.intVector2[] array = new Exts.intVector2[newPoints.Length / skip];
			int ctr = 0;
			for(int i = 0; i < array.Length; i++) {
				array[i] = (Exts.intVector2)newPoints[ctr];
				ctr += skip;
			}
			m_PolyColliderPointInts[index].array = array;
		}

		public void ClearPolyColliderPoints ()
		{
			m_PolyColliderPointInts = null;
		}

		public void SetPolyColliderPointsSize (int size)
		{
			m_PolyColliderPointInts = new iv2Array[size];
			for(int i = 0; i < size; i++)
				m_PolyColliderPointInts[i] = new iv2Array();
		}
	}
}
