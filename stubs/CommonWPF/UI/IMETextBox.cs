// Stand-in for the maker's library (CommonWPF): a TextBox that takes input through the IME.
using System.Windows.Controls;
using System.Windows.Input;

namespace com.garvilin.Common.UI
{
	public class IMETextBox : TextBox
	{
		public IMETextBox()
		{
			InputMethod.SetIsInputMethodEnabled(this, true);
		}
	}
}
