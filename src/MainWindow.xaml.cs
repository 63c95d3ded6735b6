/*
 * Hosts the game's pages in a frame and serves as the navigator and message host for the
 * application object. Once the window is loaded, it starts the native component with the window
 * handle, creates the application, picks a game mode from the command-line parameters and
 * initialises it. Closing takes two passes: the first asks a started application to end and
 * cancels the close, and a callback later closes the window again with _closing set, so the second
 * pass goes straight through. Key events are turned into key codes, with held Ctrl and Alt folded
 * in, and passed to the current page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Security;

using com.garvilin.Common.App;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.Common.Net.HTTP;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Net;

using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window, INavigator, IWindowBase
	{
		/// <summary>
		/// Requested change for the key layout popup; ShowKeyArray turns Switch into Show or Hide
		/// from the popup's current state.
		/// </summary>
		public enum KeyArrayAction
		{
			Show,
			Hide,
			Switch
		}

		/// <summary>
		/// アプリケーションへのアクセス
		/// </summary>
		private WeatherTypingApplication _app;

		System.Windows.Shell.TaskbarItemInfo _taskbar;

		/// <summary>
		/// 終了中か
		/// </summary>
		private bool _closing = false;

		/// <summary>
		/// Ctrlキー
		/// </summary>
		private KeyCode _ctrl = 0;

		/// <summary>
		/// Altキー
		/// </summary>
		private KeyCode _alt = 0;

		public MainWindow()
		{
			// A second instance still constructs this window; returning before InitializeComponent
			// leaves it uninitialised, and OnClosing checks the same flag.
			if ((App.Current as App).CanRun == false)
				return;

			InitializeComponent();

			DataContext = this;

			_message.SetOwner(_main);

			_taskbar = new System.Windows.Shell.TaskbarItemInfo();

			TaskbarItemInfo = _taskbar;

			WeatherTypingConfig.Instance.SizeManager.WindowInit(this);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Initialisation waits for Loaded because the window handle it needs exists only once
			// the window has a presentation source.
			InitApp();
		}

		public void Navigate(Page page)
		{
			// Runs on the UI thread and empties the back stack before navigating, so the frame
			// never holds a history to return to.
			this.Dispatcher.Invoke(new Action(() =>
			{
				// 戻るリストのクリア
				while (_frame.CanGoBack == true)
				{
					_frame.RemoveBackEntry();
				}

				// ページ遷移
				_frame.Navigate(page);
			}));
		}

		private async void InitApp()
		{
			string message = null;

			// Windowのウィンドウハンドルを取得
			try
			{
				// ネイティブ共通コンポーネント初期化
				CommonNative.Instance = new CommonNative();
				CommonNative.Instance.Initialize();

				// Windowハンドル取得
				System.Windows.Interop.HwndSource hwndSource =
					PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
				IntPtr hWnd = hwndSource.Handle;

				// Windowハンドルで初期化
				long errorCode = CommonNative.Instance.Functions.create(hWnd);
				// A nonzero code from the native create is logged in hex and reported with a
				// localised message.
				if (errorCode != 0)
				{
					LogWriter.Instance.Out("MainWindow:InitApp:" + errorCode.ToString("x"), LogWriter.LogLevel.INFORMATION);
					throw new Exception(ResourceManager.Instance.GetString("ErrorInitApp"));
				}

				// アプリケーション生成
				WeatherTypingApplication.Instance = new WeatherTypingApplication();
				// The mode checks below run in the order replay, host, connect, so replay wins
				// when several are given; with none, the mode is left unchanged.
				_app = WeatherTypingApplication.Instance;

				// ナビゲーター設定
				_app.SetNavigator(this);

				// モード設定
				if ((App.Current as App).Parameters.ContainsKey("replay") == true)
				{
					_app.SetGameMode(WeatherTypingApplication.GameMode.Replay);
				}
				else if ((App.Current as App).Parameters.ContainsKey("host") == true)
				{
					_app.SetGameMode(WeatherTypingApplication.GameMode.BattleHost);
				}
				else if ((App.Current as App).Parameters.ContainsKey("connect") == true)
				{
					_app.SetGameMode(WeatherTypingApplication.GameMode.BattleClient);
				}

				// ユーザー名設定
				if ((App.Current as App).Parameters.ContainsKey("user") == true)
				{
					WeatherTypingConfig.Instance.PlayerNameTmp = (App.Current as App).Parameters["user"];
				}

				// ユーザー色設定
				if ((App.Current as App).Parameters.ContainsKey("color") == true)
				{
					WeatherTypingConfig.Instance.PlayerColorTmp = new Color((App.Current as App).Parameters["color"]);
				}

				// アプリケーション初期化
				_app.InitApp();
			}
			catch (Exception ex)
			{
				LogWriter.Instance.Out("MainWindow.InitApp[" + ex.Message + "]", LogWriter.LogLevel.INFORMATION);
				// The failure is kept so the message can be awaited outside the catch; the process
				// exits once the user dismisses it.
				message = ex.Message;
			}
			if(message != null)
			{
				await _message.Show(message);
				Environment.Exit(0);
			}
		}

		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Set by Reclose, so the close it starts is not intercepted again.
			if (_closing == true)
				return;

			if ((App.Current as App).CanRun == false)
				return;

			// Saves the window size and hides the key layout, so its position is stored before App
			// writes the configuration on exit.
			WeatherTypingConfig.Instance.SizeManager.WindowUpdate(this);

			ShowKeyArray(KeyArrayAction.Hide);

			LogWriter.Instance.Out("MainWindow:OnClosing start", LogWriter.LogLevel.DEBUG);
			if (_app != null)
			{
				// 起動終了
				if (_app.Started == true)
				{
					// A started application ends asynchronously. The close is cancelled here, and
					// EndCallback closes the window again later.
					LogWriter.Instance.Out("MainWindow:Call End", LogWriter.LogLevel.DEBUG);
					// 終了
					_app.End(new ApplicationBase.EndCallback(EndCallback));
					// 画面終了は後回し
					e.Cancel = true;

					LogWriter.Instance.Out("MainWindow:Close Pending", LogWriter.LogLevel.DEBUG);
					return;
				}
				// 初期化終了
				else if (_app.Initialized == true)
				{
					// Initialised but not started: the application is destroyed and the close goes
					// on in this same pass.
					LogWriter.Instance.Out("MainWindow:Call Destroy", LogWriter.LogLevel.DEBUG);
					_app.DestroyApp(new ApplicationBase.EndCallback(DestroyCallback));
				}
			}

			if (CommonNative.Instance != null)
			{
				// Releases the native component created in InitApp; nulling it makes a repeated
				// pass skip this step.
				CommonNative.Instance.Functions.destroy();
				CommonNative.Instance = null;
			}

			LogWriter.Instance.Out("MainWindow:OnClosing end", LogWriter.LogLevel.DEBUG);
		}

		private void EndCallback()
		{
			LogWriter.Instance.Out("MainWindow:EndCallback Start", LogWriter.LogLevel.DEBUG);

			// 終了
			LogWriter.Instance.Out("MainWindow:Call Destroy", LogWriter.LogLevel.DEBUG);
			// End has finished, so the application is destroyed without a callback and the window
			// is closed again.
			_app.DestroyApp(null);

			Reclose();
			LogWriter.Instance.Out("MainWindow:EndCallback End", LogWriter.LogLevel.DEBUG);
		}

		private void DestroyCallback()
		{
			LogWriter.Instance.Out("MainWindow:DestroyCallback start", LogWriter.LogLevel.DEBUG);
			Reclose();
			LogWriter.Instance.Out("MainWindow:DestroyCallback end", LogWriter.LogLevel.DEBUG);
		}

		private async void Reclose()
		{
			LogWriter.Instance.Out("MainWindow:Close again", LogWriter.LogLevel.DEBUG);
			// Dropping _app makes OnDeactivated skip application work from now on.
			_app = null;
			// 閉じ直し
			_closing = true;

			// InvokeAsync queues the close behind the current callback instead of re-entering
			// Close from inside it. An exception thrown because the window is already shutting
			// down is ignored.
			await this.Dispatcher.InvokeAsync(new Action(() =>
			{
				try
				{
					this.Close();
					_closing = false;
				}
				catch (Exception) { /* 終了中である */ }
			}));
		}

		private void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Only Ctrl on its own counts, so Ctrl+Shift with the wheel does nothing. A negative
			// delta zooms down and a positive one zooms up.
			if (Keyboard.Modifiers == ModifierKeys.Control)
			{
				if (e.Delta < 0)
				{
					WeatherTypingConfig.Instance.ZoomDown();
				}
				else if (e.Delta > 0)
				{
					WeatherTypingConfig.Instance.ZoomUp();
				}
			}
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (VirtualKeyCode.FrameworkKeyMap.ContainsKey(e.Key) == true)
			{
				// Keys are handled only when the current page implements IKeyboardListener.
				IKeyboardListener listener = _frame.Content as IKeyboardListener;
				if (listener != null)
				{
					KeyCode keycode = VirtualKeyCode.FrameworkKeyMap[e.Key];
					// Ctrl
					if (keycode == VirtualKeyCode.Control)
					{
						// Modifiers are remembered rather than forwarded, and are combined into
						// the next key.
						_ctrl = keycode;
						return;
					}
					// Alt
					if (keycode == VirtualKeyCode.Alt || keycode == VirtualKeyCode.RightAlt)
					{
						_alt = keycode;
						return;
					}
					// 修飾キーがある
					if (_ctrl != 0)
					{
						// Held modifier codes are ORed into the key code. For example, A pressed
						// while Ctrl is held reaches the page as A | Control.
						keycode |= _ctrl;
					}
					if (_alt != 0)
					{
						keycode |= _alt;
					}
					listener.OnKey((int)keycode);
				}
			}
		}

		private void OnKeyUp(object sender, KeyEventArgs e)
		{
			if (VirtualKeyCode.FrameworkKeyMap.ContainsKey(e.Key) == true && _frame.Content is IKeyboardListener)
			{
				KeyCode keycode = VirtualKeyCode.FrameworkKeyMap[e.Key];
				// Ctrl
				if (keycode == VirtualKeyCode.Control)
				{
					// Releasing a modifier only clears its stored code; nothing is sent to the
					// page.
					_ctrl = 0;
					return;
				}
				// Alt
				if (keycode == VirtualKeyCode.Alt || keycode == VirtualKeyCode.RightAlt)
				{
					_alt = 0;
					return;
				}
			}

		}

		private void OnDeactivated(object sender, EventArgs e)
		{
			// After focus is lost, key-up events go elsewhere, so held modifiers and the
			// application's key state are reset here.
			_ctrl = 0;
			_alt = 0;

			if (_app != null)
				_app.ResetKey();
		}

		/// <summary>
		/// キーボードの表示初期化
		/// </summary>
		public void InitKeyArray()
		{
			// Needs _app and a local player. SupportedMode must have at least one entry, and its
			// first entry is used as the layout's mode.
			_keyarray.GetKeyArray().CreateMap(
					_app.GetLocalPlayer().CurrentInputMethod.KeyFilter,
					_app.GetLocalPlayer().CurrentInputMethod.InputFilter,
					_app.GetLocalPlayer().CurrentKeyboard,
					_app.GetLocalPlayer().CurrentInputMethod.InputFilter.SupportedMode[0],
					false
				);
		}

		/// <summary>
		/// キーボードの表示切り替え
		/// </summary>
		public void ShowKeyArray(KeyArrayAction action)
		{
			// 判定
			if (action == KeyArrayAction.Switch)
			{
				// The saved display preference is flipped only for Switch; direct Show and Hide
				// calls leave it unchanged.
				if (_keyarray.IsOpen == true)
				{
					action = KeyArrayAction.Hide;
				}
				else
				{
					action = KeyArrayAction.Show;
				}
				WeatherTypingConfig.Instance.IsDisplayKeyArray = !_keyarray.IsOpen;
			}

			switch (action)
			{
				case KeyArrayAction.Show:
					if (_keyarray.IsOpen == false)
					{
						// Placed relative to the main window at the offsets saved by the last
						// Hide.
						_keyarray.PlacementTarget = Application.Current.MainWindow;
						_keyarray.HorizontalOffset = WeatherTypingConfig.Instance.KeyArrayX;
						_keyarray.VerticalOffset = WeatherTypingConfig.Instance.KeyArrayY;
						_keyarray.IsOpen = true;
					}
					break;
				case KeyArrayAction.Hide:
					if (_keyarray.IsOpen == true)
					{
						// Offsets are truncated to whole numbers and saved before the popup
						// closes.
						WeatherTypingConfig.Instance.KeyArrayX = (int)_keyarray.HorizontalOffset;
						WeatherTypingConfig.Instance.KeyArrayY = (int)_keyarray.VerticalOffset;
						_keyarray.IsOpen = false;
					}
					break;
			}
		}

		/// <summary>
		/// メッセージ表示
		/// </summary>
		/// <param name="message">表示メッセージ</param>
		public async Task Show(string message)
		{
			await _message.Show(message);
		}

		/// <summary>
		/// 選択ダイアログ表示
		/// </summary>
		/// <param name="message">表示メッセージ</param>
		/// <param name="button">表示ボタン</param>
		/// <param name="image">表示イメージ</param>
		/// <param name="defaultButton">規定ボタン</param>
		public async Task<MessagePanel.MessageBoxResult> Show(
			string message,
			MessagePanel.MessageBoxButton button,
			MessagePanel.MessageBoxImage image,
			MessagePanel.MessageBoxResult defaultButton)
		{
			return await _message.Show(message, button, image, defaultButton);
		}

		/// <summary>
		/// プロキシ認証ダイアログ表示
		/// </summary>
		/// <param name="message">表示メッセージ</param>
		/// <param name="credential">認証情報</param>
		/// <returns>True:OK False:Cancel</returns>
		public async Task<bool> ProxyAuth(string message, CredentialInformation credential)
		{
			// プロキシ
			var popup = new ProxyAuth();
			popup.Message = message;

			// 前回入力情報反映
			if(WeatherTypingConfig.Instance.ProxyID != null)
			{
				popup.ID = WeatherTypingConfig.Instance.ProxyID;
			}
			if(WeatherTypingConfig.Instance.ProxyPassword != null)
			{
				popup.Password = WeatherTypingConfig.Instance.ProxyPassword;
			}

			// 表示して入力を待つ
			var result = await popup.Show(this, System.Windows.Controls.Primitives.PlacementMode.Center);

			// 入力情報から認証情報作成
			{
				// The password is copied character by character into a new SecureString on the
				// caller's credential object.
				credential.ID = popup.ID;
				credential.Password = new SecureString();
				string pass = popup.Password;
				foreach (Char c in pass)
				{
					credential.Password.AppendChar(c);
				}
			}

			// 入力情報保存
			WeatherTypingConfig.Instance.ProxyID = popup.ID;
			// The entered ID and password are saved for next time whether the popup was confirmed
			// or cancelled.
			WeatherTypingConfig.Instance.ProxyPassword = popup.Password;

			// A popup result of zero counts as Cancel.
			return result != 0;
		}

		private void OnNavigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
		{
			switch (e.NavigationMode)
			{
				// ページを戻ろうとしてきた場合
				case System.Windows.Navigation.NavigationMode.Back:
					// エスケープキーを生成して注入
					KeyEventArgs key = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Escape);
					// A synthetic Escape key-down is sent through the input manager, so the
					// current page handles Back exactly as it handles the Escape key.
					key.RoutedEvent = Keyboard.KeyDownEvent;
					InputManager.Current.ProcessInput(key);
					// 遷移はキャンセル
					e.Cancel = true;
					break;

				// 進む遷移は無効化
				case System.Windows.Navigation.NavigationMode.Forward:
					// Forward navigation is always refused, and Navigate empties the back stack,
					// so only explicit page changes move the frame.
					e.Cancel = true;
					break;
			}
		}

		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space && Keyboard.FocusedElement is Button)
			{
				// Marking Space as handled in the preview phase stops it from activating the
				// focused button.
				e.Handled = true;
			}
		}
	}
}
