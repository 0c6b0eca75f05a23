using UnityEngine;
using System.Collections.Generic;

namespace IxneTro
{
	/// <summary>
	/// Plays a MeshAnimationAsset on this object's MeshFilter, one mesh per frame, a frame every
	/// asset Interval (divided by the speed). A negative speed plays backwards. The
	/// IMeshAnimatorDelegate components on this object hear Play, each new frame and Stop.
	/// </summary>
	public class MeshAnimator : MonoBehaviour {

		[SerializeField]
		MeshAnimationAsset m_Animation;
		/// <summary>
		/// Setting it (null too) goes back to frame 0 and shows that frame; a playing animator keeps
		/// playing the new asset.
		/// </summary>
		public MeshAnimationAsset Animation {
			get { return m_Animation; }
			set {
				m_Animation = value;
				m_Frame = 0;
				m_Elapsed = 0;
				m_Ended = false;
				m_LoopsDone = 0;
				ShowFrame ();
			}
		}

		/// <summary>
		/// How many times playback starts over after the end: -1 forever, 0 plays once, n repeats
		/// n more times.
		/// </summary>
		[SerializeField]
		int m_Loop;
		public int Loop {
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		int m_Frame;
		float m_Elapsed;
		float m_Speed = 1f;
		bool m_IsPlaying;
		bool m_Ended;
		int m_LoopsDone;
		MeshFilter m_Filter;

		public bool IsPlaying {
			get { return m_IsPlaying; }
		}

		public int Frame {
			get { return m_Frame; }
		}

		public int FrameCount {
			get {
				if (m_Animation == null)
					return 0;
				if (m_Animation.UseObjMeshes)
					return m_Animation.MeshMeshes == null ? 0 : m_Animation.MeshMeshes.Length;
				return m_Animation.Meshes == null ? 0 : m_Animation.Meshes.Length;
			}
		}

		public void Play () {
			Play (1f);
		}

		public void Play (int frame) {
			Stop (frame);
			Play (1f);
		}

		/// <summary>
		/// Starts from the current frame; after a play that ran to its end it starts over. Called
		/// while playing, it only changes the speed.
		/// </summary>
		public void Play (float speed) {
			m_Speed = speed;
			if (m_IsPlaying || FrameCount == 0)
				return;
			if (m_Ended)
				m_Frame = speed < 0 ? FrameCount - 1 : 0;
			m_Ended = false;
			m_LoopsDone = 0;
			m_Elapsed = 0;
			m_IsPlaying = true;
			ShowFrame ();
			foreach (IMeshAnimatorDelegate listener in Listeners ())
				listener.OnMeshAnimatorPlay (this);
		}

		/// <summary>
		/// Keeps the current frame showing.
		/// </summary>
		public void Stop () {
			if (!m_IsPlaying)
				return;
			m_IsPlaying = false;
			foreach (IMeshAnimatorDelegate listener in Listeners ())
				listener.OnMeshAnimatorStop (this);
		}

		/// <summary>
		/// Stops and shows the given frame; the next Play starts from it.
		/// </summary>
		public void Stop (int frame) {
			Stop ();
			m_Ended = false;
			SetFrame (frame);
		}

		/// <summary>
		/// Shows the given frame without changing whether the animator plays.
		/// </summary>
		public void Jump (int frame) {
			SetFrame (frame);
			foreach (IMeshAnimatorDelegate listener in Listeners ())
				listener.OnMeshAnimatorFrame (this);
		}

		public void SetSpeedMultiplier (float speed) {
			m_Speed = speed;
		}

		void Update () {
			if (!m_IsPlaying)
				return;
			float interval = m_Animation == null ? 0f : m_Animation.Interval;
			if (FrameCount == 0 || interval <= 0f)
				return;
			m_Elapsed += Time.deltaTime * Mathf.Abs (m_Speed);
			while (m_IsPlaying && m_Elapsed >= interval) {
				m_Elapsed -= interval;
				Step ();
			}
		}

		void Step () {
			int count = FrameCount;
			int next = m_Frame + (m_Speed < 0 ? -1 : 1);
			if (next < 0 || next >= count) {
				if (m_Loop >= 0 && m_LoopsDone >= m_Loop) {
					// The last frame stays on screen.
					m_IsPlaying = false;
					m_Ended = true;
					foreach (IMeshAnimatorDelegate listener in Listeners ())
						listener.OnMeshAnimatorStop (this);
					return;
				}
				m_LoopsDone++;
				next = next < 0 ? count - 1 : 0;
			}
			m_Frame = next;
			ShowFrame ();
			foreach (IMeshAnimatorDelegate listener in Listeners ())
				listener.OnMeshAnimatorFrame (this);
		}

		void SetFrame (int frame) {
			m_Frame = Mathf.Clamp (frame, 0, Mathf.Max (0, FrameCount - 1));
			m_Elapsed = 0;
			ShowFrame ();
		}

		void ShowFrame () {
			if (m_Filter == null)
				m_Filter = GetComponent<MeshFilter> ();
			if (m_Filter == null)
				return;
			Mesh mesh = null;
			if (m_Frame < FrameCount) {
				if (m_Animation.UseObjMeshes)
					mesh = m_Animation.MeshMeshes [m_Frame];
				else
					mesh = m_Animation.Meshes [m_Frame];
			}
			m_Filter.sharedMesh = mesh;
		}

		IMeshAnimatorDelegate[] Listeners () {
			MonoBehaviour[] behaviours = GetComponents<MonoBehaviour> ();
			List<IMeshAnimatorDelegate> listeners = new List<IMeshAnimatorDelegate> ();
			foreach (MonoBehaviour behaviour in behaviours) {
				IMeshAnimatorDelegate listener = behaviour as IMeshAnimatorDelegate;
				if (listener != null)
					listeners.Add (listener);
			}
			return listeners.ToArray ();
		}
	}
}
