// Stand-in for the maker's library (CommonWPF): puts the data shipped next to the exe on disk at start.
using System;
using System.IO;

namespace com.garvilin.Common.IO
{
	/// <summary>
	/// 同梱の resource フォルダを書き込み先へ展開する
	/// </summary>
	public class ResourceExtractor
	{
		/// <summary>
		/// exe と同じ場所の resource/ 以下を PathManager.GetWritePath() 以下へコピーする。
		/// 利用者のファイルは、同梱のほうが新しいときだけ上書きする。失敗すると例外
		/// </summary>
		public void ExtractResource()
		{
			Copy(new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource")), PathManager.GetWritePath());
		}

		private void Copy(DirectoryInfo source, string destination)
		{
			Directory.CreateDirectory(destination);
			foreach (var file in source.GetFiles())
			{
				var target = Path.Combine(destination, file.Name);
				if (!System.IO.File.Exists(target) || System.IO.File.GetLastWriteTimeUtc(target) < file.LastWriteTimeUtc)
				{
					file.CopyTo(target, true);
				}
			}
			foreach (var folder in source.GetDirectories())
			{
				Copy(folder, Path.Combine(destination, folder.Name));
			}
		}
	}
}
