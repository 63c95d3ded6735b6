/*
 * Holds DirectInput scan codes for the keys the filters translate, a table from numpad key codes
 * to the matching main-row codes, and two functions that pack up to four keys pressed together
 * into one long and unpack it again. StandardKeyFilter looks up the scan codes when turning raw
 * presses into WTKeyCode values. KeyMap.PhysicalKey stores key chords in the packed form, which
 * InitKeyMap unpacks and KeyArray compares against single keys.
 */
using System.Collections.Generic;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.plugin.helper
{
	/// <summary>
	/// キーコードの補助
	/// </summary>
	public static class KeyCodeHelper
	{
		// DirectInput のキーコード（キーボードのスキャンコード）
		public const int DIK_ESCAPE = 0x01;
		/// <summary>
		/// Digit keys 1 through 9 and then 0 have consecutive scan codes, so DIK_0 comes after
		/// DIK_9 rather than before DIK_1.
		/// </summary>
		public const int DIK_1 = 0x02;
		public const int DIK_2 = 0x03;
		public const int DIK_3 = 0x04;
		public const int DIK_4 = 0x05;
		public const int DIK_5 = 0x06;
		public const int DIK_6 = 0x07;
		public const int DIK_7 = 0x08;
		public const int DIK_8 = 0x09;
		public const int DIK_9 = 0x0A;
		public const int DIK_0 = 0x0B;
		public const int DIK_MINUS = 0x0C;
		public const int DIK_EQUALS = 0x0D;
		public const int DIK_BACK = 0x0E;
		public const int DIK_TAB = 0x0F;
		public const int DIK_Q = 0x10;
		public const int DIK_W = 0x11;
		public const int DIK_E = 0x12;
		public const int DIK_R = 0x13;
		public const int DIK_T = 0x14;
		public const int DIK_Y = 0x15;
		public const int DIK_U = 0x16;
		public const int DIK_I = 0x17;
		public const int DIK_O = 0x18;
		public const int DIK_P = 0x19;
		public const int DIK_LBRACKET = 0x1A;
		public const int DIK_RBRACKET = 0x1B;
		public const int DIK_RETURN = 0x1C;
		public const int DIK_LCONTROL = 0x1D;
		public const int DIK_A = 0x1E;
		public const int DIK_S = 0x1F;
		public const int DIK_D = 0x20;
		public const int DIK_F = 0x21;
		public const int DIK_G = 0x22;
		public const int DIK_H = 0x23;
		public const int DIK_J = 0x24;
		public const int DIK_K = 0x25;
		public const int DIK_L = 0x26;
		public const int DIK_SEMICOLON = 0x27;
		public const int DIK_APOSTROPHE = 0x28;
		public const int DIK_GRAVE = 0x29;
		public const int DIK_LSHIFT = 0x2A;
		public const int DIK_BACKSLASH = 0x2B;
		public const int DIK_Z = 0x2C;
		public const int DIK_X = 0x2D;
		public const int DIK_C = 0x2E;
		public const int DIK_V = 0x2F;
		public const int DIK_B = 0x30;
		public const int DIK_N = 0x31;
		public const int DIK_M = 0x32;
		public const int DIK_COMMA = 0x33;
		public const int DIK_PERIOD = 0x34;
		public const int DIK_SLASH = 0x35;
		public const int DIK_RSHIFT = 0x36;
		public const int DIK_MULTIPLY = 0x37;
		public const int DIK_LALT = 0x38;
		public const int DIK_SPACE = 0x39;
		public const int DIK_CAPITAL = 0x3A;
		public const int DIK_NUMPAD7 = 0x47;
		public const int DIK_NUMPAD8 = 0x48;
		public const int DIK_NUMPAD9 = 0x49;
		public const int DIK_SUBTRACT = 0x4A;
		public const int DIK_NUMPAD4 = 0x4B;
		public const int DIK_NUMPAD5 = 0x4C;
		public const int DIK_NUMPAD6 = 0x4D;
		public const int DIK_ADD = 0x4E;
		public const int DIK_NUMPAD1 = 0x4F;
		public const int DIK_NUMPAD2 = 0x50;
		public const int DIK_NUMPAD3 = 0x51;
		public const int DIK_NUMPAD0 = 0x52;
		public const int DIK_DECIMAL = 0x53;
		public const int DIK_OEM_102 = 0x56;
		public const int DIK_KANA = 0x70;
		public const int DIK_ABNT_C1 = 0x73;
		public const int DIK_CONVERT = 0x79;
		public const int DIK_NOCONVERT = 0x7B;
		public const int DIK_YEN = 0x7D;
		public const int DIK_NUMPADEQUALS = 0x8D;
		public const int DIK_CIRCUMFLEX = 0x90;
		public const int DIK_AT = 0x91;
		public const int DIK_COLON = 0x92;
		public const int DIK_KANJI = 0x94;
		public const int DIK_NUMPADENTER = 0x9C;
		/// <summary>
		/// Extended keys reuse a main-block code with the 0x80 bit added: right Ctrl 0x9D is left
		/// Ctrl 0x1D plus 0x80, numpad Enter 0x9C is Return 0x1C plus 0x80, and numpad divide 0xB5
		/// is slash 0x35 plus 0x80.
		/// </summary>
		public const int DIK_RCONTROL = 0x9D;
		public const int DIK_DIVIDE = 0xB5;
		public const int DIK_RALT = 0xB8;
		public const int DIK_HOME = 0xC7;
		public const int DIK_UP = 0xC8;
		public const int DIK_PRIOR = 0xC9;
		public const int DIK_LEFT = 0xCB;
		public const int DIK_RIGHT = 0xCD;
		public const int DIK_END = 0xCF;
		public const int DIK_DOWN = 0xD0;
		public const int DIK_NEXT = 0xD1;
		public const int DIK_INSERT = 0xD2;
		public const int DIK_DELETE = 0xD3;

		/// <summary>
		/// テンキーのキーコード → 同じ文字の主キーボードのキーコード
		/// </summary>
		public static readonly Dictionary<int, int> TenkeyMap = new Dictionary<int, int>()
		{
			{(int)WTKeyCode.TENKEY_NUM0, (int)WTKeyCode.NUM0},
			{(int)WTKeyCode.TENKEY_NUM1, (int)WTKeyCode.NUM1},
			{(int)WTKeyCode.TENKEY_NUM2, (int)WTKeyCode.NUM2},
			{(int)WTKeyCode.TENKEY_NUM3, (int)WTKeyCode.NUM3},
			{(int)WTKeyCode.TENKEY_NUM4, (int)WTKeyCode.NUM4},
			{(int)WTKeyCode.TENKEY_NUM5, (int)WTKeyCode.NUM5},
			{(int)WTKeyCode.TENKEY_NUM6, (int)WTKeyCode.NUM6},
			{(int)WTKeyCode.TENKEY_NUM7, (int)WTKeyCode.NUM7},
			{(int)WTKeyCode.TENKEY_NUM8, (int)WTKeyCode.NUM8},
			{(int)WTKeyCode.TENKEY_NUM9, (int)WTKeyCode.NUM9},
			{(int)WTKeyCode.TENKEY_MINUS, (int)WTKeyCode.KEY_MINUS},
			{(int)WTKeyCode.TENKEY_SLASH, (int)WTKeyCode.KEY_SLASH},
			{(int)WTKeyCode.TENKEY_PERIOD, (int)WTKeyCode.KEY_PERIOD},
		};

		/// <summary>
		/// 同時に押すキーを 1 つの値にする（1 キー 16 ビット、4 キーまで。1 キーならそのキーの値）
		/// </summary>
		public static long CombineKeys(IEnumerable<WTKeyCode> keys)
		{
			// Each key takes the next 16-bit slot, starting from the lowest, so [0x12, 0x34] gives
			// 0x12 | (0x34 << 16) = 0x340012. A single key yields its own value unchanged, and an
			// empty sequence yields 0.
			long combined = 0;
			var shift = 0;
			foreach (var key in keys)
			{
				// Each code is cut to its low 16 bits. C# uses only the low six bits of a long
				// shift count, so a fifth key's shift of 64 acts as 0 and its bits merge into the
				// first slot.
				combined |= (long)((int)key & 0xffff) << shift;
				shift += 16;
			}
			return combined;
		}

		/// <summary>
		/// CombineKeys の逆
		/// </summary>
		public static List<WTKeyCode> SplitKeys(long keys)
		{
			// Slots are read from the lowest up, so keys come back in the order CombineKeys
			// received them: 0x340012 splits into [0x12, 0x34].
			var list = new List<WTKeyCode>();
			// The shift goes through ulong so that a value with the top bit set drains to zero. An
			// arithmetic shift would keep refilling a negative long with ones and never end the
			// loop. The loop stops once no higher bits remain, so 0 gives an empty list and
			// zero-valued keys at the end of a chord are not returned.
			for (; keys != 0; keys = (long)((ulong)keys >> 16))
			{
				list.Add((WTKeyCode)(keys & 0xffff));
			}
			return list;
		}
	}
}
