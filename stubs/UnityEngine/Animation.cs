// Stand-in for the Unity 4 engine (UnityEngine): the legacy Animation, AnimationClip and ParticleSystem as state only (nothing moves or is drawn).
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		float m_Length;

		/// <summary>Settable so the host can give a clip its length.</summary>
		public float length { get { return m_Length; } set { m_Length = value; } }
	}

	/// <summary>Legacy animation: Play() plays the default clip, isPlaying for clip.length of game time.</summary>
	public sealed class Animation : Behaviour
	{
		AnimationClip m_Clip;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] float m_StartTime;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		public bool isPlaying { get { return m_Playing && Time.time - m_StartTime < m_Clip.length; } }

		/// <summary>False when there is no clip to play.</summary>
		public bool Play()
		{
			if (m_Clip == null) return false;
			m_Playing = true;
			m_StartTime = Time.time;
			return true;
		}
	}

	/// <summary>Plays until stopped when it loops (as by default), else for its duration of game time. Play and Stop also act on child systems, as Unity's do by default.</summary>
	public sealed class ParticleSystem : Component
	{
		bool m_Loop = true;
		float m_Duration = 5f;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] float m_StartTime;

		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float duration { get { return m_Duration; } set { m_Duration = value; } }

		public bool isPlaying { get { return m_Playing && (m_Loop || Time.time - m_StartTime < m_Duration); } }

		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				ps.m_Playing = true;
				ps.m_StartTime = Time.time;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) ps.m_Playing = false;
		}

		/// <summary>Removes the particles: none are simulated here, so nothing changes.</summary>
		public void Clear() { }
	}
}
