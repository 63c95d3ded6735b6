// Stand-in for the maker's library (CommonWPF): the small interfaces of com.garvilin.Common.UI
// that the program's windows, pages and keyboard model implement.
using System.Windows.Controls;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// Receives the program's key codes (com.garvilin.Common.Util.KeyCode as int).
	/// </summary>
	public interface IKeyboardListener
	{
		/// <returns>true when the key was handled</returns>
		bool OnKey(int key);
	}

	/// <summary>
	/// Shows a page in the main frame.
	/// </summary>
	public interface INavigator
	{
		void Navigate(Page page);
	}

	/// <summary>
	/// Marks the program's main window.
	/// </summary>
	public interface IWindowBase
	{
	}

	/// <summary>
	/// Marks an item of a reorderable group (a key top of a keyboard line).
	/// </summary>
	public interface IItem
	{
	}

	/// <summary>
	/// Marks a group that holds reorderable items (a keyboard line).
	/// </summary>
	public interface IGroup
	{
	}

	/// <summary>
	/// Marks the data shown in a reorderable list.
	/// </summary>
	public interface IData
	{
	}
}
