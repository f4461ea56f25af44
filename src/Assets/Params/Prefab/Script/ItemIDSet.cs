using UnityEngine;
using System;

namespace SyvoNo.Triglav
{
	[System.Serializable]
	public class ItemIDSet
	{
		/// <summary>
		/// Base for the item data sets below, which identify an item only by its name.
		/// </summary>
		public string itemName;
	}

	/// <summary>
	/// アイテムの所持チェック用
	/// </summary>
	[Serializable]
	public class ItemCheckDataSet : ItemIDSet
	{
		public bool isPossession;
	}

	/// <summary>
	/// アイテムの減少用
	/// </summary>
	[Serializable]
	public class ItemRemoveDataSet : ItemIDSet
	{
		/// <summary>
		/// 複数捨てれるか
		/// </summary>
		public bool isMultiple;
	}
}//SyvoNo.Triglav
