// Stand-in for the maker's library (CommonWPF): the popup that asks for the proxy's user and
// password, built in code.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace com.garvilin.Common.UI
{
	public class ProxyAuth : CustomPopup
	{
		private readonly TextBlock _message;
		private readonly TextBox _id;
		private readonly PasswordBox _password;
		private TaskCompletionSource<int> _result;

		public ProxyAuth()
		{
			_message = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 320, Margin = new Thickness(0, 0, 0, 8) };
			_id = new TextBox { Width = 200, Margin = new Thickness(0, 2, 0, 2) };
			_password = new PasswordBox { Width = 200, Margin = new Thickness(0, 2, 0, 2) };

			var ok = new Button { Content = "OK", MinWidth = 72, Margin = new Thickness(8, 8, 0, 0) };
			ok.Click += (s, e) => Close(1);
			var cancel = new Button { Content = "Cancel", MinWidth = 72, Margin = new Thickness(8, 8, 0, 0) };
			cancel.Click += (s, e) => Close(0);
			var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(ok);
			buttons.Children.Add(cancel);

			var body = new StackPanel();
			body.Children.Add(_message);
			body.Children.Add(new TextBlock { Text = "ID" });
			body.Children.Add(_id);
			body.Children.Add(new TextBlock { Text = "Password" });
			body.Children.Add(_password);
			body.Children.Add(buttons);

			var border = new Border
			{
				Background = Brushes.White,
				BorderBrush = Brushes.Gray,
				BorderThickness = new Thickness(1),
				Padding = new Thickness(12),
				Child = body,
			};
			border.PreviewKeyDown += OnPreviewKeyDown;
			Child = border;
		}

		public string Message
		{
			get { return _message.Text; }
			set { _message.Text = value; }
		}

		public string ID
		{
			get { return _id.Text; }
			set { _id.Text = value; }
		}

		public string Password
		{
			get { return _password.Password; }
			set { _password.Password = value; }
		}

		/// <summary>
		/// Opens the popup at the target and completes when it is closed: 1 = OK, 0 = Cancel.
		/// Enter is OK, Escape is Cancel.
		/// </summary>
		public Task<int> Show(UIElement target, PlacementMode placement)
		{
			_result = new TaskCompletionSource<int>();
			PlacementTarget = target;
			Placement = placement;
			IsOpen = true;
			SetFocus();
			return _result.Task;
		}

		private void Close(int result)
		{
			IsOpen = false;
			_result?.TrySetResult(result);
		}

		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				Close(1);
				e.Handled = true;
			}
			else if (e.Key == Key.Escape)
			{
				Close(0);
				e.Handled = true;
			}
		}
	}
}
