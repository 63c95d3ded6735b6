/*
 * Keeps key bindings by name, starting from a copy of the given defaults.
 */
using System;
using System.Collections.Generic;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.plugin.standard
{
	/// <summary>
	/// キーの割り当て（名前 → 物理キー）
	/// </summary>
	public class KeyCustom : MarshalByRefObject, IKeyCustom
	{
		private readonly Dictionary<string, WTKeyCode> _keys;

		public KeyCustom(Dictionary<string, WTKeyCode> defaults)
		{
			// Copying keeps later SetMappedKey calls out of the caller's dictionary.
			_keys = new Dictionary<string, WTKeyCode>(defaults);
		}

		/// <summary>
		/// 割り当てたキー（知らない名前なら None）
		/// </summary>
		public WTKeyCode GetMappedKey(string name)
		{
			WTKeyCode key;
			return _keys.TryGetValue(name, out key) ? key : WTKeyCode.None;
		}

		public void SetMappedKey(string name, WTKeyCode key)
		{
			// Adds a new name or replaces its existing binding.
			_keys[name] = key;
		}
	}
}
