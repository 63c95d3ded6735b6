// Stand-in for the maker's library (CommonWPF): logging.
using System;
using System.Diagnostics;
using System.IO;

namespace com.garvilin.Common.Log
{
	/// <summary>
	/// ログ出力。既定ではデバッグ出力に書き、LogWriterFile でファイルに追記する。
	/// </summary>
	public class LogWriter
	{
		/// <summary>
		/// ログレベル
		/// </summary>
		public enum LogLevel
		{
			Trace = 0,
			DEBUG2 = 1,
			DEBUG = 2,
			INFORMATION = 3,
			ERROR = 4,
			FatalError = 5,
		}

		private static LogWriter _instance = new LogWriter();
		protected readonly object _lock = new object();

		public static LogWriter Instance
		{
			get { return _instance; }
			set { _instance = value ?? new LogWriter(); }
		}

		public LogLevel Level { get; set; } = LogLevel.INFORMATION;

		public void Out(string message)
		{
			Out(message, LogLevel.INFORMATION);
		}

		public void Out(string message, LogLevel level)
		{
			if (level < Level)
			{
				return;
			}
			lock (_lock)
			{
				Write(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " [" + level + "] " + message);
			}
		}

		public void StackTrace(Exception e)
		{
			Out(e == null ? "" : e.ToString(), LogLevel.ERROR);
		}

		protected virtual void Write(string line)
		{
			System.Diagnostics.Debug.WriteLine(line);
		}
	}

	/// <summary>
	/// ファイルに追記するログ
	/// </summary>
	public class LogWriterFile : LogWriter
	{
		private readonly string _path;

		public LogWriterFile(string path)
		{
			_path = path;
		}

		protected override void Write(string line)
		{
			try
			{
				System.IO.File.AppendAllText(_path, line + Environment.NewLine);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}
	}
}
