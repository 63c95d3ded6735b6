/*
 * Starts the program as a single instance guarded by a named mutex. It then sets up the shared
 * libraries, turns the command line into Parameters, opens the log file, extracts resources and
 * reads the configuration. A failure in any of these steps calls Destroy and shuts down. Destroy
 * runs again from OnExit, so it nulls the mutex and clears the config flag after use, which makes
 * the second call do nothing. CanRun tells other code, such as MainWindow, whether this process
 * won the mutex.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Globalization;
using System.Threading;

using com.garvilin.Common;
using com.garvilin.Common.Log;
using com.garvilin.Common.IO;
using com.garvilin.Common.App;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;
using com.garvilin.CommonWT;

using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model;

namespace com.garvilin.WeatherTyping
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// [MPのみ]立ち上げですか？シェルですか?
		/// </summary>
		public bool CanRun { get; set; } = false;

		/// <summary>
		/// 起動パラメータ
		/// </summary>
		public Dictionary<string, string> Parameters { get; private set; }

		/// <summary>
		/// Set only after ReadConfig succeeds, so Destroy never writes back a configuration that
		/// was not read.
		/// </summary>
		private bool _initConfig = false;

		//シングルアプリケーションのための処理
		private Mutex _mutex = new Mutex(false, "WeatherTyping");

		public App() : base()
		{
		}

		/// <summary>
		/// Applicationがスタートアップ時の初期化処理
		/// </summary>
		/// <remarks>
		/// 属性値を設定後処理したい場合にオーバーライドする
		/// </remarks>
		private void Initialize(string[] args)
		{
			//ミューテックスのチェック
			try
			{
				// A zero timeout makes this a non-blocking test. A false result means another
				// process already holds the mutex, so this one must exit.
				if (_mutex.WaitOne(0, false) == false)
				{
					Destroy();
					this.Shutdown();
					return;
				}
			}
			catch(AbandonedMutexException)
			{
			}

			// Also reached when the mutex was abandoned, since that exception still gives
			// ownership to this thread.
			CanRun = true;

			// 共通処理初期化
			CommonWPF.Init();
			CommonWT.CommonWT.Init();
			CommonWeatherTyping.Init();

			// Makes WPF bindings and formatting use the current culture instead of the default
			// en-US language.
			FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
				new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name)));

			// 起動引数解析
			ProcCommandline(args);

			// ログ設定
			LogWriter.Instance = new LogWriterFile(System.IO.Path.Combine(PathManager.GetWritePath(), "WeatherTyping.log"));
			// Parameters must already be filled by ProcCommandline; a /debug switch raises the
			// level to Trace.
			if (Parameters.ContainsKey("debug") == true)
			{
				LogWriter.Instance.Level = LogWriter.LogLevel.Trace;
			}
			else
			{
				LogWriter.Instance.Level = LogWriter.LogLevel.INFORMATION;
			}

			// 資源をコピー
			try
			{
				new ResourceExtractor().ExtractResource();
			}
			catch(Exception e)
			{
				LogWriter.Instance.Out("Can't read or write resource " + PathManager.GetWritePath(), LogWriter.LogLevel.INFORMATION);
				LogWriter.Instance.StackTrace(e);
				Destroy();
				this.Shutdown();
				return;
			}

			// WTの設定読み込み
			try
			{
				WeatherTypingConfig.Instance.ReadConfig();
				_initConfig = true;
			}
			catch (Exception e)
			{
				LogWriter.Instance.Out("Read config error: " + e.Message, LogWriter.LogLevel.INFORMATION);
				MessageBox.Show(e.Message);
				Destroy();
				this.Shutdown();
			}
		}

		/// <summary>
		/// Applicationが終了時の処理
		/// </summary>
		/// <remarks>
		/// 終了時に行いたい処理をオーバーライドして実装する
		/// </remarks>
		private void Destroy()
		{
			// 完全シェル
			if (CanRun == false)
			{
				// Second instance: this thread never acquired the mutex, so it is only closed, not
				// released.
				if (_mutex != null)
				{
					_mutex.Close();
					_mutex = null;
				}
				return;
			}

			// 多重化されない部分
			if (_mutex != null)
			{
				// Releasing must happen on the thread that acquired the mutex.
				_mutex.ReleaseMutex();
				_mutex.Close();
				_mutex = null;
			}
			// Configファイルへの書き込み
			if(_initConfig)
			{
				try
				{
					WeatherTypingConfig.Instance.WriteConfig();
					_initConfig = false;
				}
				catch (Exception e)
				{
					LogWriter.Instance.Out("Read config error: " + e.Message, LogWriter.LogLevel.INFORMATION);
				}
			}
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			Initialize(e.Args);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			base.OnExit(e);
			Destroy();
		}

		/// <summary>
		/// 起動パラメータ解析
		/// </summary>
		/// <param name="args">起動パラメータ</param>
		private void ProcCommandline(string[] args)
		{
			Parameters = new Dictionary<string, string>();
			// A single argument ending in "." plus the replay extension becomes the replay
			// parameter, and switch parsing is skipped.
			if (args.Length == 1 && args[0].EndsWith("." + ResourceManager.Instance.GetString("ReplayExt")))
			{
				Parameters.Add("replay", args[0]);
				return;
			}

			// Each argument starting with / becomes a key, and the next argument becomes its
			// value. For example, /user Alice /debug gives user=Alice and debug=null. The value
			// argument is not skipped, and a repeated key makes Add throw.
			for (int idx = 0; idx < args.Length; idx++)
			{
				if (args[idx].StartsWith("/") == true)
				{
					// ペアパラメータ
					if (idx + 1 < args.Length)
					{
						Parameters.Add(args[idx].Substring(1), args[idx + 1]);
					}
					// 単体パラメータ
					else
					{
						Parameters.Add(args[idx].Substring(1), null);
					}
				}
			}
		}
	}
}
