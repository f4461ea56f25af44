/*
 * Each frame writes the en or jp string for Universe.Language to the Text found in Awake,
 * assigning only when it differs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	public class UITextChangeByLanguage : TextChangeByLanguageBase
	{
		private Text text;

		void Awake()
		{
			text = GetComponent<Text>();
		}

		private void Update()
		{
			//言語設定、またはテキスト( en, jp )が変わっていた場合のみ更新
			string selected = textSelect(Universe.Language);
			if(text.text != selected)
			{
				text.text = selected;
			}
		}
	}
}
