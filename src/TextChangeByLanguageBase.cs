/*
 * Holds English and Japanese strings; textSelect gives jp only for Japanese and en for every other
 * language.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	// 言語ごとのテキストを持ち、現在の言語のものを選ぶ
	public class TextChangeByLanguageBase : MonoBehaviour
	{
		public string en;
		public string jp;

		protected SystemLanguage oldLang;

		protected string textSelect(SystemLanguage lang)
		{
			return lang == SystemLanguage.Japanese ? jp : en;
		}
	}
}
