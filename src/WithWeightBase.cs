/*
 * Serializable entries that carry an integer weight, with a subclass pairing the weight with a
 * prefab.
 */
using UnityEngine;

namespace SyvoNo.Triglav{
	[System.Serializable]
	public class WithWeightBase  {

		public int weight;

		public WithWeightBase(){}
	}
	
	[System.Serializable]
	public class PrefabWithWeight : WithWeightBase {

		public GameObject prefab;

		public PrefabWithWeight():base(){}
		
	}
}
