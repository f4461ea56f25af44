/*
 * Serializable slot for one spawned instance, holding the instance name, a target transform and
 * whether world position stays; its hidden weight exists only for shuffling.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace SyvoNo.Triglav
{
	[System.Serializable]
	public class FlagController_InstantiationPositionSet
	{
		public class Comparer : System.Collections.Generic.IComparer<FlagController_InstantiationPositionSet>
		{
			/// <summary>
			/// Sorts by ascending weight; the shuffle draws weights of zero or more, so this
			/// subtraction cannot overflow.
			/// </summary>
			public int Compare( FlagController_InstantiationPositionSet a, FlagController_InstantiationPositionSet b ) { return a.weight - b.weight; }
		}

		public string instName;

		public Transform transform;
		public bool worldPositionStays;

		[HideInInspector]
		public int weight;
	}
}
