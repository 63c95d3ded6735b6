// Stand-in for the maker's library (CommonWPF): CSV reader.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace com.garvilin.Common.IO
{
	/// <summary>
	/// CSV（ダブルクォートで囲んだ値、"" のエスケープに対応）
	/// </summary>
	public class CSVFile
	{
		private readonly List<List<string>> _rows = new List<List<string>>();
		private readonly int _columns;

		/// <param name="columns">1行の想定列数（初期容量）</param>
		public CSVFile(int columns)
		{
			_columns = columns;
		}

		public async Task Read(TextReader reader)
		{
			_rows.Clear();
			var text = await reader.ReadToEndAsync();
			var row = new List<string>(_columns);
			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
					else if (c == '"') quoted = false;
					else cell.Append(c);
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					row.Add(cell.ToString()); cell.Clear();
					_rows.Add(row);
					row = new List<string>(_columns);
				}
				else cell.Append(c);
			}
			if (cell.Length > 0 || row.Count > 0)
			{
				row.Add(cell.ToString());
				_rows.Add(row);
			}
		}

		public int Rows()
		{
			return _rows.Count;
		}

		/// <summary>
		/// 表の列数（最も長い行の列数）
		/// </summary>
		public int Columns()
		{
			int max = 0;
			foreach (var r in _rows) if (r.Count > max) max = r.Count;
			return max;
		}

		/// <summary>
		/// 値（行が短いときは空文字列）
		/// </summary>
		public string At(int row, int column)
		{
			var r = _rows[row];
			return column < r.Count ? r[column] : "";
		}
	}
}
