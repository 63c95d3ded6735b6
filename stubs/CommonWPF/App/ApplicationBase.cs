// Stand-in for the maker's library (com.garvilin.Common.App.ApplicationBase): a frame loop on a
// background thread that calls Exec with the frames due, about fifty times a second at FPSRate 0 or 1.
using System;
using System.Diagnostics;
using System.Threading;
using com.garvilin.Common.Log;

namespace com.garvilin.Common.App
{
	public abstract class ApplicationBase
	{
		public delegate void EndCallback();

		/// <summary>
		/// 1フレームの時間(ms)
		/// </summary>
		private const int FrameTime = 20;

		private static readonly Stopwatch _clock = Stopwatch.StartNew();

		/// <summary>
		/// 単調増加のミリ秒 (0にはならない)
		/// </summary>
		public static long CurrentTime
		{
			get { return _clock.ElapsedMilliseconds + 1; }
		}

		/// <summary>
		/// 再生速度: 1より大きければその倍、負なら1/-FPSRateの数だけ1秒のフレームを回す
		/// </summary>
		public int FPSRate { get; set; }

		/// <summary>
		/// 動作中のループの識別 (null = 停止中)
		/// </summary>
		private volatile object _loop;

		public void InitApp()
		{
			OnInitApp();
		}

		public void Start()
		{
			OnStartApp();
			object loop = new object();
			_loop = loop;
			Thread thread = new Thread(() => Run(loop));
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// ループを止める。ループの終わりは待たない (ExecはUIスレッドに処理を渡すため)
		/// </summary>
		public void End(EndCallback callback)
		{
			_loop = null;
			OnStopApp();
			if (callback != null)
				callback();
		}

		public bool IsEnd()
		{
			return _loop == null;
		}

		public void DestroyApp(EndCallback callback)
		{
			OnDestroyApp(callback);
		}

		private void Run(object loop)
		{
			long next = CurrentTime + FrameTime;
			while (_loop == loop)
			{
				int frametime = FPSRate > 1 ? FrameTime / FPSRate : FPSRate < 0 ? FrameTime * -FPSRate : FrameTime;
				long now = CurrentTime;
				if (now >= next)
				{
					int frames = (int)((now - next) / frametime) + 1;
					next += frames * frametime;
					try
					{
						Exec(frames);
					}
					catch (Exception e)
					{
						LogWriter.Instance.Out("ApplicationBase:Exec:" + e.Message, LogWriter.LogLevel.FatalError);
					}
				}
				Thread.Sleep(Math.Max(1, (int)(next - CurrentTime)));
			}
		}

		protected virtual void OnInitApp()
		{
		}

		protected virtual void OnStartApp()
		{
		}

		protected virtual void OnStopApp()
		{
		}

		protected virtual void OnDestroyApp(EndCallback callback)
		{
			if (callback != null)
				callback();
		}

		protected virtual void Exec(int frames)
		{
		}
	}
}
