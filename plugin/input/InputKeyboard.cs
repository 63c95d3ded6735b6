/*
 * Identifies a keyboard by author, name and version, and is passed by reference across application
 * domains.
 */
using System;

namespace com.garvilin.WeatherTyping.plugin.input
{
	/// <summary>
	/// キーボード（作者・名前・版でキーボードファイルと対応する）
	/// </summary>
	public class InputKeyboard : MarshalByRefObject
	{
		public virtual int Version { get; set; }
		public virtual string Name { get; set; }
		public virtual string Author { get; set; }
	}
}
