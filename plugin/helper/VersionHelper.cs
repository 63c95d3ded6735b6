namespace com.garvilin.WeatherTyping.plugin.helper
{
	/// <summary>
	/// 本体のバージョン（3.6.1 ⇒ 361）。本体が変えるたびに設定する
	/// </summary>
	public static class VersionHelper
	{
		public static int WTVersion { get; set; }
	}
}
