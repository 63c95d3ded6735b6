// Stand-in for the maker's library (CommonWPF): the key constants that pages compare with the
// program's key codes (com.garvilin.Common.Util.KeyCode as int).
using com.garvilin.Common.Util;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// Keys of a menu: Ok is Return, Back is Escape.
	/// </summary>
	public static class KeyboardInput
	{
		public enum Key
		{
			Ok = (int)KeyCode.RETURN,
			Back = (int)KeyCode.ESCAPE,
		}
	}

	/// <summary>
	/// Keys of a settings or result screen: Start is Return, Back is Escape.
	/// </summary>
	public static class SettingManager
	{
		public enum KeyType
		{
			Back = (int)KeyCode.ESCAPE,
			Start = (int)KeyCode.RETURN,
		}
	}

	/// <summary>
	/// Yes/no keys of a dialog state: O is the O key, X is Escape.
	/// </summary>
	public static class StateMachine
	{
		public enum Key
		{
			O = (int)KeyCode.KEY_O,
			X = (int)KeyCode.ESCAPE,
		}
	}
}
