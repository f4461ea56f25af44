// Stand-in for UnityEngine audio (Unity engine): AudioSource, AudioClip and AudioListener as state only (no sound); playback time follows scaled time.
using UnityEngine.Audio;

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

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	// Playing from Play (after any delay) until the clip's length has passed at the current pitch, or for ever
	// when looping; one-shots count too. With playOnAwake and a clip it starts when it is first looked at.
	public class AudioSource : Behaviour
	{
		float start = -1f, end = -1f, oneShotEnd = -1f, pausedAt = -1f;
		bool started;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool isPlaying
		{
			get
			{
				Autoplay();
				if (pausedAt >= 0f) return false;
				float now = Time.time;
				return (start >= 0f && now >= start && (loop || now < end)) || now < oneShotEnd;
			}
		}

		// Seconds into the clip.
		public float time
		{
			get
			{
				Autoplay();
				float now = pausedAt >= 0f ? pausedAt : Time.time;
				if (start < 0f || now < start || clip == null || clip.length <= 0f) return 0f;
				float t = (now - start) * Mathf.Abs(pitch);
				return loop ? t % clip.length : Mathf.Min(t, clip.length);
			}
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			started = true; pausedAt = -1f;
			if (clip == null) { start = end = -1f; return; }
			start = Time.time + delay; end = start + Length();
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			started = true;
			if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length / Speed());
		}
		public void Stop() { started = true; start = end = oneShotEnd = pausedAt = -1f; }
		public void Pause() { if (isPlaying) pausedAt = Time.time; }
		public void UnPause()
		{
			if (pausedAt < 0f) return;
			float d = Time.time - pausedAt;
			start += d; end += d; if (oneShotEnd >= 0f) oneShotEnd += d;
			pausedAt = -1f;
		}

		float Speed() { float p = Mathf.Abs(pitch); return p > 0f ? p : float.Epsilon; }
		float Length() { return clip != null ? clip.length / Speed() : 0f; }
		void Autoplay() { if (!started && playOnAwake && clip != null) Play(); started = true; }
	}
}
