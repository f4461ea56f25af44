/*
 * A serializable int range that gives a random value with both ends included and adds to other
 * ranges end by end.
 */
using UnityEngine;

namespace SyvoNo.Triglav{
	[System.Serializable]
	public struct MinMaxInt{
		
		public int min;
		public int max;
		
		public MinMaxInt(int min,int max){
			this.min = min;
			this.max = max;
		}
		
		/// <summary>
		/// Passes max+1 because the int overload of Random.Range excludes its upper bound, so (1,3)
		/// yields 1, 2 or 3.
		/// </summary>
		public int randomValue{
			get{
				return Random.Range (min, max+1);
			}
		}
		
		public static MinMaxInt operator +(MinMaxInt a, MinMaxInt b)
		{
			return new MinMaxInt(a.min + b.min, a.max + b.max);
		}
	}
}
