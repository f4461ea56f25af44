// Stand-in for UnityEngine.Audio (Unity engine): AudioMixer and AudioMixerGroup; exposed parameters are stored and read back.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }

		// Groups whose name contains subPath (the host adds them with new AudioMixerGroup(mixer, name)).
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			return groups.FindAll(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();
		}
		internal void Add(AudioMixerGroup g) { groups.Add(g); }
	}

	public class AudioMixerGroup : Object
	{
		// Stand-in only: Unity makes groups in the mixer asset; the host makes them here.
		public AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; if (mixer != null) mixer.Add(this); }
		public AudioMixer audioMixer { get; private set; }
	}
}
