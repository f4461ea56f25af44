/*
 * Prefab candidate with an item drop group ID and an editable weight that sets its share in
 * weighted random picks.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace SyvoNo.Triglav 
{
	[System.Serializable]
	public class FlagController_RandomPrefabSet
	{
		public class Comparer : System.Collections.Generic.IComparer<FlagController_RandomPrefabSet>
		{
			/// <summary>
			/// Orders entries by ascending weight.
			/// </summary>
			public int Compare( FlagController_RandomPrefabSet a, FlagController_RandomPrefabSet b ) { return a.weight - b.weight; }
		}

		public GameObject prefab;
		public int itemDropGroupID;
		public int weight;
	}
}
