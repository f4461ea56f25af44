/*
 * A serializable float range that gives a random value between its ends and adds to other ranges
 * end by end.
 */
using UnityEngine;

namespace SyvoNo.Triglav{
	[System.Serializable]
	public struct MinMaxFloat{
		public float min;
		public float max;
		
		public MinMaxFloat(float min,float max){
			this.min = min;
			this.max = max;
		}
		
		public float randomValue{
			get{
				return Random.Range (min, max);
			}
		}
		
		/// <summary>
		/// Adds the ends separately: (1,2) + (3,5) gives (4,7).
		/// </summary>
		public static MinMaxFloat operator +(MinMaxFloat a, MinMaxFloat b)
		{
			return new MinMaxFloat(a.min + b.min, a.max + b.max);
		}
	}
}
