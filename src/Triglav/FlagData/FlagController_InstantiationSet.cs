/*
 * Serializable description of one prefab instantiation, holding the prefab, an instance name, a
 * parent, a position transform and whether world position stays.
 */
using UnityEngine;

namespace SyvoNo.Triglav 
{
	[System.Serializable]
	public class FlagController_InstantiationSet
	{
		public GameObject prefab;
		public string instanceName = string.Empty;
		public Transform parent;
		public Transform position;
		public bool worldPositionStays;
	}
}
