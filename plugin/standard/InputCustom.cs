/*
 * Holds a plugin's option bits, created with every bit clear for the given option count, and
 * answers whether given bits are set.
 */
using System;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.plugin.standard
{
	/// <summary>
	/// 入力のオプション（count 個、はじめはどれも設定なし）
	/// </summary>
	public class InputCustom : MarshalByRefObject, IInputCustom
	{
		public InputCustom(int count)
		{
			Customization = new BitFlag(count);
		}

		public BitFlag Customization { get; set; }

		public bool IsSet(BitFlag flags)
		{
			// True when flags and the stored bits share at least one bit.
			return Customization.IsSet(flags);
		}
	}
}
