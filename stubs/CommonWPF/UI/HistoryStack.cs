// Stand-in for the maker's library (CommonWPF): an undo/redo stack.
using System.Collections.Generic;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// Entries below the position are undoable, entries from it on are redoable.
	/// Push drops the redo tail, Pop moves the position down and keeps the entry for Repush.
	/// </summary>
	public class HistoryStack<T>
	{
		private readonly List<T> _items = new List<T>();
		private int _position = 0;

		public void Push(T item)
		{
			_items.RemoveRange(_position, _items.Count - _position);
			_items.Add(item);
			_position = _items.Count;
		}

		/// <summary>
		/// Steps back over the top entry; it stays available to Repush.
		/// </summary>
		public void Pop()
		{
			if (CanPop())
			{
				_position--;
			}
		}

		/// <summary>
		/// The entry below the position, default(T) when there is none.
		/// </summary>
		public T Top()
		{
			return _position > 0 ? _items[_position - 1] : default(T);
		}

		public bool CanPop()
		{
			return _position > 0;
		}

		public bool CanRepush()
		{
			return _position < _items.Count;
		}

		/// <summary>
		/// Steps forward over the entry that the last Pop kept.
		/// </summary>
		public void Repush()
		{
			if (CanRepush())
			{
				_position++;
			}
		}
	}
}
