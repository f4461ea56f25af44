/*
 * Prefab entry with an item drop group ID; its hidden weight is overwritten with a random value,
 * so sorting by it shuffles the list.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace SyvoNo.Triglav 
{
	[System.Serializable]
	public class FlagController_ShufflePrefabSet
	{
		public class Comparer : System.Collections.Generic.IComparer<FlagController_ShufflePrefabSet>
		{
			public int Compare( FlagController_ShufflePrefabSet a, FlagController_ShufflePrefabSet b ) { return a.weight - b.weight; }
		}

		public GameObject prefab;
		public int itemDropGroupID;
		[HideInInspector]
		public int weight;
	}
}
