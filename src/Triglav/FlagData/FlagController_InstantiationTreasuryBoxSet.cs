/*
 * Serializable entry pairing an item ID with a parent and a position transform.
 */
using UnityEngine;

namespace SyvoNo.Triglav 
{
	[System.Serializable]
	public class FlagController_InstantiationTreasuryBoxSet
	{
		public string itemID;
		public Transform parent;
		public Transform position;
	}
}
