// Stand-in for the maker's library (CommonWPF): a popup that a Thumb in it can drag around.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace com.garvilin.Common.UI
{
	public class CustomPopup : Popup
	{
		public CustomPopup()
		{
			StaysOpen = true;
		}

		/// <summary>
		/// DragDelta handler for a Thumb inside the popup: moves the popup with the pointer.
		/// </summary>
		protected void OnDragDelta(object sender, DragDeltaEventArgs e)
		{
			HorizontalOffset += e.HorizontalChange;
			VerticalOffset += e.VerticalChange;
		}

		/// <summary>
		/// Puts the keyboard focus on the first focusable control of the (opened) popup.
		/// </summary>
		public void SetFocus()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
			{
				UIElement child = Child;
				if (child == null)
				{
					return;
				}
				if (child.Focusable)
				{
					child.Focus();
				}
				else
				{
					child.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
				}
			}));
		}
	}
}
