// Plain stand-in for the maker's native layer (CommonWPF), keyboard part: no DirectInput device is made.
// The key downs and ups that WPF raises on the main window are kept and handed out by getKeyboard as
// DirectInput records, whose dwOfs is the DirectInput key code (DIK_*, the keyboard scan code).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace com.garvilin.Common
{
	public partial class CommonNative
	{
		/// <summary>
		/// DirectInputのバッファデータ
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct DIDEVICEOBJECTDATA
		{
			public uint dwOfs;
			public uint dwData;
			public uint dwTimeStamp;
			public uint dwSequence;
			public IntPtr uAppData;
		}

		public delegate long CreateFunction(IntPtr hWnd);
		public delegate long DestroyFunction();
		public delegate long KeyboardFunction(ref IntPtr buffer, ref int count);

		public partial class FunctionTable
		{
			/// <summary>
			/// ウィンドウで初期化（キー入力の受け取りを始める）
			/// </summary>
			public CreateFunction create = (IntPtr hWnd) =>
			{
				return AttachKeyboard(hWnd);
			};

			/// <summary>
			/// 終了
			/// </summary>
			public DestroyFunction destroy = () =>
			{
				DetachKeyboard();
				return 0;
			};

			/// <summary>
			/// 前回から今回までのキー入力（buffer は次の呼び出しまで有効）
			/// </summary>
			public KeyboardFunction getKeyboard = (ref IntPtr buffer, ref int count) =>
			{
				return TakeKeys(ref buffer, ref count);
			};
		}

		/// <summary>
		/// dwOfs → KeyCodeHelper.DIK_* のキーコード
		/// </summary>
		public Dictionary<uint, int> NativeKeyMap
		{
			get { return _keyMap; }
		}

		private static readonly Dictionary<uint, int> _keyMap = CreateKeyMap();

		/// <summary>
		/// DirectInputのキーコード (dinput.h の DIK_*)
		/// </summary>
		private static Dictionary<uint, int> CreateKeyMap()
		{
			var map = new Dictionary<uint, int>();
			// ESCAPE(0x01) .. DECIMAL(0x53)
			for (int code = 0x01; code <= 0x53; code++)
			{
				map[(uint)code] = code;
			}
			int[] codes =
			{
				0x56, 0x57, 0x58, 0x64, 0x65, 0x66,			// OEM_102, F11, F12, F13..F15
				0x70, 0x73, 0x79, 0x7B, 0x7D, 0x7E,			// KANA, ABNT_C1, CONVERT, NOCONVERT, YEN, ABNT_C2
				0x8D, 0x90, 0x91, 0x92, 0x93, 0x94,			// NUMPADEQUALS, CIRCUMFLEX, AT, COLON, UNDERLINE, KANJI
				0x95, 0x96, 0x97, 0x9C, 0x9D, 0xB3,			// STOP, AX, UNLABELED, NUMPADENTER, RCONTROL, NUMPADCOMMA
				0xB5, 0xB7, 0xB8, 0xC5, 0xC7, 0xC8, 0xC9,	// DIVIDE, SYSRQ, RMENU, PAUSE, HOME, UP, PRIOR
				0xCB, 0xCD, 0xCF, 0xD0, 0xD1, 0xD2, 0xD3,	// LEFT, RIGHT, END, DOWN, NEXT, INSERT, DELETE
				0xDB, 0xDC, 0xDD,							// LWIN, RWIN, APPS
			};
			foreach (int code in codes)
			{
				map[(uint)code] = code;
			}
			return map;
		}

		private static readonly object _keyLock = new object();
		private static readonly List<DIDEVICEOBJECTDATA> _keys = new List<DIDEVICEOBJECTDATA>();
		private static IntPtr _keyBuffer = IntPtr.Zero;
		private static uint _keySequence = 0;

		/// <summary>
		/// キーの押下/解放を記録する (dikCode は DIK_* のキーコード)
		/// </summary>
		internal static void PostKey(int dikCode, bool down, int timestamp)
		{
			lock (_keyLock)
			{
				_keys.Add(new DIDEVICEOBJECTDATA()
				{
					dwOfs = (uint)dikCode,
					dwData = down ? 0x80u : 0u,
					dwTimeStamp = (uint)timestamp,
					dwSequence = ++_keySequence,
				});
			}
		}

		private static long TakeKeys(ref IntPtr buffer, ref int count)
		{
			lock (_keyLock)
			{
				FreeKeyBuffer();
				int size = Marshal.SizeOf(typeof(DIDEVICEOBJECTDATA));
				if (_keys.Count > 0)
				{
					_keyBuffer = Marshal.AllocHGlobal(size * _keys.Count);
					for (int i = 0; i < _keys.Count; ++i)
					{
						Marshal.StructureToPtr(_keys[i], IntPtr.Add(_keyBuffer, size * i), false);
					}
				}
				buffer = _keyBuffer;
				count = _keys.Count;
				_keys.Clear();
			}
			return 0;
		}

		private static void FreeKeyBuffer()
		{
			if (_keyBuffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_keyBuffer);
				_keyBuffer = IntPtr.Zero;
			}
		}

		/// <summary>
		/// ウィンドウのキーイベントを受けているか
		/// </summary>
		private static bool _keyboardAttached = false;

		private static long AttachKeyboard(IntPtr hWnd)
		{
			_keyboardAttached = WindowKeyboard.Attach(hWnd);
			return _keyboardAttached ? 0 : 0x80004005L;
		}

		// WPFのない環境 (テスト) で WindowKeyboard を読み込まないよう、別のメソッドにしておく
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DetachWindow()
		{
			WindowKeyboard.Detach();
		}

		private static void DetachKeyboard()
		{
			if (_keyboardAttached)
				DetachWindow();
			_keyboardAttached = false;
			lock (_keyLock)
			{
				_keys.Clear();
				FreeKeyBuffer();
			}
		}
	}

	/// <summary>
	/// WPFのキーイベントを受けて CommonNative.PostKey へ渡す (WPFの型はこのクラスだけが持つ)
	/// </summary>
	internal static class WindowKeyboard
	{
		private static UIElement _window;

		public static bool Attach(IntPtr hWnd)
		{
			Detach();
			HwndSource source = HwndSource.FromHwnd(hWnd);
			_window = source == null ? null : source.RootVisual as UIElement;
			if (_window == null)
				return false;
			_window.AddHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(OnKey), true);
			_window.AddHandler(Keyboard.PreviewKeyUpEvent, new KeyEventHandler(OnKey), true);
			return true;
		}

		public static void Detach()
		{
			if (_window == null)
				return;
			_window.RemoveHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(OnKey));
			_window.RemoveHandler(Keyboard.PreviewKeyUpEvent, new KeyEventHandler(OnKey));
			_window = null;
		}

		private static void OnKey(object sender, KeyEventArgs e)
		{
			// DirectInputは押しっぱなしの繰り返しを返さない
			if (e.IsRepeat)
				return;
			Key key = e.Key;
			if (key == Key.System)
				key = e.SystemKey;
			else if (key == Key.ImeProcessed)
				key = e.ImeProcessedKey;
			else if (key == Key.DeadCharProcessed)
				key = e.DeadCharProcessedKey;
			int vk = KeyInterop.VirtualKeyFromKey(key);
			if (vk == 0)
				return;
			// 拡張キー (0xE0xx) は DIK_* では 0x80 が立つ
			uint scan = MapVirtualKey((uint)vk, MAPVK_VK_TO_VSC_EX);
			if ((scan & 0xFF) == 0)
				return;
			int dik = (int)(scan & 0x7F) | ((scan & 0xFF00) != 0 ? 0x80 : 0);
			// Pause (0xE11D) は DIK_PAUSE
			if ((scan & 0xFF00) == 0xE100)
				dik = 0xC5;
			CommonNative.PostKey(dik, e.IsDown, e.Timestamp);
		}

		private const uint MAPVK_VK_TO_VSC_EX = 4;

		[DllImport("user32.dll")]
		private static extern uint MapVirtualKey(uint uCode, uint uMapType);
	}
}
