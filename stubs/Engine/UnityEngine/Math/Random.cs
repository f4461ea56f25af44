// Stand-in for UnityEngine.Random (Unity engine random numbers), backed by System.Random. Written from the game's calls.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// [0, 1], both ends included.
		public static float value { get { return rng.Next(0, 16777217) / 16777216f; } }

		// Inclusive of both ends.
		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		// max is excluded unless it equals min; with min > max the result lies in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) return minInclusive;
			if (minInclusive < maxExclusive) return (int)(minInclusive + rng.NextInt64((long)maxExclusive - minInclusive));
			return (int)(minInclusive - rng.NextInt64((long)minInclusive - maxExclusive));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = rng.NextDouble() * Math.PI * 2.0;
				double r = Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
			}
		}
	}
}
