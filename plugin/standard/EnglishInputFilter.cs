/*
 * Types each character of a reading with the key that produces its lowercase form, one spelling
 * per position.
 */
using System.Collections.Generic;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.plugin.standard
{
	/// <summary>
	/// 英語の入力フィルタ。読みの各文字をその文字のキーで打つ（大文字は小文字のキー）
	/// </summary>
	public class EnglishInputFilter : InputFilterBase
	{
		public EnglishInputFilter()
			: base("English", 1, 0, "101 Keyboard", "106 キーボード")
		{
		}

		public override InputAutomaton ToAutomaton(string hira, InputKeyboard kb)
		{
			return Build(hira, Spell);
		}

		private List<Spelling> Spell(string reading, int pos)
		{
			// Build skips any character whose lowercase form has no key in the key map.
			return new List<Spelling>() { new Spelling(char.ToLowerInvariant(reading[pos]).ToString(), 0, pos + 1) };
		}
	}
}
