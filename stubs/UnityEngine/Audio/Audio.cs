// Stand-in for Unity: AudioSource, AudioClip and AudioListener (state only; no sound is made).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float spatialBlend { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }
		/// <summary>
		/// Setting time is ignored, where Unity would seek in the clip; reading it gives the game
		/// time since Play.
		/// </summary>
		public float time { get { return playing ? Time.time - startedAt : 0f; } set { } }

		// A clip of known length stops by itself unless it loops.
		public bool isPlaying
		{
			get
			{
				if (playing && !loop && clip != null && clip.length > 0f && Time.time - startedAt >= clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch))) playing = false;
				return playing;
			}
		}

		public void Play() { playing = true; startedAt = Time.time; }
		/// <summary>
		/// The delay is ignored, whereas Unity starts the clip that many samples later.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = true; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
