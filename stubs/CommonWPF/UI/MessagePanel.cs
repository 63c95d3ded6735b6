// Stand-in for the maker's library (CommonWPF): a message box drawn as a modal overlay inside the
// main window, built in code.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// Covers its owner panel while shown and blocks the input to what lies below. Calls made while
	/// a message is shown wait in a queue. Call it on the UI thread.
	/// </summary>
	public class MessagePanel : UserControl
	{
		public enum MessageBoxButton
		{
			OK,
			OKCancel,
			YesNo,
		}

		public enum MessageBoxImage
		{
			Information,
			Warning,
		}

		public enum MessageBoxResult
		{
			OK,
			Cancel,
			Yes,
			No,
		}

		private class Request
		{
			public string Message;
			public MessageBoxButton Button;
			public MessageBoxImage Image;
			public MessageBoxResult DefaultResult;
			public TaskCompletionSource<MessageBoxResult> Completion =
				new TaskCompletionSource<MessageBoxResult>(TaskCreationOptions.RunContinuationsAsynchronously);
		}

		private readonly Queue<Request> _queue = new Queue<Request>();
		private Request _current;
		private Panel _owner;
		private int _hiddenZIndex;
		private IInputElement _previousFocus;

		private readonly TextBlock _icon;
		private readonly TextBlock _text;
		private readonly StackPanel _buttons;

		public MessagePanel()
		{
			Visibility = Visibility.Collapsed;
			Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
			KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);

			_icon = new TextBlock { FontSize = 24, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
			_text = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 480, VerticalAlignment = VerticalAlignment.Center };
			_buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };

			var line = new DockPanel();
			DockPanel.SetDock(_icon, Dock.Left);
			line.Children.Add(_icon);
			line.Children.Add(_text);

			var body = new StackPanel();
			body.Children.Add(line);
			body.Children.Add(_buttons);

			Content = new Border
			{
				Background = Brushes.White,
				BorderBrush = Brushes.Gray,
				BorderThickness = new Thickness(1),
				Padding = new Thickness(16),
				MinWidth = 240,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				Child = body,
			};

			PreviewKeyDown += OnPreviewKeyDown;
			KeyDown += OnKeyDown;
		}

		/// <summary>
		/// The panel whose children the message covers (the window's root grid).
		/// </summary>
		public void SetOwner(Panel owner)
		{
			_owner = owner;
		}

		public async Task Show(string message)
		{
			await Show(message, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
		}

		/// <summary>
		/// Completes with the button pressed. Enter presses the focused button (at first the one of
		/// defaultResult, else the last one), Escape the Cancel, No or OK button.
		/// </summary>
		public Task<MessageBoxResult> Show(string message, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult)
		{
			var request = new Request { Message = message, Button = button, Image = image, DefaultResult = defaultResult };
			_queue.Enqueue(request);
			if (_current == null)
			{
				ShowNext();
			}
			return request.Completion.Task;
		}

		private void ShowNext()
		{
			if (_queue.Count == 0)
			{
				return;
			}
			_current = _queue.Dequeue();

			_text.Text = _current.Message;
			_icon.Text = _current.Image == MessageBoxImage.Warning ? "!" : "i";
			_icon.Foreground = _current.Image == MessageBoxImage.Warning ? Brushes.DarkOrange : Brushes.SteelBlue;

			_buttons.Children.Clear();
			// the focus starts on the default button, or on the last (Cancel, No) when none is it
			Button focus = null;
			Button last = null;
			foreach (MessageBoxResult result in Results(_current.Button))
			{
				last = new Button { Content = result.ToString(), Tag = result, MinWidth = 72, Margin = new Thickness(8, 0, 0, 0) };
				last.Click += OnButtonClick;
				_buttons.Children.Add(last);
				if (result == _current.DefaultResult)
				{
					focus = last;
				}
			}
			focus = focus ?? last;

			if (Visibility != Visibility.Visible)
			{
				_previousFocus = Keyboard.FocusedElement;
				_hiddenZIndex = Panel.GetZIndex(this);
			}
			if (_owner != null)
			{
				int top = 0;
				foreach (UIElement child in _owner.Children)
				{
					if (child != this && Panel.GetZIndex(child) >= top)
					{
						top = Panel.GetZIndex(child) + 1;
					}
				}
				Panel.SetZIndex(this, top);
				if (_owner is Grid grid)
				{
					Grid.SetRowSpan(this, System.Math.Max(1, grid.RowDefinitions.Count));
					Grid.SetColumnSpan(this, System.Math.Max(1, grid.ColumnDefinitions.Count));
				}
			}
			Visibility = Visibility.Visible;
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new System.Action(() => focus.Focus()));
		}

		private static MessageBoxResult[] Results(MessageBoxButton button)
		{
			switch (button)
			{
				case MessageBoxButton.OKCancel:
					return new[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
				case MessageBoxButton.YesNo:
					return new[] { MessageBoxResult.Yes, MessageBoxResult.No };
				default:
					return new[] { MessageBoxResult.OK };
			}
		}

		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			Close((MessageBoxResult)((Button)sender).Tag);
		}

		private void Close(MessageBoxResult result)
		{
			Request request = _current;
			if (request == null)
			{
				return;
			}
			_current = null;
			request.Completion.SetResult(result);
			if (_queue.Count > 0)
			{
				ShowNext();
				return;
			}
			Visibility = Visibility.Collapsed;
			Panel.SetZIndex(this, _hiddenZIndex);
			_previousFocus?.Focus();
			_previousFocus = null;
		}

		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (_current == null)
			{
				return;
			}
			if (e.Key == Key.Enter)
			{
				Button focused = Keyboard.FocusedElement as Button;
				if (focused != null && _buttons.Children.Contains(focused))
				{
					Close((MessageBoxResult)focused.Tag);
				}
				else
				{
					Close(_current.DefaultResult);
				}
				e.Handled = true;
			}
			else if (e.Key == Key.Escape)
			{
				MessageBoxResult[] results = Results(_current.Button);
				Close(results[results.Length - 1]);
				e.Handled = true;
			}
		}

		/// <summary>
		/// No key reaches the window (and the page below) while a message is shown, but those that
		/// move the focus between the buttons.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (_current != null && e.Key != Key.Tab && e.Key != Key.Left && e.Key != Key.Right)
			{
				e.Handled = true;
			}
		}
	}
}
