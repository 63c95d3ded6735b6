// Stand-in for the maker's library (CommonWPF): display order of files in folders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.garvilin.Common.IO
{
	/// <summary>
	/// パスの一覧を表示順に並べる
	/// </summary>
	public class FolderSort
	{
		private readonly char[] _separators;
		private readonly bool _filesFirst;
		private readonly bool _caseSensitive;

		/// <param name="separator">パス区切り文字（システムの区切りも常に区切りとみなす）</param>
		/// <param name="filesFirst">同じフォルダではファイルをサブフォルダより前に置く</param>
		/// <param name="caseSensitive">大文字小文字を区別する</param>
		public FolderSort(char separator, bool filesFirst, bool caseSensitive)
		{
			_separators = new[] { separator, System.IO.Path.DirectorySeparatorChar, '/' };
			_filesFirst = filesFirst;
			_caseSensitive = caseSensitive;
		}

		/// <summary>
		/// indexMap に表示順の元インデックスを、folderInfo に各項目のフォルダの深さを入れる
		/// </summary>
		public void Sort(List<string> paths, List<int> indexMap, List<int> folderInfo)
		{
			var parts = paths.Select(p => p.Split(_separators, StringSplitOptions.RemoveEmptyEntries)).ToList();
			var order = Enumerable.Range(0, paths.Count).ToList();
			order.Sort((a, b) => Compare(parts[a], parts[b]) is int c && c != 0 ? c : a.CompareTo(b));
			indexMap.Clear();
			indexMap.AddRange(order);
			folderInfo.Clear();
			folderInfo.AddRange(order.Select(i => parts[i].Length - 1));
		}

		private int Compare(string[] a, string[] b)
		{
			var comparison = _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
			{
				bool aFile = i == a.Length - 1;
				bool bFile = i == b.Length - 1;
				if (aFile != bFile)
				{
					return (aFile == _filesFirst) ? -1 : 1;
				}
				int c = string.Compare(a[i], b[i], comparison);
				if (c != 0)
				{
					return c;
				}
			}
			return a.Length.CompareTo(b.Length);
		}
	}
}
