using System.Windows;

using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Log;

namespace com.garvilin.WeatherTyping
{
	/// <summary>
	/// 共通
	/// </summary>
	public class CommonWeatherTyping
	{
		/// <summary>
		/// リソースルートパス
		/// </summary>
		public static string ResourceRoot = "com.garvilin.WeatherTyping.Properties.Resources";

		/// <summary>
		/// 共通機能初期化
		/// </summary>
		public static void Init()
		{
			// リソースのリローダ登録
			ResourceManager.Instance.AddLoader(
				new ResourceLoaderNET(ResourceRoot, typeof(CommonWeatherTyping).Assembly));
		}
	}
}
