/*
 * Supplies the name, fixed author and version that each standard plugin reports, and stores the
 * author, name and version of the input method using it once InputMethodInfo is called.
 */
using System;
using com.garvilin.Common.Plugin;

namespace com.garvilin.WeatherTyping.plugin.standard
{
	/// <summary>
	/// 標準の入力方式プラグインの共通部分（名前・作者・版と、使う入力方式の情報）
	/// </summary>
	public abstract class PluginBase : MarshalByRefObject, IPlugin
	{
		protected PluginBase(string name, int version)
		{
			Name = name;
			Version = version;
		}

		public string Name { get; private set; }

		/// <summary>
		/// The same for all standard plugins; InputFilterBase also stamps it on each supported
		/// keyboard.
		/// </summary>
		public string Author
		{
			get { return "Garvilin System"; }
		}

		public int Version { get; private set; }

		/// <summary>
		/// このプラグインを使う入力方式
		/// </summary>
		public string InputMethodAuthor { get; private set; }
		public string InputMethodName { get; private set; }
		public int InputMethodVersion { get; private set; }

		public void InputMethodInfo(string author, string name, int version)
		{
			InputMethodAuthor = author;
			InputMethodName = name;
			InputMethodVersion = version;
		}
	}
}
