/*
 * Pairs a chord of physical keys, packed by CombineKeys, with the character code it types.
 */
using System;

namespace com.garvilin.WeatherTyping.plugin.input
{
	/// <summary>
	/// 物理キー（KeyCodeHelper.CombineKeys の組）と、それで打つ文字
	/// </summary>
	[Serializable]
	public class KeyMap
	{
		public long PhysicalKey { get; set; }
		public int VirtualKey { get; set; }
	}
}
