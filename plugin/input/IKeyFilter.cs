using System.Collections.Generic;
using com.garvilin.Common.Plugin;

namespace com.garvilin.WeatherTyping.plugin.input
{
	/// <summary>
	/// キーフィルタ。DirectInput のキー入力を入力方式のキーコードに変える
	/// </summary>
	public interface IKeyFilter : IPlugin
	{
		/// <summary>
		/// 利用者が割り当てを変えられるキーの設定を作る
		/// </summary>
		IKeyCustom CreateKeyCustom();

		/// <summary>
		/// DirectInput のキー (KeyCodeHelper.DIK_*) 1 回の押下/解放を 0 個以上のキーコードにする
		/// </summary>
		List<int> Convert(int dikKey, bool keydown, long currentTime, IKeyCustom custom);

		/// <summary>
		/// このフィルタを使う入力方式の情報
		/// </summary>
		void InputMethodInfo(string author, string name, int version);

		/// <summary>
		/// 割り当てを変えられるキーの名前（この順で KeyCustomWriter が 2 バイトずつ書く）
		/// </summary>
		List<string> GetNames();
	}
}
