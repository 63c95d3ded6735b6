using System.Collections.Generic;
using com.garvilin.Common.Plugin;

namespace com.garvilin.WeatherTyping.plugin.input
{
	/// <summary>
	/// 入力フィルタ。読みを、打つキーのオートマトンにする
	/// </summary>
	public interface IInputFilter : IPlugin
	{
		/// <summary>
		/// 入力のオプション設定を作る
		/// </summary>
		IInputCustom CreateInputCustom();

		/// <summary>
		/// 対応するキーボード（先頭が既定）
		/// </summary>
		List<InputKeyboard> SupportedKeyboard { get; }

		/// <summary>
		/// 対応するモード（キーマップの面。先頭が既定）
		/// </summary>
		List<int> SupportedMode { get; }

		/// <summary>
		/// 読みからオートマトンを作る（空でない読みなら根は受理状態でない）。kb は null でもよい
		/// </summary>
		InputAutomaton ToAutomaton(string hira, InputKeyboard kb);

		/// <summary>
		/// 表示文字列（入力済み＋残りを優先する綴りで）。pos は入力済みの長さ、nextKey は current から次に打つキー
		/// </summary>
		string FromAutomaton(InputAutomaton root, InputAutomaton current, IInputCustom custom, ref int pos, ref int nextKey);

		/// <summary>
		/// キーマップ（面ごとのリスト）
		/// </summary>
		List<List<KeyMap>> KeyMaps { get; set; }

		/// <summary>
		/// このフィルタを使う入力方式の情報
		/// </summary>
		void InputMethodInfo(string author, string name, int version);

		/// <summary>
		/// KeyMaps を設定したあとにフィルタの表を作る
		/// </summary>
		void InitKeyMap();
	}
}
