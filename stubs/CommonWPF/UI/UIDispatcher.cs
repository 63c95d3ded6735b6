// Stand-in for the maker's library (CommonWPF): runs work on the UI thread.
using System;
using System.Windows.Threading;

namespace com.garvilin.Common.UI
{
	public static class UIDispatcher
	{
		/// <summary>
		/// UI スレッドの Dispatcher（CommonWPF.Init で取得）
		/// </summary>
		internal static Dispatcher Dispatcher { get; set; }

		/// <summary>
		/// UI スレッドで同期実行する（UI スレッド上か Dispatcher がなければその場で実行）
		/// </summary>
		public static void UIDispatch(Action action)
		{
			var dispatcher = Dispatcher;
			if (dispatcher == null || dispatcher.CheckAccess())
			{
				action();
			}
			else
			{
				dispatcher.Invoke(DispatcherPriority.Normal, action);
			}
		}
	}
}
