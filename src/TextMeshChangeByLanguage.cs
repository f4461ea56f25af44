/*
 * Keeps a TextMesh in the current language: once Universe reports initialized it writes the text
 * unconditionally, then each FixedUpdate rewrites it only when Universe's language differs from
 * the inherited oldLang.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	public class TextMeshChangeByLanguage : TextChangeByLanguageBase
	{
		private TextMesh text;

		void Awake()
		{
			text = GetComponent<TextMesh>();
		}

		IEnumerator Start()
		{
			while(!Universe.initialized)
			{
				yield return null;
			}

			doUpdate(true);
		}

		private void FixedUpdate()
		{
			doUpdate(false);
		}

		private void doUpdate(bool isForceUpdate)
		{
			//ユニバースからデータ格納されたテキスト、新しい言語セットを持ってきます
			SystemLanguage current = Universe.instance.language;

			// 言語設定が変わっていた場合のみテキスト更新処理を行う
			if(isForceUpdate || oldLang != current)
			{
				//Inspectorで設定されていた値を書き換えます
				text.text = textSelect(current);

				//言語設定を上書き更新
				oldLang = current;
			}
		}
	}
}
