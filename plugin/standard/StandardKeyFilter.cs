/*
 * Translates DirectInput key-down events into WTKeyCode values through a fixed table, with one
 * reassignable key named Retire. A press whose physical key equals the Retire binding comes out as
 * KEY_ESCAPE. Escape itself is dropped once Retire is bound to another key. Releases, and scan
 * codes missing from the table such as Space, Enter, Tab or the arrows, produce an empty list.
 */
using System.Collections.Generic;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.plugin.standard
{
	/// <summary>
	/// 標準のキーフィルタ。押したキーの物理キーをそのままキーコードにする（離したときは何もしない）。
	/// 割り当てを変えられるのはラウンドを終えるキー（既定は Escape）
	/// </summary>
	public class StandardKeyFilter : PluginBase, IKeyFilter
	{
		/// <summary>
		/// ラウンドを終えるキーの名前
		/// </summary>
		public const string Retire = "Retire";

		// DirectInput のキー → 物理キー
		private static readonly Dictionary<int, WTKeyCode> _physical = new Dictionary<int, WTKeyCode>()
		{
			{KeyCodeHelper.DIK_ESCAPE, WTKeyCode.KEY_ESCAPE},
			{KeyCodeHelper.DIK_0, WTKeyCode.NUM0}, {KeyCodeHelper.DIK_1, WTKeyCode.NUM1}, {KeyCodeHelper.DIK_2, WTKeyCode.NUM2},
			{KeyCodeHelper.DIK_3, WTKeyCode.NUM3}, {KeyCodeHelper.DIK_4, WTKeyCode.NUM4}, {KeyCodeHelper.DIK_5, WTKeyCode.NUM5},
			{KeyCodeHelper.DIK_6, WTKeyCode.NUM6}, {KeyCodeHelper.DIK_7, WTKeyCode.NUM7}, {KeyCodeHelper.DIK_8, WTKeyCode.NUM8},
			{KeyCodeHelper.DIK_9, WTKeyCode.NUM9},
			{KeyCodeHelper.DIK_A, WTKeyCode.ALPHABET_A}, {KeyCodeHelper.DIK_B, WTKeyCode.ALPHABET_B}, {KeyCodeHelper.DIK_C, WTKeyCode.ALPHABET_C},
			{KeyCodeHelper.DIK_D, WTKeyCode.ALPHABET_D}, {KeyCodeHelper.DIK_E, WTKeyCode.ALPHABET_E}, {KeyCodeHelper.DIK_F, WTKeyCode.ALPHABET_F},
			{KeyCodeHelper.DIK_G, WTKeyCode.ALPHABET_G}, {KeyCodeHelper.DIK_H, WTKeyCode.ALPHABET_H}, {KeyCodeHelper.DIK_I, WTKeyCode.ALPHABET_I},
			{KeyCodeHelper.DIK_J, WTKeyCode.ALPHABET_J}, {KeyCodeHelper.DIK_K, WTKeyCode.ALPHABET_K}, {KeyCodeHelper.DIK_L, WTKeyCode.ALPHABET_L},
			{KeyCodeHelper.DIK_M, WTKeyCode.ALPHABET_M}, {KeyCodeHelper.DIK_N, WTKeyCode.ALPHABET_N}, {KeyCodeHelper.DIK_O, WTKeyCode.ALPHABET_O},
			{KeyCodeHelper.DIK_P, WTKeyCode.ALPHABET_P}, {KeyCodeHelper.DIK_Q, WTKeyCode.ALPHABET_Q}, {KeyCodeHelper.DIK_R, WTKeyCode.ALPHABET_R},
			{KeyCodeHelper.DIK_S, WTKeyCode.ALPHABET_S}, {KeyCodeHelper.DIK_T, WTKeyCode.ALPHABET_T}, {KeyCodeHelper.DIK_U, WTKeyCode.ALPHABET_U},
			{KeyCodeHelper.DIK_V, WTKeyCode.ALPHABET_V}, {KeyCodeHelper.DIK_W, WTKeyCode.ALPHABET_W}, {KeyCodeHelper.DIK_X, WTKeyCode.ALPHABET_X},
			{KeyCodeHelper.DIK_Y, WTKeyCode.ALPHABET_Y}, {KeyCodeHelper.DIK_Z, WTKeyCode.ALPHABET_Z},
			{KeyCodeHelper.DIK_MINUS, WTKeyCode.KEY_MINUS},
			{KeyCodeHelper.DIK_EQUALS, WTKeyCode.KEY_GAZE},
			{KeyCodeHelper.DIK_CIRCUMFLEX, WTKeyCode.KEY_EQUALSIGN},
			{KeyCodeHelper.DIK_YEN, WTKeyCode.KEY_YEN},
			{KeyCodeHelper.DIK_AT, WTKeyCode.KEY_AT},
			{KeyCodeHelper.DIK_LBRACKET, WTKeyCode.KEY_SQUAREBRACKETOPEN},
			{KeyCodeHelper.DIK_SEMICOLON, WTKeyCode.KEY_SEMICOLON},
			{KeyCodeHelper.DIK_COLON, WTKeyCode.KEY_COLON},
			{KeyCodeHelper.DIK_RBRACKET, WTKeyCode.KEY_SQUAREBRACKETCLOSE},
			{KeyCodeHelper.DIK_COMMA, WTKeyCode.KEY_COMMA},
			{KeyCodeHelper.DIK_PERIOD, WTKeyCode.KEY_PERIOD},
			{KeyCodeHelper.DIK_SLASH, WTKeyCode.KEY_SLASH},
			{KeyCodeHelper.DIK_BACKSLASH, WTKeyCode.KEY_JISXX},
			{KeyCodeHelper.DIK_ABNT_C1, WTKeyCode.KEY_JISXX},
			{KeyCodeHelper.DIK_APOSTROPHE, WTKeyCode.KEY_CURLYBRACKETOPEN},
			{KeyCodeHelper.DIK_GRAVE, WTKeyCode.KEY_CURLYBRACKETCLOSE},
			{KeyCodeHelper.DIK_OEM_102, WTKeyCode.KEY_EXTRA},
			{KeyCodeHelper.DIK_NUMPAD0, WTKeyCode.TENKEY_NUM0}, {KeyCodeHelper.DIK_NUMPAD1, WTKeyCode.TENKEY_NUM1},
			{KeyCodeHelper.DIK_NUMPAD2, WTKeyCode.TENKEY_NUM2}, {KeyCodeHelper.DIK_NUMPAD3, WTKeyCode.TENKEY_NUM3},
			{KeyCodeHelper.DIK_NUMPAD4, WTKeyCode.TENKEY_NUM4}, {KeyCodeHelper.DIK_NUMPAD5, WTKeyCode.TENKEY_NUM5},
			{KeyCodeHelper.DIK_NUMPAD6, WTKeyCode.TENKEY_NUM6}, {KeyCodeHelper.DIK_NUMPAD7, WTKeyCode.TENKEY_NUM7},
			{KeyCodeHelper.DIK_NUMPAD8, WTKeyCode.TENKEY_NUM8}, {KeyCodeHelper.DIK_NUMPAD9, WTKeyCode.TENKEY_NUM9},
			{KeyCodeHelper.DIK_MULTIPLY, WTKeyCode.TENKEY_ASTRISC},
			{KeyCodeHelper.DIK_ADD, WTKeyCode.TENKEY_PLUS},
			{KeyCodeHelper.DIK_SUBTRACT, WTKeyCode.TENKEY_MINUS},
			{KeyCodeHelper.DIK_DIVIDE, WTKeyCode.TENKEY_SLASH},
			{KeyCodeHelper.DIK_DECIMAL, WTKeyCode.TENKEY_PERIOD},
			{KeyCodeHelper.DIK_NUMPADEQUALS, WTKeyCode.TENKEY_GAZE},
		};

		public StandardKeyFilter()
			: base("Standard", 1)
		{
		}

		public IKeyCustom CreateKeyCustom()
		{
			// Each call builds its own defaults, which KeyCustom copies again, so one set of
			// bindings never changes another.
			return new KeyCustom(new Dictionary<string, WTKeyCode>() { { Retire, WTKeyCode.KEY_ESCAPE } });
		}

		/// <summary>
		/// 押したキーの物理キーのコード。ラウンドを終えるキーに割り当てたキーなら 407、
		/// 割り当てを外した Escape なら何も返さない
		/// </summary>
		public List<int> Convert(int dikKey, bool keydown, long currentTime, IKeyCustom custom)
		{
			var keys = new List<int>();
			WTKeyCode key;
			// Releases never pass this test, so each keystroke yields at most one code.
			if (keydown && _physical.TryGetValue(dikKey, out key))
			{
				// With Retire bound to ALPHABET_Q, Q gives [KEY_ESCAPE], Escape gives [] and A
				// gives [ALPHABET_A]. With no custom, Escape is compared with itself and gives
				// [KEY_ESCAPE].
				if (key == (custom != null ? custom.GetMappedKey(Retire) : WTKeyCode.KEY_ESCAPE))
				{
					keys.Add((int)WTKeyCode.KEY_ESCAPE);
				}
				else if (key != WTKeyCode.KEY_ESCAPE)
				{
					keys.Add((int)key);
				}
			}
			return keys;
		}

		public List<string> GetNames()
		{
			// Retire is the only reassignable key, matching the single default in CreateKeyCustom.
			return new List<string>() { Retire };
		}
	}
}
