/*
 * Tooltip content piece that shows a single string in its Text label.
 */
using UnityEngine;

using UnityEngine.UI;

namespace UI.Tooltip
{
	public class TextTooltip:MonoBehaviour
	{
		public Text m_text;

		public void FillData(string text)
		{
			m_text.text = text;
		}
	}
}
