// Stand-in for UnityEngine.LayerMask (Unity engine layers), with a fixed table of Unity's built-in layers and the game's own. Written from the game's calls.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		// Unity's built-in layers 0..5 and the game's layers (Player, Character, Wall, DynamicWall, TreasuryBox) from 8 up.
		static readonly string[] layerNames = new string[32] {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Character", "Wall", "DynamicWall", "TreasuryBox", "", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
		};

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		// -1 when no layer has that name.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(layerNames, layerName);
		}
	}
}
