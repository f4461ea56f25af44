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

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		// -1 when no layer has that name.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(layerNames, layerName);
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= layerNames.Length) return "";
			return layerNames[layer];
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
