// Stand-in for the Unity 4 engine (UnityEngine): AudioClip and AudioSource as state only (no sound is played).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;

		/// <summary>Stand-in constructor for the host (Unity makes clips from imported assets).</summary>
		public AudioClip(string name, float length) { this.name = name; m_Length = length; }

		public float length { get { return m_Length; } }
	}

	/// <summary>Plays by game time: isPlaying from Play() until the clip's length has passed, unless it loops.</summary>
	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_Volume = 1f;
		float m_Pitch = 1f;
		bool m_Loop;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] float m_StartTime;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		public bool isPlaying
		{
			get { return m_Playing && m_Clip != null && (m_Loop || Time.time - m_StartTime < m_Clip.length); }
		}

		/// <summary>Starts the clip from its beginning; nothing without a clip.</summary>
		public void Play()
		{
			m_Playing = m_Clip != null;
			m_StartTime = Time.time;
		}

		public void Stop() { m_Playing = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}
}
