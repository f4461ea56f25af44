using UnityEngine;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// 入力の窓口
	/// </summary>
	public static class InputController
	{
		/// <summary>
		/// このフレームのタッチ
		/// </summary>
		public static Touch[] touches
		{
			get { return Input.touches; }
		}
	}
}
