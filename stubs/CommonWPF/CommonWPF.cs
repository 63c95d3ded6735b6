// Stand-in for the maker's library (CommonWPF): library start-up.
using System.Windows.Threading;

namespace com.garvilin.Common
{
	public static class CommonWPF
	{
		/// <summary>
		/// UI スレッドから呼ぶ。UI の Dispatcher を取得する
		/// </summary>
		public static void Init()
		{
			UI.UIDispatcher.Dispatcher = Dispatcher.CurrentDispatcher;
		}
	}
}
