/*
 * Translates WPF Key values into the program's KeyCode values through one shared static table. It
 * also names the KeyCode values used for the Control, Alt and right Alt modifiers.
 */
using com.garvilin.Common.Util;
using System;
using System.Collections.Generic;
using System.Windows.Input;
namespace com.garvilin.WeatherTyping.model.input
{
	/// <summary>
	/// Holds only static members, the key table and three modifier constants, so its instances
	/// carry no state.
	/// </summary>
	public class VirtualKeyCode
	{

        /// <summary>
        /// Left and right variants collapse onto one code: RightShift, RightCtrl and RWin give
        /// LSHIFT, LCONTROL and LWIN, while RightAlt gives INHERIT rather than LMENU. OemAuto and
        /// OemEnlw both give HANKAKU, and Capital and OemAttn both give CAPITAL, so a reverse
        /// lookup is not one-to-one. Keys absent from the table have no entry, so the indexer
        /// throws KeyNotFoundException for them and TryGetValue returns false. The dictionary is
        /// public and mutable, so any change reaches every caller.
        /// </summary>
        public static Dictionary<Key, KeyCode> FrameworkKeyMap = new Dictionary<Key, KeyCode>(){
		{Key.NumPad0, KeyCode.NUMPAD0},
		{Key.NumPad1, KeyCode.NUMPAD1},
		{Key.NumPad2, KeyCode.NUMPAD2},
		{Key.NumPad3, KeyCode.NUMPAD3},
		{Key.NumPad4, KeyCode.NUMPAD4},
		{Key.NumPad5, KeyCode.NUMPAD5},
		{Key.NumPad6, KeyCode.NUMPAD6},
		{Key.NumPad7, KeyCode.NUMPAD7},
		{Key.NumPad8, KeyCode.NUMPAD8},
		{Key.NumPad9, KeyCode.NUMPAD9},
		{Key.Multiply, KeyCode.MULTIPLY},
		{Key.Add, KeyCode.ADD},
		{Key.Subtract, KeyCode.SUBTRACT},
		{Key.Divide, KeyCode.DIVIDE},
		{Key.Decimal, KeyCode.DECIMAL},
		{Key.D0, KeyCode.KEY_0},
		{Key.D1, KeyCode.KEY_1},
		{Key.D2, KeyCode.KEY_2},
		{Key.D3, KeyCode.KEY_3},
		{Key.D4, KeyCode.KEY_4},
		{Key.D5, KeyCode.KEY_5},
		{Key.D6, KeyCode.KEY_6},
		{Key.D7, KeyCode.KEY_7},
		{Key.D8, KeyCode.KEY_8},
		{Key.D9, KeyCode.KEY_9},
		{Key.A, KeyCode.KEY_A},
		{Key.B, KeyCode.KEY_B},
		{Key.C, KeyCode.KEY_C},
		{Key.D, KeyCode.KEY_D},
		{Key.E, KeyCode.KEY_E},
		{Key.F, KeyCode.KEY_F},
		{Key.G, KeyCode.KEY_G},
		{Key.H, KeyCode.KEY_H},
		{Key.I, KeyCode.KEY_I},
		{Key.J, KeyCode.KEY_J},
		{Key.K, KeyCode.KEY_K},
		{Key.L, KeyCode.KEY_L},
		{Key.M, KeyCode.KEY_M},
		{Key.N, KeyCode.KEY_N},
		{Key.O, KeyCode.KEY_O},
		{Key.P, KeyCode.KEY_P},
		{Key.Q, KeyCode.KEY_Q},
		{Key.R, KeyCode.KEY_R},
		{Key.S, KeyCode.KEY_S},
		{Key.T, KeyCode.KEY_T},
		{Key.U, KeyCode.KEY_U},
		{Key.V, KeyCode.KEY_V},
		{Key.W, KeyCode.KEY_W},
		{Key.X, KeyCode.KEY_X},
		{Key.Y, KeyCode.KEY_Y},
		{Key.Z, KeyCode.KEY_Z},
		{Key.F1, KeyCode.F1},
		{Key.F2, KeyCode.F2},
		{Key.F3, KeyCode.F3},
		{Key.F4, KeyCode.F4},
		{Key.F5, KeyCode.F5},
		{Key.F6, KeyCode.F6},
		{Key.F7, KeyCode.F7},
		{Key.F8, KeyCode.F8},
		{Key.F9, KeyCode.F9},
		{Key.F10, KeyCode.F10},
		{Key.F11, KeyCode.F11},
		{Key.F12, KeyCode.F12},
		{Key.Back, KeyCode.BACKSPACE},
		{Key.Tab, KeyCode.TAB},
		{Key.Return, KeyCode.RETURN},
		{Key.Pause, KeyCode.PAUSE},
		{Key.Capital, KeyCode.CAPITAL},
		{Key.OemAuto, KeyCode.HANKAKU},
		{Key.OemEnlw, KeyCode.HANKAKU},
		{Key.Escape, KeyCode.ESCAPE},
		{Key.ImeConvert, KeyCode.KANJI},
		{Key.ImeNonConvert, KeyCode.NOCONVERT},
		{Key.Space, KeyCode.SPACE},
		{Key.Prior, KeyCode.PAGEUP},
		{Key.Next, KeyCode.PAGEDOWN},
		{Key.End, KeyCode.END},
		{Key.Home, KeyCode.HOME},
		{Key.Left, KeyCode.LEFT},
		{Key.Up, KeyCode.UP},
		{Key.Right, KeyCode.RIGHT},
		{Key.Down, KeyCode.DOWN},
		{Key.Snapshot, KeyCode.SNAPSHOT},
		{Key.Insert, KeyCode.INSERT},
		{Key.Delete, KeyCode.DELETE},
		{Key.LWin, KeyCode.LWIN},
		{Key.RWin, KeyCode.LWIN},
		{Key.Apps, KeyCode.APPS},
		{Key.NumLock, KeyCode.NUMLOCK},
		{Key.Scroll, KeyCode.SCROLL},
		{Key.OemMinus, KeyCode.MINUS},
		{Key.Oem7, KeyCode.CARET},
		{Key.Oem5, KeyCode.YEN},
		{Key.Oem3, KeyCode.AT},
		{Key.Oem4, KeyCode.LBRACKET},
		{Key.OemPlus, KeyCode.SEMICOLON},
		{Key.Oem1, KeyCode.COLON},
		{Key.Oem6, KeyCode.RBRACKET},
		{Key.OemComma, KeyCode.COMMA},
		{Key.OemPeriod, KeyCode.PERIOD},
		{Key.Oem2, KeyCode.SLASH},
		{Key.Oem102, KeyCode.BACKSLASH},

		{Key.LeftShift, KeyCode.LSHIFT},
		{Key.RightShift, KeyCode.LSHIFT},

		{Key.LeftCtrl, KeyCode.LCONTROL},
		{Key.RightCtrl, KeyCode.LCONTROL},

		{Key.LeftAlt, KeyCode.LMENU},
		{Key.RightAlt, KeyCode.INHERIT},

		{Key.OemCopy, KeyCode.KANA},
		{Key.OemAttn, KeyCode.CAPITAL},
		};

		// Modifier keys, OR-ed onto the next key.
		public const KeyCode Control = KeyCode.LCONTROL;
		/// <summary>
		/// Alt is the same code the table gives Key.LeftAlt, so a left Alt press and this constant
		/// compare equal.
		/// </summary>
		public const KeyCode Alt = KeyCode.LMENU;
		/// <summary>
		/// Right Alt uses INHERIT, the code the table gives Key.RightAlt, which keeps it apart from
		/// Alt.
		/// </summary>
		public const KeyCode RightAlt = KeyCode.INHERIT;

	}
}
