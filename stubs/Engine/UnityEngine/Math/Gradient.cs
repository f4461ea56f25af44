// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (Unity engine colour gradients). Written from the game's calls.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys;
		GradientAlphaKey[] m_AlphaKeys;

		// Unity's default: opaque white from 0 to 1.
		public Gradient()
		{
			m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		// Colour and alpha blended linearly between their neighbouring keys; held flat before the first and after the last key.
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
				else if (time >= m_ColorKeys[n - 1].time) c = m_ColorKeys[n - 1].color;
				else
				{
					for (int i = 1; i < n; i++)
					{
						if (time <= m_ColorKeys[i].time)
						{
							GradientColorKey a = m_ColorKeys[i - 1], b = m_ColorKeys[i];
							float span = b.time - a.time;
							c = Color.LerpUnclamped(a.color, b.color, span > 0f ? (time - a.time) / span : 1f);
							break;
						}
					}
				}
			}
			float alpha = 1f;
			int m = m_AlphaKeys.Length;
			if (m > 0)
			{
				if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
				else if (time >= m_AlphaKeys[m - 1].time) alpha = m_AlphaKeys[m - 1].alpha;
				else
				{
					for (int i = 1; i < m; i++)
					{
						if (time <= m_AlphaKeys[i].time)
						{
							GradientAlphaKey a = m_AlphaKeys[i - 1], b = m_AlphaKeys[i];
							float span = b.time - a.time;
							alpha = Mathf.LerpUnclamped(a.alpha, b.alpha, span > 0f ? (time - a.time) / span : 1f);
							break;
						}
					}
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
