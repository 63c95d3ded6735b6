// Stand-in for the maker's library (CommonWPF): runs a function on the UI thread and returns
// its result (for an async function, the Task it started there).
using System;

namespace com.garvilin.Common.UI
{
	public static class UIDispatcherAsync<T>
	{
		public static T UIDispatchAsync(Func<T> func)
		{
			T result = default(T);
			UIDispatcher.UIDispatch(() => { result = func(); });
			return result;
		}
	}
}
