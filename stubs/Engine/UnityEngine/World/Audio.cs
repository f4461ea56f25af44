// Stand-in for UnityEngine audio (Unity engine): AudioSource and AudioClip as state only (no sound); playback time follows scaled time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		// A blank clip; length = lengthSamples / frequency seconds.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
		}
	}

	// Playing from Play (after any delay) until the clip's length has passed at the current pitch, or for ever
	// when looping; one-shots count too. With playOnAwake and a clip it starts when it is first looked at.
	public class AudioSource : Behaviour
	{
		float start = -1f, end = -1f, oneShotEnd = -1f;
		bool started;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying
		{
			get
			{
				Autoplay();
				float now = Time.time;
				return (start >= 0f && now >= start && (loop || now < end)) || now < oneShotEnd;
			}
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			started = true;
			if (clip == null) { start = end = -1f; return; }
			start = Time.time + delay; end = start + Length();
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			started = true;
			if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length / Speed());
		}
		public void Stop() { started = true; start = end = oneShotEnd = -1f; }

		float Speed() { float p = Mathf.Abs(pitch); return p > 0f ? p : float.Epsilon; }
		float Length() { return clip != null ? clip.length / Speed() : 0f; }
		void Autoplay() { if (!started && playOnAwake && clip != null) Play(); started = true; }
	}
}
